/*
 * Wraps a Unity AudioSource with its own volume and a category, and sets the real output to that
 * volume times the manager's category volume and damp factor. Changes to Volume here and changes
 * on the manager both end in ApplyVolume, which keeps the two in step.
 */
using UnityEngine;

public class SyberioAudioSource : MonoBehaviour {
	public SyberioAudioManager.EAudioCategories Category;
	public AudioSource AudioSource;
	
	/// <summary>
	/// -1 marks a volume that has not been set yet; ApplyVolume then uses 1.
	/// </summary>
	private float innerVolume = -1f;
	
	public float Volume {
		get { return innerVolume; }
		set {
			if (innerVolume != value) {
				innerVolume = value;
				ApplyVolume();
			}
		}
	}
	
	public float Pitch {
		get {
			return (null == AudioSource) ? 0 : AudioSource.pitch;
		}
		set {
			if (null != AudioSource) {
				AudioSource.pitch = value;
			}
		}
	}
	
	/// <summary>
	/// Example: Volume 0.8 in the Music category, with MusicVolume 0.5 and DampMultiplier 0.5,
	/// gives 0.8 × 0.5 × 0.5 = 0.2. Nothing is set until AudioSource is assigned.
	/// </summary>
	public void ApplyVolume() {
		if (null != AudioSource) {
			float volume = (innerVolume < 0f) ? 1f : innerVolume;
			if(Category == SyberioAudioManager.EAudioCategories.Music) {
				AudioSource.volume = volume * SyberioLazySingletonComponent<SyberioAudioManager>.Instance.MusicVolume * SyberioLazySingletonComponent<SyberioAudioManager>.Instance.DampMultiplier;
			} else {
				AudioSource.volume = volume * SyberioLazySingletonComponent<SyberioAudioManager>.Instance.EffectVolume * SyberioLazySingletonComponent<SyberioAudioManager>.Instance.DampMultiplier;
			}
		}
	}
	
	/// <summary>
	/// Uses NewVolume and the category volume only and leaves the stored Volume untouched, so the
	/// next ApplyVolume call replaces this output.
	/// </summary>
	public void ApplyVolumeNoDampening(float NewVolume){
		if (null != AudioSource) {
			if(Category == SyberioAudioManager.EAudioCategories.Music) {
				AudioSource.volume = NewVolume * SyberioLazySingletonComponent<SyberioAudioManager>.Instance.MusicVolume;
			} else {
				AudioSource.volume = NewVolume * SyberioLazySingletonComponent<SyberioAudioManager>.Instance.EffectVolume;
			}
		}
	}
}
