/*
 * Makes a trigger pickup that hands its powerUpType to an entering object whose ancestry holds a
 * CollectableUserT that accepts it, then hides itself for a respawn delay. While hidden,
 * respawnTimer is positive. Update counts it down, shows the object again, restores its light
 * projector, and spins the pickup only while it is available. OnTriggerEnter is the one place that
 * starts the timer, so collection and respawn alternate.
 */
using UnityEngine;

public class SyberioCollectable<CollectableTypesEnumT, CollectableUserT> : MonoBehaviour
where CollectableUserT : MonoBehaviour, ISyberioCollectableUser<CollectableTypesEnumT>
{
    public CollectableTypesEnumT powerUpType;
    
    private float maxRespawnTimer = 1.0f;
    private float respawnTimer = 0.0f;

    public AudioClip pickupClip;
    public float pickupClipVolume = 1.0f;

    private AudioSource pickupSource;

    public Projector lightProjector;

	private void Start()
	{
        // Start builds the audio path: an AudioSource that stays silent until a pickup, wrapped by
        // a SyberioAudioSource that receives the configured volume.
        pickupSource = gameObject.GetOrAddComponent<AudioSource>();
        pickupSource.playOnAwake = false;
        pickupSource.clip = pickupClip;

        SyberioAudioSource source = gameObject.GetOrAddComponent<SyberioAudioSource>();
        source.AudioSource = pickupSource;
        source.Volume = pickupClipVolume;

        // At the lowest quality level the projected light is off from the start. Update re-enables
        // it after respawn only above that level, so the two checks agree.
        if (QualitySettings.currentLevel < QualityLevel.Fast && null != lightProjector)
        {
            lightProjector.enabled = false;
        }
	}

    public void Awake()
    {
        // Making the collider a trigger is what lets OnTriggerEnter fire instead of a physical
        // collision.
        collider.isTrigger = true;
    }

    private void Update()
    {
        
        if ( respawnTimer > 0.0f )
        {
            // Example: a 1.0 second delay at 60 frames per second ends after about 60 frames. The
            // timer is then pinned to zero so the pickup counts as available again.
            respawnTimer -= Time.deltaTime;
            if ( respawnTimer <= 0.0f )
            {
                respawnTimer = 0.0f;
                gameObject.SetVisible(true);

                if (lightProjector != null && QualitySettings.currentLevel > QualityLevel.Fastest)
                {
                    lightProjector.enabled = true;
                }
            }
        }

        if ( respawnTimer <= 0.0f )
        {
            transform.RotateAround( Vector3.up, Time.deltaTime );
        }
    }

	private void OnTriggerEnter(Collider other)
	{
        // Contacts while hidden are ignored. The search walks up from the entering collider, so a
        // hit on any child part of the user still counts.
        if (respawnTimer <= 0.0f)
        {
            // Find the car.
            CollectableUserT collectableUser = SyberioUtils.GetComponentFromAncestor<CollectableUserT>(other.transform);
            // The pickup is consumed only when UseCollectable returns true. A refusal leaves it
            // visible and ready.
            if ( null != collectableUser && collectableUser.UseCollectable( powerUpType ) )
            {
                if(collectableUser.ShouldPlaySoundOnCollection)
                {
                    pickupSource.PlayOneShot(pickupSource.clip);
                }

                respawnTimer = maxRespawnTimer;
                gameObject.SetVisible(false);

                if (lightProjector != null)
                {
                    lightProjector.enabled = false;
                }
            }
        }
	}
}
