using UnityEngine;

/// <summary>
/// Car sounds: a crash plays crashClip at the crash's strength through the car's own effects
/// source, so the effects volume applies.
/// </summary>
public class SyberioCarSoundController : MonoBehaviour {
	public AudioClip crashClip;
	public float crashVolume = 1f;

	SyberioAudioSource crashSource;

	void Start () {
		crashSource = gameObject.AddComponent<SyberioAudioSource>();
		crashSource.AudioSource = gameObject.AddComponent<AudioSource>();
		crashSource.AudioSource.playOnAwake = false;
		crashSource.AudioSource.loop = false;
		crashSource.Volume = crashVolume;
	}

	/// <summary>
	/// Plays the crash; magnitude (0..1) scales its volume.
	/// </summary>
	public void Crash(float magnitude) {
		crashSource.AudioSource.PlayOneShot(crashClip, magnitude);
	}
}
