/*
 * Drives one 3D menu button: it tints the button's material with the "over" colours when selected
 * and the "out" colours when released, plays its sounds, and on a press starts delayed animations,
 * shows or hides object trees, and passes ButtonOption and NewState to the parent
 * SyberioMenuMainHandler. Touches are routed through the same OnMouseEnter, OnMouseDown and
 * OnMouseExit handlers that mouse input uses. Awake has to run before Start, because it finds the
 * parent menu handler, records the original scale and looks up the key controller. That
 * controller's currentButton index is shared by all buttons, so only one of them stays
 * highlighted. Both highlighting and pressing require SyberioMenuMainHandler.CurrentView to appear
 * in EnabledOnStates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SyberioMenuButtonHandler : MonoBehaviour
{
	// Press
	public Color OverColourBase = new Color (1.0f, 0.0f, 0.0f, 1.0f);
	
	public Color OverColourSpecular = new Color (1.0f, 0.0f, 0.0f, 1.0f);
	
	public Color OverColourEmission = new Color (1.0f, 0.0f, 0.0f, 1.0f);

	public AudioClip overClip;
	
	public float overVolume = 1.0f;

	/// <summary>
	/// deselectThisButton restores these; the defaults are opaque white.
	/// </summary>
	public Color OutColourBase = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	
	public Color OutColourSpecular = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	
	public Color OutColourEmission = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	
	// Release

	public int ButtonOption;

	/// <summary>
	/// These four arrays are read in parallel: entry i plays animationName[i] on
	/// animationObjects[i] after animationDelaySeconds[i] seconds, at animationSpeed[i]; a negative
	/// speed plays the clip backwards from its end.
	/// </summary>
	public GameObject[] animationObjects;
	
	public string[] animationName;

	public float[] animationDelaySeconds;

	public int[] animationSpeed;
	
	public int NewState;
	
	/// <summary>
	/// Lists the SyberioMenuMainHandler.CurrentView values in which this button reacts; with an
	/// empty array the button never highlights or activates.
	/// </summary>
	public int[] EnabledOnStates;
	
	public AudioClip clickClip;

	public float clickVolume = 1.0f;

	/// <summary>
	/// Read in parallel with IsVisible: on a press, each non-null tree is shown when its IsVisible
	/// entry is true and hidden when it is false.
	/// </summary>
	public GameObject[] ChangeVisibilityOn;
	
	public bool[] IsVisible;

	private SyberioMenuMainHandler MenuScript;
	
	private Vector3 OriginalScaling;
	
	private SyberioAudioSource audioSource;
	
	private static bool playAnims = false;
	
	private SyberioMainMenuKeyController keyController;
	
	/// <summary>
	/// Set when a touch begins and the ray hits any collider, and cleared when a touch ends; while
	/// it is set, new touch begins are ignored.
	/// </summary>
	private bool isTouched;
	
	void Update() 
	{
		handleiPhoneTouch();
	}
	
	void handleiPhoneTouch() 
	{
		// A touch begin casts a ray from the main camera, and it counts as hover plus press only
		// when the hit object's name matches this object's name; a touch end triggers OnMouseExit.
		foreach(Touch t in Input.touches) 
		{
			if(t.phase == TouchPhase.Began) 
			{
				if(isTouched) 
				{
					// The return leaves the whole method, so any remaining touches in this frame
					// are not processed.
					return;
				}
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(t.position);
				
				if(Physics.Raycast(ray, out hit)) 
				{
					isTouched = true;
					if(this.name == hit.transform.name) 
					{
						OnMouseEnter();// Easier to maintain if we just call this code again....
						OnMouseDown();// Easier to maintain if we just call this code again.....
					}
				}
			}
			
			if(t.phase == TouchPhase.Ended) 
			{
				if(!isTouched) 
				{
					return;
				}
				OnMouseExit();
				isTouched = false;
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Each button gets its own SyberioAudioSource wrapping a new AudioSource that does not
		// play on awake.
		audioSource = gameObject.AddComponent<SyberioAudioSource>();
		if(audioSource)
		{
			audioSource.AudioSource = gameObject.AddComponent<AudioSource>();
			audioSource.AudioSource.playOnAwake = false;
			audioSource.Volume = clickVolume;
		}

		// Depends on Awake having found the key controller; it highlights the controller's current
		// button so the key selection is visible from the start.
		if(null != keyController)
		{
			SyberioMenuButtonHandler defaultHandler = keyController.MenuButtonList[keyController.currentButton].GetComponent<SyberioMenuButtonHandler>();
			defaultHandler.selectThisButton();
		}
	}
	
	void Awake()
	{
		Component obj = transform;
		// Walks up the parents until the first SyberioMenuMainHandler; MenuScript stays null if
		// none is found.
		do
		{
			obj = obj.transform.parent;
			if (obj == null) break;
			MenuScript = (SyberioMenuMainHandler) obj.GetComponent("SyberioMenuMainHandler");
			if (MenuScript != null) break;
			
		}while (obj != null);
		
		// Captured before anything can hide this button, so that activateThisButton can later
		// restore it from zero scale.
		OriginalScaling = transform.localScale;

		GameObject keyControllerObj = GameObject.Find("SyberioMainMenuKeyController");
		if(null != keyControllerObj)
		{
			keyController = GameObject.Find("SyberioMainMenuKeyController").GetComponent<SyberioMainMenuKeyController>();
		}
	}
	
	
	void OnMouseEnter()
	{
		// For a button in the controller's list, the previously highlighted button is deselected
		// and currentButton moves here, which keeps mouse and key navigation on a single
		// highlight; with list [A,B,C] and currentButton 0, hovering C deselects A and sets the
		// index to 2.
		if (null != keyController && indexOf(keyController.MenuButtonList, gameObject) != -1)
		{
			SyberioMenuButtonHandler previousButtonHandler = keyController.MenuButtonList[keyController.currentButton].GetComponent<SyberioMenuButtonHandler>();
			if(previousButtonHandler)
			{
				previousButtonHandler.deselectThisButton();
			}

			keyController.currentButton = indexOf(keyController.MenuButtonList, gameObject); 
			print ("new button: " + keyController.currentButton);
		}
		selectThisButton();
	}

	void OnMouseExit()
	{
		// Buttons in the controller's list keep their highlight after the pointer leaves, because
		// the controller's current selection owns it; only buttons outside the list revert.
		if(null == keyController || indexOf(keyController.MenuButtonList,gameObject) == -1)
		{
			deselectThisButton();
		}
	}
	
	public void selectThisButton()
	{
		bool valid = false;
		// Handler is this same component; if CurrentView is not in EnabledOnStates, neither the
		// sound nor the colour change happens.
		SyberioMenuButtonHandler Handler = this.GetComponent<SyberioMenuButtonHandler>();
		if(Handler != null)
		{
			for(int i = 0 ; i < Handler.EnabledOnStates.Length ; i ++)
			{
				if(Handler.EnabledOnStates[i] == SyberioMenuMainHandler.CurrentView)
				{
					valid = true;
				}
			}
			
			if(!valid)
			{
				return;
			}
		}

		if(null != audioSource && null != overClip)
		{
			// The volume is scaled by the global effect volume, so overVolume 0.5 with
			// EffectVolume 0.8 plays at 0.4.
			audioSource.AudioSource.PlayOneShot(overClip, overVolume * SyberioAudioManager.Instance.EffectVolume);
		}
		
		// renderer.material gives this object its own material instance, so the tint does not
		// spread to other objects that share the material.
		renderer.material.color = OverColourBase;
		renderer.material.SetColor("_SpecColor", OverColourSpecular);
		renderer.material.SetColor("_Emission", OverColourEmission);		
	}
	
	public void deselectThisButton()
	{
		renderer.material.color = OutColourBase;
		renderer.material.SetColor("_SpecColor", OutColourSpecular);
		renderer.material.SetColor("_Emission", OutColourEmission);
	}
	
	void OnMouseDown()
	{
		activateThisButton();
	}

	public void activateThisButton()
	{
		// A value of -1 marks the button as inert, and the method returns before any sound,
		// animation or visibility change.
		if(NewState == -1 || ButtonOption == -1)
		{
			return;
		}
		
		bool valid = false;
		for(int i = 0 ; i < EnabledOnStates.Length ; i ++)
		{
			if(EnabledOnStates[i] == SyberioMenuMainHandler.CurrentView)
			{
				valid = true;
			}
		}
		
		if(!valid)
		{
			return;
		}

		try
		{
			// Entries beyond the length of animationName or animationSpeed are skipped, and so is
			// an animation name that the object's Animation component does not have.
			for(int animIndex = 0 ; animIndex < animationObjects.Length ; animIndex ++)
			{
				if(null != animationObjects && animIndex < animationObjects.Length && animIndex < animationName.Length && animIndex < animationSpeed.Length)
				{
                    GameObject go=animationObjects[animIndex];
                    if (null!=go )
                    {
                        string animNameIn = animationName[animIndex];
                        AnimationState animState = go.animation[animNameIn];
                        if (null != animState)
                        {
                            float speed = animationSpeed[animIndex];
                            // Each animation runs in its own coroutine, so all the delays count
                            // from the press in parallel rather than one after another.
                            StartCoroutine(DelayAnimation(animationDelaySeconds[animIndex], go, animState, speed, animNameIn));
                        }
                    }
                    else
                    {
                        print("Missing animation");
                    }
				}
			}
		}
		catch(Exception e)
		{
			print (e.Message);
		}

		if(null != audioSource && null != clickClip)
		{
			audioSource.AudioSource.PlayOneShot(clickClip, clickVolume * SyberioAudioManager.Instance.EffectVolume);
		}
		
		// In each tree (the root included), every renderer is enabled or disabled, and each button
		// among those objects either gets back its OriginalScaling or is scaled to zero.
		for(int i = 0 ; i < ChangeVisibilityOn.Length ; i ++)
		{
			if(null != ChangeVisibilityOn[i])
			{
				if(IsVisible[i])
				{
					Transform[] allTransforms = ChangeVisibilityOn[i].GetComponentsInChildren<Transform>();
					foreach(Transform obj in allTransforms)
					{
						if(obj.renderer != null)
						{
							obj.renderer.enabled = true;
							SyberioMenuButtonHandler buttonHandler = obj.GetComponent<SyberioMenuButtonHandler>();
							if(buttonHandler != null)
							{
								obj.transform.localScale = buttonHandler.OriginalScaling;
							}
						}
					}
				}
				else
				{
					Transform[] allTransforms = ChangeVisibilityOn[i].GetComponentsInChildren<Transform>();
					foreach(Transform obj in allTransforms)
					{
						if(obj.renderer != null)
						{
							obj.renderer.enabled = false;
							SyberioMenuButtonHandler buttonHandler = obj.GetComponent<SyberioMenuButtonHandler>();
							if(buttonHandler != null)
							{
								obj.transform.localScale = new Vector3(0,0,0);
							}
						}
					}
				}
			}
		}	
		if(MenuScript)
		{
			MenuScript.ExecuteButtonByID(ButtonOption, NewState);
		}
		
		// After the menu handler runs, every object in BoxColliderList that has a renderer is
		// rescaled to match that renderer: zero scale when it is disabled, OriginalScaling when it
		// is enabled; each such object must carry this component.
		foreach (GameObject obj in SyberioMenuMainHandler.BoxColliderList)
		{
			if (obj.renderer != null)
			{
				if(obj.renderer.enabled == false)
				{
					obj.transform.localScale = new Vector3(0,0,0);
				}
				else
				{
					obj.transform.localScale = obj.GetComponent<SyberioMenuButtonHandler>().OriginalScaling;
				}
			}
		}
	}

	private int indexOf(GameObject[] gameObjects, GameObject gameObject)
	{
		int result = -1;
		// Returns the last matching index, or -1 when the object is not in the array or the array
		// is empty.
		for(int i = 0; i <= gameObjects.Length -1 ; i ++)
		{
			if(gameObject == gameObjects[i])
			{
				result = i;	
			}
		}
		return result;
	}
	
	private IEnumerator DelayAnimation(float delay, GameObject animationObject, AnimationState animationState, float animSpeed, string animName)
	{
		yield return new WaitForSeconds(delay);
		try
		{
            animationState.speed = animSpeed;
            // A negative speed starts the clip at its end so it runs in reverse; for example,
            // speed -1 on a 2-second clip starts at time 2 and runs back to 0. StopAll stops the
            // object's other animations first.
            animationState.time = (animSpeed<0)?animationState.length:0;
            animationObject.animation.Play(animName,PlayMode.StopAll);
		}
		catch(Exception e)
		{
			print (e.Message);
		}
	}
}
