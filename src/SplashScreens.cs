/*
 * Shows a centred 512 by 104 splash image over a full-screen background, and loads the menu scene
 * once splashHoldTime seconds have passed since this scene loaded.
 */
using UnityEngine;

public class SplashScreens : MonoBehaviour {
	public Texture Splash1;
	public GUIStyle bgStyle;
	public float splashHoldTime = 2.0f;
	
	// Use this for initialization
	void Start () {
		// Black camera clear colour behind the GUI.
		camera.backgroundColor = Color.black;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnGUI() {
		GUI.Box(new Rect(0, 0, Screen.width,Screen.height), "", bgStyle);
		GUI.DrawTexture(new Rect(Screen.width/2 - 256,Screen.height/2 - 52,512,104),Splash1,ScaleMode.StretchToFill,false,0);
		
		if (Time.timeSinceLevelLoad > splashHoldTime) {
			GUI.DrawTexture(new Rect(Screen.width/2 - 256,Screen.height/2 - 52,512,104),Splash1,ScaleMode.StretchToFill,false,0);
			Application.LoadLevel("iOS_Menu_08");	
		}
	}
}
