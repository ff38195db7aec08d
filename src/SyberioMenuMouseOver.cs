/*
 * Highlights a menu item on mouse-over and plays a hover sound, but only while its button is
 * enabled for the current menu view.
 */
using UnityEngine;

public class SyberioMenuMouseOver : MonoBehaviour
{
	public AudioClip overClip;

	public Color OverColourBase = new Color(1f,0f,0f,1f);
	public Color OverColourEmission = new Color(1f,0f,0f,1f);
	public Color OverColourSpecular = new Color(1f,0f,0f,1f);
	public float overVolume = 1f;
	private SyberioAudioSource audioSource;

	void Start()
	{
		// Builds its own audio source at start with playOnAwake off, so the clip plays only when
		// the mouse enters the item.
		audioSource = gameObject.AddComponent<SyberioAudioSource>();
		if (audioSource)
		{
			audioSource.AudioSource = gameObject.AddComponent<AudioSource>();
			audioSource.AudioSource.clip = overClip;
			audioSource.AudioSource.playOnAwake = false;
			audioSource.Volume = overVolume;
		}
	}

	void OnMouseEnter()

	{
		bool enableButton = false;

		// An item without SyberioMenuButtonHandler always reacts; one with a handler reacts only
		// if SyberioMenuMainHandler.CurrentView is in its EnabledOnStates, otherwise it keeps its
		// colours and makes no sound.
		SyberioMenuButtonHandler butHandler = GetComponent<SyberioMenuButtonHandler>();
		if(butHandler != null) { 
			foreach (int state in butHandler.EnabledOnStates)
			{
				if(state == SyberioMenuMainHandler.CurrentView) { 
					enableButton = true;
				}
			}

			if(!enableButton) { 
				return;
			}
		}

		if (null != audioSource && null != overClip)
		{
			audioSource.AudioSource.PlayOneShot (overClip);
		}

		renderer.material.color = OverColourBase;
		renderer.material.SetColor ("_SpecColor", OverColourSpecular);
		renderer.material.SetColor ("_Emission", OverColourEmission);
	}
}
