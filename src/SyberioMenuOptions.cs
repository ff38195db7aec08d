/*
 * Drives an options panel for music and effects volume, whose Update also handles quality,
 * resolution and fullscreen cases. Update reads keys and controller axes each frame, moves the
 * selection in pauseOptionsInt and pushes changes through the apply helpers. OnGUI draws the two
 * volume boxes, selects a box when hovered and lets sliders and arrow buttons edit the same
 * values. Volumes, the resolution index and the text flags are static, so every instance shares
 * them. Accepting disables this component until enable turns it on again.
 */
using UnityEngine;
using System;

public class SyberioMenuOptions : MonoBehaviour {

    /// <summary>
    /// Three quality names; only the count is used, as the upper bound when cycling quality levels.
    /// </summary>
    string[] graphicsSettings = new string[]{"low", "medium", "high"};
	
	/// <summary>
	/// Selected option: 1 music, 2 effects volume, 3 quality, 4 resolution, 5 fullscreen, 6 post
	/// effects, as matched in Update's switches.
	/// </summary>
	public int pauseOptionsInt = 1; //0 is blank/none
	
	/// <summary>
	/// Row index into resolutions; static, so it survives between instances.
	/// </summary>
	static int resSettingsInt = 1;
	
	static string fullScreenText="No";
	static string postfxText = "No";
	
	//volume settings go from 0 (mute) to 1 (max)
	static float musicVolume = 1.0f;
	static float sfxVolume = 1.0f;
	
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
	
	/// <summary>
	/// Three rows of width and height; Length is 6, so Length / 2 gives the row count 3.
	/// </summary>
	int[,] resolutions=new int[,] {{800,600},{1024,768},{1280,960}};
	
	public float MusicVolume {
		get {return musicVolume;}
		set {musicVolume = value;}
	}
	
	public float SfxVolume {
		get {return sfxVolume;}
		set {sfxVolume = value;}
	}

	/// <summary>
	/// Seconds since the last menu action; axis input and the accept button act only once it
	/// reaches xboxTimerMax, so a held stick steps once per 0.2 seconds by default.
	/// </summary>
	private float xboxTimer = 0f;
	private string menuAcceptanceAxis = "MenuAccept";
	
	float scale = 1f;
	Vector3 offset = Vector3.zero;
	
	public float xboxTimerMax = 0.2f;
	
	void tickXboxTimer(){
		xboxTimer += Time.deltaTime;
	}
	
	bool xboxTimedOut(){
		if(xboxTimer>=xboxTimerMax){
			return true;
		}
		return false;
	}
	
	void resetXboxTimer(){
		xboxTimer=0;
	}
	
	void Awake () {
		
		// Only ever switches the text to Yes.
		if(Screen.fullScreen){fullScreenText="Yes";}
		
		// Loops over the 3 rows; if the screen size matches none, resSettingsInt keeps its
		// previous value.
		for(int i = 0; i<((float)resolutions.Length)/2.0f; i++){
			if(Screen.height == resolutions[i,1] && Screen.width == resolutions[i,0]){
				resSettingsInt = i;
				break;
			}
		}
	}

    void Start() { 
        // Appends a suffix, so the accept button read in Update is MenuAccept_Android.
        menuAcceptanceAxis += "_Android"; 
    }
    void Update () {
		
		tickXboxTimer();
		
		//CONTROLLER INPUT
		if(Input.GetButton(menuAcceptanceAxis) && xboxTimedOut()){
			// Accept presses the accept button, leaves the sub-menu and disables this component,
			// which stops both Update and OnGUI.
			GameObject.Find("btnAccept").GetComponent<SyberioMenuButtonHandler>().activateThisButton();
			GameObject.Find("SyberioMainMenuKeyController").GetComponent<SyberioMainMenuKeyController>().inSubMenu = false;
			GetComponent<SyberioMenuOptions>().enabled = false;
			resetXboxTimer();
		}
		
		// && binds tighter than ||, so a left-arrow key press acts at once while the steering axis
		// must also wait for the timer; either way the timer resets.
		if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetAxis("Steering")<-0.1f && xboxTimedOut()){
			resetXboxTimer();
			switch(pauseOptionsInt){
			case 1:
				// Steps of 0.1, clamped at 0, then pushed to the audio manager.
				musicVolume = Mathf.Max(musicVolume-0.1f,0);
				adjustMusicVolume();
				break;
			case 2:
				sfxVolume = Mathf.Max(sfxVolume-0.1f,0);
				adjustSfxVolume();
				break;
            case 3:
                int qualityLevel = (int)QualitySettings.currentLevel;
                qualityLevel--;
                if (qualityLevel > graphicsSettings.Length - 1) {
                    qualityLevel = 0;
                }
                setGraphicsQuality(qualityLevel);
                break;
            case 4:
                // Wraps from row 0 to the last row, 2, then applies the new size keeping the
                // current fullscreen state.
                resSettingsInt--;
                if (resSettingsInt < 0) {
                    resSettingsInt = resolutions.Length / 2 - 1;
                }
                setResolution(Screen.fullScreen);
                break;
            case 5:
				// Flips fullscreen at the current resolution row.
				setResolution(!Screen.fullScreen);
				break;
			case 6:
				TogglePostFX();
				break;
			}
		}
		
		if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetAxis("Steering")>0.1f && xboxTimedOut()){
			resetXboxTimer();
			switch(pauseOptionsInt){
			case 1:
				musicVolume = Mathf.Min(musicVolume+0.1f,1);
				adjustMusicVolume();
				break;
			case 2:
				sfxVolume = Mathf.Min(sfxVolume+0.1f,1);
				adjustSfxVolume();
				break;
            case 3:
                int qualityLevel = (int)QualitySettings.currentLevel;
                // Steps up one level and wraps past the last of the three back to 0, so 2 becomes
                // 0.
                qualityLevel++;
                if (qualityLevel > graphicsSettings.Length - 1) {
                    qualityLevel = 0;
                }
                setGraphicsQuality(qualityLevel);
                break;
            case 4:
                resSettingsInt++;
                if (resSettingsInt > resolutions.Length / 2 - 1) {
                    resSettingsInt = 0;
                }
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
		
		// Up and down only cycle between options 1 and 2: up from 1 gives 0 and wraps to 2, down
		// from 2 gives 3 and wraps to 1.
		if(Input.GetKeyDown(KeyCode.UpArrow) || Input.GetAxis("MenuVertical")<-0.1f && xboxTimedOut()){
			resetXboxTimer();
			if(--pauseOptionsInt<1){
				pauseOptionsInt = 2;
			}
		}
		
		if(Input.GetKeyDown(KeyCode.DownArrow) || Input.GetAxis("MenuVertical")>0.1f && xboxTimedOut()){
			resetXboxTimer();
			if(++pauseOptionsInt>2){
				pauseOptionsInt = 1;
			}
		}
		
	}
	
	void OnGUI () {
		// Everything below is drawn through a matrix scaled to 0.8 and shifted by (92, 70), so the
		// rects are in unscaled units.
		scale = 0.8f;
		offset.x = 92;
		offset.y = 70;
		GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one * scale);
		
		int screenMiddleX = Screen.width/2;
		// The layout is centred horizontally and 77 pixels above the vertical middle.
		int screenMiddleY = Screen.height/2-77;
		
		//SOME VARIABLES TO MAKE IT ALL LOOK PRETTY
		Rect boxMusic = new Rect(screenMiddleX-350,screenMiddleY-91,700,100);
		Rect boxEffect = new Rect(screenMiddleX-350,screenMiddleY+18,700,100);
		Rect buttonMusic = new Rect(screenMiddleX-264,screenMiddleY+63,527,68);
		Rect buttonEffect = new Rect(screenMiddleX-264,screenMiddleY+140,527,68);
		Rect buttonGraphicsMax = new Rect(screenMiddleX-264,screenMiddleY+217,527,68);
		Rect buttonGraphicsLow = new Rect(screenMiddleX-264,screenMiddleY+294,527,68);
		
		GUI.Box(new Rect(screenMiddleX-278,screenMiddleY-106,556,477),string.Empty,styleOptionsBG);
		
		//MUSIC VOLUME----------------------------------------
		if(boxMusic.Contains(Event.current.mousePosition) || pauseOptionsInt==1){
			// Hovering a box or having it selected highlights it, and hovering also selects it.
			GUI.Box(boxMusic,"music volume",styleOptionsBoxActive);
			pauseOptionsInt = 1;
		}else{
			GUI.Box(boxMusic,"music volume",styleOptionsBox);
		}
		
		// The slider writes the value directly; the GUI.changed check at the end applies it.
		musicVolume = GUI.HorizontalSlider (new Rect (screenMiddleX-108, screenMiddleY-45, 338, 16), musicVolume, 0.0F, 1.0F);
		
		if(GUI.Button(new Rect(screenMiddleX-306, screenMiddleY-79, 35,78), string.Empty, styleArrowLeft)){
			// Arrow buttons step by 0.1 and clamp to the range 0 to 1 before applying.
			musicVolume -= 0.1f;
			if(musicVolume<0){
				musicVolume=0;
			}
			adjustMusicVolume();
		}
		if(GUI.Button(new Rect(screenMiddleX+283, screenMiddleY-79, 35,78), string.Empty, styleArrowRight)){
			musicVolume += 0.1f;
			if(musicVolume>1){
				musicVolume=1;
			}
			adjustMusicVolume();
		}	
		//-------------------------------------------------
		//SFX VOLUME----------------------------------------
		if(boxEffect.Contains(Event.current.mousePosition) || pauseOptionsInt==2){
			GUI.Box(boxEffect,"sfx volume",styleOptionsBoxActive);
			pauseOptionsInt = 2;
		}else{
			GUI.Box(boxEffect,"sfx volume",styleOptionsBox);
		}
		
		sfxVolume = GUI.HorizontalSlider (new Rect (screenMiddleX-108, screenMiddleY+64, 338, 16), sfxVolume, 0.0F, 1.0F);
		
		//LEFT ARROW
		if(GUI.Button(new Rect(screenMiddleX-306, screenMiddleY+30, 35,78), string.Empty, styleArrowLeft)){
			sfxVolume -= 0.1f;
			if(sfxVolume<0){
				sfxVolume=0;
			}
			adjustSfxVolume();
		}
		//RIGHT ARROW 
		if(GUI.Button(new Rect(screenMiddleX+283, screenMiddleY+30, 35,78), string.Empty, styleArrowRight)){
			sfxVolume += 0.1f;
			if(sfxVolume>1){
				sfxVolume=1;
			}
			adjustSfxVolume();
		}
		
		//USED FOR TRIGGERING VOLUME CHANGES WHEN THE SLIDER IS CHANGED DIRECTLY
		if(GUI.changed){
			// GUI.changed also covers slider drags, so both volumes are reapplied whenever any
			// control changed.
			adjustSfxVolume();
			adjustMusicVolume();
		}
		//-------------------------------------------------
		
	}

    public void setGraphicsQuality(int graphicsSettingsInt) {
        // Casts the index straight to a quality level, so 0 to 2 map to the first three levels.
        QualitySettings.currentLevel = (QualityLevel)graphicsSettingsInt;
        GameObject[] subsetToDisable = GameObject.FindGameObjectsWithTag("GraphicsHigh");
        switch (graphicsSettingsInt) {
        // Only level 0 has side effects: it hides renderers of GraphicsHigh-tagged objects, turns
        // session post effects off and logs a metrics event. Other levels leave those as they are.
        case 0:
            foreach (GameObject g in subsetToDisable) {
                if (g.renderer) {
                    g.renderer.enabled = false;
                }
            }
            SyberioLazySingletonComponent<SyberioGameSession>.Instance.EnablePostFX = false;
            SyberioLazySingletonComponent<SyberioMetricsAPI>.Instance.logEvent("googleracer", "lowGraphicsUsed");
            break;
        default:
            break;
        }
    }
	
	void setResolution(bool isFullscreen){
		// Row resSettingsInt gives width, then height.
		int resX = resolutions[resSettingsInt,0];
		int resY = resolutions[resSettingsInt,1];
        Screen.SetResolution(resX, resY, isFullscreen);
	}
	
	void adjustSfxVolume(){
		SyberioLazySingletonComponent<SyberioAudioManager>.Instance.EffectVolume = sfxVolume;
	}
	void adjustMusicVolume(){
		SyberioLazySingletonComponent<SyberioAudioManager>.Instance.MusicVolume = musicVolume;
	}
	
	public void TogglePostFX(){
	}

	//Enables SyberioMenuOptions script and selects first option
	public void enable () {
		// Looks up the component on the object named 2DMenuHandler; the selection reset below
		// applies to this instance.
		if(!GameObject.Find("2DMenuHandler").GetComponent<SyberioMenuOptions>().enabled)
		{
			GameObject.Find("2DMenuHandler").GetComponent<SyberioMenuOptions>().enabled = true;
			pauseOptionsInt=1;
		}
	}
	
}
