/*
 * Draws and drives the in-race pause menu: a five-entry toolbar (quit, help, options, restart,
 * continue) with help and options panels beneath it. Keyboard and axis input in Update and mouse
 * input in OnGUI both move the same selection fields: pauseToolbarInt for the toolbar and
 * pauseOptionsInt for the focused option row, where 0 means the toolbar itself has focus. Axis
 * input is throttled by a timer that Update advances by a fixed step each frame. Confirming an
 * entry goes through ExecuteButtonCode, and volume changes reach the audio manager when they
 * differ from the last applied values.
 */
using UnityEngine;
using System;

public class PauseMenu : MonoBehaviour{	
	
	public GUIStyle styleToolbar;
	public GUIStyle styleToolbarBG;
	public GUIStyle styleArrowLeft;
	public GUIStyle styleArrowRight;
	public GUIStyle styleOptionsBox;	
	public GUIStyle styleOptionsBoxActive;
	public GUIStyle styleOptionsButton;
	public GUIStyle styleOptionsBG;
	public GUIStyle styleSelectionGrid;
	
	public GUIStyle styleHelpTab;
	public GUIStyle styleHelpTabOver;
	public GUIStyle styleHelpBar;
	public GUIStyle styleHelpButton;
	public GUIStyle styleHelpHeader;
	
	public GUIStyle stylePowerup;
	public Texture boostIcon;
	public Texture homingIcon;
	public Texture shieldIcon;
	public Texture shockwaveIcon;
	
	/// <summary>
	/// Help panel tab flags; showControls and showPowerups are kept opposite, and the vertical keys
	/// flip both together.
	/// </summary>
	private bool showControls = true;

	private bool showOptions;
	private bool showHelp;
	private bool showPowerups;

	/// <summary>
	/// Index into pauseToolbarStrings; starting at 4 means the menu opens with continue selected.
	/// </summary>
	private int pauseToolbarInt = 4;
	/// <summary>
	/// 0 means focus is on the toolbar; 1 and 2 are the music and sfx rows, which OnGUI sets on
	/// hover.
	/// </summary>
	private int pauseOptionsInt;
	private string[] pauseToolbarStrings = new string[] {"quit", "help", "options", "restart", "continue"};	
	private string[] graphicsSettings = new string[] {"low", "medium", "high"};
	/// <summary>
	/// Each row is a width, height pair; Length counts all six ints, so the code divides by 2 to
	/// get the three rows.
	/// </summary>
	private int[,] resolutions = new int[,] {{800, 600}, {1024,768}, {1280,960}};
		
	/// <summary>
	/// The timer gains 0.01 per Update, so with the default 0.2 an axis repeat is allowed every 20
	/// frames, whatever the frame time.
	/// </summary>
	public float xboxTimerMax = 0.2f;
	private float scale = 1f;
	private Vector3 offset = Vector3.zero;
	
	public GameObject powerupParent;
	private Projector[] powerupProjectors;
	
	private string menuAcceptanceAxis = "MenuAccept";
	
	/// <summary>
	/// Static, so these values outlive a scene reload such as a restart; Awake overwrites the
	/// volumes and, when they match, the fullscreen text and resolution index.
	/// </summary>
	private static int resSettingsInt = 1;
	private static string fullScreenText = "No";
	private static string postfxText = "No";
	private static float musicVolume = 1.0f;
	private static float sfxVolume = 1.0f;
	
	private float xboxTimer;
	
	/// <summary>
	/// Last volumes sent to the audio manager; OnGUI compares against these so only changed values
	/// are pushed.
	/// </summary>
	float oldMusicVolume;
	float oldSFXVolume;
	
	/// <summary>
	/// Advances per call, not by elapsed time.
	/// </summary>
	void tickXboxTimer() {
		xboxTimer += 0.01f;
	}
	
	bool xboxTimedOut() {
		if (xboxTimer >= xboxTimerMax)
			return true;
		return false;
	}
	
	void resetXboxTimer() {
		xboxTimer = 0f;
	}
	
	void Awake () {
		musicVolume = SyberioLazySingletonComponent<SyberioAudioManager>.Instance.MusicVolume;
		sfxVolume = SyberioLazySingletonComponent<SyberioAudioManager>.Instance.EffectVolume;
		
		if (Screen.fullScreen)
			fullScreenText = "Yes";
				
		// Picks the listed resolution that matches the current screen; if none matches, the
		// previous static index is kept.
		for (int i = 0; i < resolutions.Length/2; i++) {
			if (Screen.height == resolutions[i, 1] && Screen.width == resolutions[i, 0]) {
				resSettingsInt = i;
				break;
			}
		}		
		
		// When no parent is assigned, the track 01 container is tried first and then the track 02
		// one; its projectors are cached so the lowest quality level can switch them off.
		if(powerupParent == null) {
			powerupParent = GameObject.Find("Track01_Powerups");
		}
		if(powerupParent == null) {
			powerupParent = GameObject.Find("Track02_Powerups");
		}
		if(powerupParent != null){
			print("The Powerup Parent is "+powerupParent.name+"");
			powerupProjectors = powerupParent.GetComponentsInChildren<Projector>();
			print("There number of projectors is: "+powerupProjectors.Length+""	);	
		}
			
	}
	

	// Use this for initialization
	void Start () {	
		// Update polls the button named "MenuAccept_Android".
		menuAcceptanceAxis += "_Android";
		oldMusicVolume = musicVolume;
		oldSFXVolume = sfxVolume;
		
		// Reapplies the current quality level so that its side effects run for this scene.
		setGraphicsQuality((int)QualitySettings.currentLevel);

	}
	
	// Update is called once per frame
	void Update () {
		//xbox controller checking
		if (Input.GetKeyDown(KeyCode.LeftArrow) || ((Input.GetAxis("Steering") < -0.1f) && xboxTimedOut())) {			
			// Key presses also reset the timer, so an axis repeat waits a full interval after any
			// move.
			resetXboxTimer();
			// With the toolbar focused, left moves the selection and wraps 0 to 4; entry 1 opens
			// help, entry 2 opens options, and every other entry closes both.
			if (pauseOptionsInt == 0) {
				pauseToolbarInt--;
				if (pauseToolbarInt < 0)
					pauseToolbarInt = 4;
				switch (pauseToolbarInt) {
					case 1:
						showHelp = true;
						showOptions = false;
					break;
					case 2:
						showHelp = false;
						showOptions = true;
					break;
					default:
						showHelp = false;
						showOptions = false;
						break;
				}
			}	
			else {
				// With an option row focused, left lowers that row's setting; volumes step by 0.1
				// and clamp at 0.
				switch (pauseOptionsInt) {
				case 1:
					musicVolume = Mathf.Max(musicVolume - 0.1f, 0);
					break;
				case 2:
					sfxVolume = Mathf.Max(sfxVolume - 0.1f, 0);
					break;
				case 3:
					int i = (int)QualitySettings.currentLevel;
					i--;
					if (i > graphicsSettings.Length - 1)
						i = 0;
					setGraphicsQuality(i);
					// The SSAOEffect on the main camera is enabled only when the new level is the
					// last listed one, index 2.
					GameObject.Find("Main Camera").GetComponent<SSAOEffect>().enabled = (i == (graphicsSettings.Length - 1));
					break;
				case 4: 
					resSettingsInt--;
					if (resSettingsInt < 0)	
						resSettingsInt = resolutions.Length/2 - 1;					
					setResolution(Screen.fullScreen);
					break;
				case 5:
					setResolution(!Screen.fullScreen);
					break;
				case 6:
					TogglePostFX();
					break;					
				}
			}						
		}
		if (Input.GetKeyDown(KeyCode.RightArrow) || ((Input.GetAxis("Steering") > 0.1f) && xboxTimedOut())) {			
			resetXboxTimer();
			if (pauseOptionsInt == 0) {
				// Mirrors the left branch going forward, wrapping 4 to 0; volumes clamp at 1.
				pauseToolbarInt++;
				if (pauseToolbarInt > 4)
					pauseToolbarInt = 0;
				switch (pauseToolbarInt) {
					case 1:
						showHelp = true;
						showOptions = false;
					break;
					case 2:
						showHelp = false;
						showOptions = true;
					break;
					default:
						showHelp = false;
						showOptions = false;
						break;
				}
			}	
			else {
				switch (pauseOptionsInt) {
				case 1:
					musicVolume = Mathf.Min(musicVolume + 0.1f, 1);
					break;
				case 2:
					sfxVolume = Mathf.Min(sfxVolume + 0.1f, 1);
					break;
				case 3:
					int i = (int)QualitySettings.currentLevel;
					i++;
					if (i > graphicsSettings.Length - 1)
						i = 0;					
					setGraphicsQuality(i);
					GameObject.Find("Main Camera").GetComponent<SSAOEffect>().enabled = (i == (graphicsSettings.Length - 1));
					break;
				case 4: 
					resSettingsInt++;
					if (resSettingsInt > resolutions.Length/2 - 1)	
						resSettingsInt = 0;					
					setResolution(Screen.fullScreen);
					break;
				case 5:
					setResolution(!Screen.fullScreen);
					break;
				case 6:
					TogglePostFX();
					break;
				}
			}				
		} 
		if (Input.GetKeyDown(KeyCode.UpArrow) || ((Input.GetAxis("MenuVertical") < -0.1f) && xboxTimedOut())) {
			resetXboxTimer();
			// Up and down cycle option rows only while options is selected; on help they swap the
			// controls and powerups tabs.
			if (pauseToolbarInt == 2) {
				// From row 1 this returns focus to the toolbar (0); from 0 it wraps to row 2.
				pauseOptionsInt--;
				if (pauseOptionsInt < 0)
					pauseOptionsInt = 2;
			}
			else if (pauseToolbarInt == 1)
			{
				showControls = !showControls;
				showPowerups = !showPowerups;
			}
		}
		if (Input.GetKeyDown(KeyCode.DownArrow) || ((Input.GetAxis("MenuVertical") > 0.1f) && xboxTimedOut())) {
			resetXboxTimer();
			if (pauseToolbarInt == 2) {
				// From the toolbar (0) this enters row 1, then 1 goes to 2 and 2 wraps back to 1,
				// so down never returns to the toolbar.
				pauseOptionsInt++;
				if (pauseOptionsInt > 2)
					pauseOptionsInt = 1;
			}
			else if (pauseToolbarInt == 1)
			{
				showControls = !showControls;
				showPowerups = !showPowerups;
			}
		}
		// GetButton stays true while the button is held, so the timer throttles repeats; accept
		// acts only while the toolbar has focus.
		if(Input.GetButton(menuAcceptanceAxis) && xboxTimedOut()) {
			resetXboxTimer();
			if (pauseOptionsInt == 0)
				ExecuteButtonCode();
		}
		
		tickXboxTimer();
	}
	
	void OnGUI (){
		scale = 0.8f;
		offset.x = 92;
		offset.y = 70;
		// Every control below is drawn at 0.8 scale and shifted by (92, 70); the layout rectangles
		// are in this scaled space.
		GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one * scale);
		int cx = Screen.width/2;
		// Layout anchor: horizontal centre and 77 above the vertical centre, both taken from the
		// unscaled screen size.
		int cy = Screen.height/2 - 77;
		
		//stuff that display regardless of pressed buttons
		
		//toolbar BG
		GUI.Box(new Rect(cx - 278, cy - 210, 556, 100), "", styleToolbarBG);
		// These arrow buttons repeat the keyboard left/right toolbar step, without the
		// option-focus check.
		if(GUI.Button(new Rect(cx - 306, cy - 188, 23, 52), "", styleArrowLeft)) {
			pauseToolbarInt--;
			if (pauseToolbarInt < 0)
				pauseToolbarInt = 4;
			switch (pauseToolbarInt) {
				case 1:
					showHelp = true;
					showOptions = false;
				break;
				case 2:
					showHelp = false;
					showOptions = true;
				break;
				default:
					showHelp = false;
					showOptions = false;
					break;
			}
		}
		if(GUI.Button(new Rect(cx + 283, cy - 188, 23, 52), "", styleArrowRight)) {
			pauseToolbarInt++;
			if (pauseToolbarInt > 4)
				pauseToolbarInt = 0;
			switch (pauseToolbarInt) {
				case 1:
					showHelp = true;
					showOptions = false;
				break;
				case 2:
					showHelp = false;
					showOptions = true;
				break;
				default:
					showHelp = false;
					showOptions = false;
					break;
			}
		}
		
		// GUI.Toolbar returns the clicked index, and a click sets GUI.changed, which runs
		// ExecuteButtonCode at the end of OnGUI.
		pauseToolbarInt = GUI.Toolbar (new Rect(cx - 264, cy - 194, 528, 67), pauseToolbarInt, pauseToolbarStrings, styleToolbar);
		
		//hack mouse over event for top toolbar	
		
		Rect bigToolbar = new Rect(cx - 264, cy - 194, 528, 67);
		// Per-entry hit areas, 100 wide at a 107 stride across the 528-wide toolbar, in the order
		// of pauseToolbarStrings.
		Rect quitButton = new Rect(cx - 264, cy - 194, 100, 67); //button 0
		Rect helpButton = new Rect(cx - 157, cy - 194, 100, 67); //button 1
		Rect optionsButton = new Rect(cx - 50, cy - 194, 100, 67); //button 2
		Rect restartButton = new Rect(cx + 57, cy - 194, 100, 67); //button 3
		Rect continueButton = new Rect(cx + 164, cy - 194, 100, 67); //button 4
		
		// Holds whether help was open before the toolbar hover cleared it, so the help-viewed
		// event is logged when the pointer enters the help cell, not on every GUI call.
		bool lastHelpState = false;
		
		// Hovering the toolbar hides both panels and gives it the focus; the cell hover below
		// reopens the matching panel.
		if (bigToolbar.Contains(Event.current.mousePosition)) {
			pauseOptionsInt = 0;
			showOptions = false;
			lastHelpState = showHelp;
			showHelp = false;
		}
		if (quitButton.Contains(Event.current.mousePosition))
		{
			pauseToolbarInt = 0;
		}
		if (helpButton.Contains(Event.current.mousePosition))
		{
			if (lastHelpState == false)
				SyberioMetricsAPI.Instance.logEvent("googleracer", "helpViewed");
			pauseToolbarInt = 1;
			showHelp = true;
		}
		if (optionsButton.Contains(Event.current.mousePosition))
		{
			pauseToolbarInt = 2;
			showOptions = true;
		}
		if (restartButton.Contains(Event.current.mousePosition))
		{
			pauseToolbarInt = 3;
		}
		if (continueButton.Contains(Event.current.mousePosition))
		{
			pauseToolbarInt = 4;
		}
		
		if (showHelp) {
			// Tabs are chosen by hover alone; the flags stay set after the pointer leaves.
			Rect controlsButton = new Rect(cx - 270, cy - 100, 264, 34);
			Rect powerupsButton = new Rect(cx + 6, cy - 100, 264, 34);
			GUI.Box(new Rect(cx - 278, cy - 106, 556, 436), "", styleOptionsBG);
			if (controlsButton.Contains(Event.current.mousePosition))
			{
				showControls = true;
				showPowerups = false;
			}
			if (powerupsButton.Contains(Event.current.mousePosition))
			{
				showPowerups = true;
				showControls = false;
			}
			if (showControls)
				GUI.Box(controlsButton, "controls", styleHelpTabOver);
			else
				GUI.Box(controlsButton, "controls", styleHelpTab);
			if (showPowerups)
				GUI.Box(powerupsButton, "powerups", styleHelpTabOver);
			else
				GUI.Box(powerupsButton, "powerups", styleHelpTab);
			
			if (showControls)
			{	
				// The controls page is drawn by a shared helper from the layout anchor and styles.
				SyberioMenuHelpAndSetup.showHelp(cx, cy, styleHelpBar, styleHelpHeader, styleHelpButton);
			}
			// Rows are 80 apart; each icon is inset 25 from its label's left edge and 5 below its
			// top.
			if (showPowerups) {
				//boost
				GUI.Label(new Rect(cx - 270, cy - 60, 540, 75), "boost - a short burst of speed", stylePowerup);
				GUI.DrawTexture(new Rect(cx - 245, cy - 55, 64, 64), boostIcon, ScaleMode.ScaleToFit, true, 0);
				//homing missile
				GUI.Label(new Rect(cx - 270, cy + 20, 540, 75), "homing - a homing missile that targets an opponent", stylePowerup);
				GUI.DrawTexture(new Rect(cx - 245, cy + 25, 64, 64), homingIcon, ScaleMode.ScaleToFit, true, 0);
				//shockwave
				GUI.Label(new Rect(cx - 270, cy + 100, 540, 75), "shockwave - a radial shockwave that pushes away surrounding cars", stylePowerup);
				GUI.DrawTexture(new Rect(cx - 245, cy + 105, 64, 64), shockwaveIcon, ScaleMode.ScaleToFit, true, 0);
				//shield
				GUI.Label(new Rect(cx - 270, cy + 180, 540, 75), "shield - protects you from opponents' power-ups", stylePowerup);
				GUI.DrawTexture(new Rect(cx - 245, cy + 185, 64, 64), shieldIcon, ScaleMode.ScaleToFit, true, 0);
			}
		}	
		if (showOptions) {			
			Rect musicVolumeButton = new Rect(cx - 264, cy - 91, 527, 68); //button 0
			Rect sfxVolumeButton = new Rect(cx - 264, cy - 14, 527, 68); //button 1
			Rect graphicsButton = new Rect(cx - 264, cy + 63, 527, 68); //button 2
			Rect resolutionButton = new Rect(cx - 264, cy + 140, 527, 68); //button 3
			Rect fullScreenButton = new Rect(cx - 264, cy + 217, 527, 68); //button 4
			Rect postProcessingButton = new Rect(cx - 264, cy + 294, 527, 68); //button 5
			
			GUI.Box(new Rect(cx - 278, cy - 106, 556, 175), "", styleOptionsBG);
			
			//music volume
			if (musicVolumeButton.Contains(Event.current.mousePosition) || pauseOptionsInt == 1) {
				GUI.Box(musicVolumeButton, "music volume", styleOptionsBoxActive);
				pauseOptionsInt = 1;			
			}	
			else
				GUI.Box(musicVolumeButton, "music volume", styleOptionsBox);
			// The slider writes straight into musicVolume; the change reaches the audio manager
			// through the comparison at the end of OnGUI.
			musicVolume = GUI.HorizontalSlider(new Rect(cx - 108, cy - 62, 338, 16), musicVolume, 0.0f, 1.0f);	
			if(GUI.Button(new Rect(cx - 306, cy - 84, 23, 52), "", styleArrowLeft)) {
				// Arrow buttons step by 0.1, clamp to the 0 to 1 range and apply at once.
				musicVolume -= 0.1f;
				if (musicVolume < 0)
					musicVolume = 0;
				adjustMusicVolume();
			}
			if(GUI.Button(new Rect(cx + 283, cy - 84, 23, 52), "", styleArrowRight)) {
				musicVolume += 0.1f;
				if (musicVolume > 1)
					musicVolume = 1;
				adjustMusicVolume();
			}
			
			//sfx volume
			if (sfxVolumeButton.Contains(Event.current.mousePosition) || pauseOptionsInt == 2) {
				GUI.Box(sfxVolumeButton, "sfx volume", styleOptionsBoxActive);
				pauseOptionsInt = 2;			
			}	
			else
				GUI.Box(sfxVolumeButton, "sfx volume", styleOptionsBox);
			sfxVolume = GUI.HorizontalSlider(new Rect(cx - 108, cy + 15, 338, 16), sfxVolume, 0.0f, 1.0f);	
			if(GUI.Button(new Rect(cx - 306, cy - 7, 23, 52), "", styleArrowLeft)) {
				sfxVolume -= 0.1f;
				if (sfxVolume < 0)
					sfxVolume = 0;
				adjustSfxVolume();
			}
			if(GUI.Button(new Rect(cx + 283, cy - 7, 23, 52), "", styleArrowRight)) {
				sfxVolume += 0.1f;
				if (sfxVolume > 1)
					sfxVolume = 1;
				adjustSfxVolume();
			}			
			
		}

		//exit out of toolbar state if any of the menu buttons are pressed
		if (GUI.changed) {
			showOptions = false;
			showHelp = false;
			ExecuteButtonCode();
		}
		//adjust sound if necessary
		if ((sfxVolume != oldSFXVolume))
			adjustSfxVolume();
		if (musicVolume != oldMusicVolume)
			adjustMusicVolume();
	}	
	
	/// <summary>
	/// Sets the engine quality from an index in QualityLevel order and logs the change. Only the
	/// lowest level has a case, which hides renderers tagged GraphicsHigh, disables the cached
	/// powerup projectors and turns off post effects; other levels leave them as they are.
	/// </summary>
	void setGraphicsQuality(int graphicsSettingsInt) {
		SyberioMetricsAPI.Instance.logEvent("googleracer", "optionsModified");
		QualitySettings.currentLevel = (QualityLevel)graphicsSettingsInt;
		GameObject[] graphicsGameObject = GameObject.FindGameObjectsWithTag("GraphicsHigh");
		switch ((QualityLevel)graphicsSettingsInt) {
			case QualityLevel.Fastest:	
				//low graphics selected
				SyberioMetricsAPI.Instance.logEvent("googleracer", "lowGraphicsUsed");
				foreach(GameObject graphicsGO in graphicsGameObject)
					if (graphicsGO.renderer) {
						graphicsGO.renderer.enabled = false;
					}
				if (powerupProjectors != null) {					
					foreach (Projector p in powerupProjectors)
						if (p) {
							p.enabled = false;
						}
				}
				SyberioGameSession.Instance.EnablePostFX = false;
			break;
		}
		
	}
	
	/// <summary>
	/// Applies the resolution row at resSettingsInt; row 5's left/right pass the inverse of the
	/// current fullscreen flag to toggle it.
	/// </summary>
	void setResolution(bool fullScreen) {
		SyberioMetricsAPI.Instance.logEvent("googleracer", "optionsModified");
		int xRes = resolutions[resSettingsInt, 0];
		int yRes = resolutions[resSettingsInt, 1];
		
		Screen.SetResolution(xRes, yRes, fullScreen);
	}
	
	/// <summary>
	/// Updating oldSFXVolume first stops OnGUI's change check from applying the same value again.
	/// </summary>
	void adjustSfxVolume() {
		oldSFXVolume = sfxVolume;
		SyberioAudioManager.Instance.EffectVolume = sfxVolume;

	}
	
	void adjustMusicVolume() {
		oldMusicVolume = musicVolume;
		SyberioAudioManager.Instance.MusicVolume = musicVolume;
	}
	
	/// <summary>
	/// Quit unpauses, disables further pausing and loads the menu scene; help and options only open
	/// their panels; restart reloads; continue unpauses.
	/// </summary>
	void ExecuteButtonCode() {
		switch (pauseToolbarInt) {
			case 0:
				SyberioGameSession.Instance.UnpauseGameSession();
				SyberioGameSession.Instance.AllowPausing = false;
				Application.LoadLevel("iOS_Menu_08");
				break;
			case 1:
				showHelp = true;
			break;
			case 2:
				showOptions = true;
			break;
			case 3:
				RestartLevel();			
			break;
			case 4:
				SyberioGameSession.Instance.UnpauseGameSession();               
			break;
		}
	}
    
    void RestartLevel()
    {
        // Reloads the current scene by index, then clears the session's pause state.
        Application.LoadLevel(Application.loadedLevel);
        SyberioGameSession.Instance.UnpauseGameSession();
    }
    
	void TogglePostFX()
	{
	}
	
}
