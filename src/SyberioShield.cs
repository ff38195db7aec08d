/*
 * Shows a shield effect with looping audio for ShieldTime seconds after Activate. Once Update's
 * countdown goes below zero, it hides the effect and stops the sound; IsActive reports whether
 * time remains.
 */
using UnityEngine;

class SyberioShield : MonoBehaviour
{
	private float shieldTimer = 0.0f;

	private float ShieldTime = 10.0f;

	private GameObject owner;

	[SerializeField]
	private AudioClip shieldClip;
	private SyberioAudioSource shieldAudio;
	private float shieldVolume = 1f;

	public GameObject Owner
	{
		get { return owner; }
		set { owner = value; }
	}
		
	public bool IsActive
	{
		get { return ( shieldTimer > 0.0f ) ? true : false; }
	}


	void Awake()
	{
		shieldAudio = gameObject.AddComponent<SyberioAudioSource>();
		if( shieldAudio )
		{
			shieldAudio.AudioSource = gameObject.AddComponent<AudioSource>();
			shieldAudio.AudioSource.loop = true;
			shieldAudio.AudioSource.playOnAwake = false;
			shieldAudio.AudioSource.clip = shieldClip;
			shieldAudio.Volume = shieldVolume;
		}
	}

	void Start()
	{
		if( gameObject ) { gameObject.SetVisible( false ); }
	}

	void Update()
	{
		if( shieldTimer > 0.0f )
		{
			// The timer is left slightly negative, which IsActive treats as inactive; Activate
			// restarts it at 10 seconds.
			if( ( shieldTimer -= Time.deltaTime ) < 0.0f && gameObject )
			{
				gameObject.SetVisible( false );
				shieldAudio.AudioSource.Stop();
			}
		}
	}

	public void Activate()
	{
		this.shieldTimer = this.ShieldTime;
		if( gameObject )
		{
			gameObject.SetVisible( true );
			shieldAudio.AudioSource.Play();
		}
	}
}
