using UnityEngine;

/// <summary>
/// Holds category volumes and a shared damp factor. Any change pushes new volumes to every
/// SyberioAudioSource in the scene.
/// </summary>
public class SyberioAudioManager : SyberioLazySingletonComponent<SyberioAudioManager> {
	public enum EAudioCategories {
		Effects,
		Music
	};
	
	private float musicVolume = 1f;
	private float effectVolume = 1f;
	private float dampMultiplier = 1f;
	
	public float MusicVolume {
		get { return musicVolume; }
		set {
			// The equality guard skips the scene-wide FindObjectsOfType scan when the value is
			// unchanged.
			if (value != musicVolume) {
				musicVolume = value;
				ApplySourceVolumes();
			}
		}
	}
	
	public float EffectVolume {
		get { return effectVolume; }
		set {
			if (value != effectVolume) {
				effectVolume = value;
				ApplySourceVolumes();
			}
		}
	}
	
	public float DampMultiplier {
		get { return dampMultiplier; }
		set {
			if (value != dampMultiplier) {
				dampMultiplier = value;
				ApplySourceVolumes();
			}
		}
	}
	
	public void ApplySourceVolumes() {
		SyberioAudioSource[] sources = (SyberioAudioSource[])FindObjectsOfType(typeof(SyberioAudioSource));
		for (int i = sources.Length - 1; i >= 0; --i) {
			sources[i].ApplyVolume();
		}
	}
}
