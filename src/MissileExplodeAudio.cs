using UnityEngine;

public class MissileExplodeAudio : MonoBehaviour {
	
	// Audio things
	SyberioAudioSource audioSource;
	
    // Use this for initialization
    void Start () {
		// Creates its own SyberioAudioSource and AudioSource at runtime, so the prefab needs
		// neither.
		audioSource = gameObject.AddComponent<SyberioAudioSource>();
		if(audioSource) {
			audioSource.AudioSource = gameObject.AddComponent<AudioSource>();
			audioSource.AudioSource.playOnAwake = false;
			audioSource.AudioSource.loop = false;
			audioSource.AudioSource.minDistance = 10;
			audioSource.AudioSource.maxDistance = 500;
			audioSource.AudioSource.rolloffMode = AudioRolloffMode.Logarithmic;
			
			// Setting Volume applies the category scaling to the AudioSource before the one-shot
			// plays.
			audioSource.Volume = boomVolume;
			
			audioSource.AudioSource.PlayOneShot(boomClip);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public AudioClip boomClip;
	
	public float boomVolume = 1f;
}
