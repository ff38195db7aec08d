/*
 * OnGUI switches on the static Menu2DInt on every GUI event. Value 0 disables the achievements,
 * leaderboard and credits panels; 1, 3, 4 and 5 call enable on the options, credits, leaderboard
 * or achievements component, which then draws itself; 2 draws the help panel here. Because these
 * calls repeat every event, the credits and achievements enable paths do their one-time work only
 * on their first call. Start finds the options component on the object named 2DMenuHandler and
 * sets graphics quality 0 on its own object's options component. Which help tab shows depends on
 * showControls and showPowerups, set by mouse hover in ShowHelp and flipped by the key controller.
 */
using UnityEngine;

/// <summary>
/// Shows the 2D overlay picked by the static Menu2DInt: 0 none, 1 options, 2 help, 3 about, 4
/// leaderboards, 5 achievements.
/// </summary>
public class SyberioMenu2D : MonoBehaviour {

    private enum Menu2D    {
        None,
        Options,
        Help,
        About,
        Leaderboards,
        Achievements
    }
    /// <summary>
    /// Static, so the key controller and other menus can read and set it without holding a
    /// reference.
    /// </summary>
    public static int Menu2DInt = 0;
	private float scale = 1.0f;
	private Vector3 offset = Vector3.zero;

    public GUIStyle StyleSignButton;
    public GUIStyle StyleAddress;
    public Texture ProfileTexture;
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
    /// Paired with showPowerups. Hover in ShowHelp keeps exactly one of the two true; the key
    /// controller flips both together.
    /// </summary>
    public bool showControls = true;

    public Texture boostIcon;
    public Texture homingIcon;
    public Texture shieldIcon;
    public Texture shockwaveIcon;

    public bool showPowerups = false;

    /// <summary>
    /// Start only warns when these two are unassigned, and case 0 skips them when null.
    /// </summary>
    public SyberioMenuAchievements achievementBoard;
    public SyberioMenuLeaderboard leaderboard;
    public SyberioMenuOptions optionsMenu;
    public SyberioAbout credits;

    void Awake()
    {
    }

    void Start()
    {
        // Replaces any inspector value with the component found on the object named 2DMenuHandler.
        optionsMenu = GameObject.Find("2DMenuHandler").GetComponent<SyberioMenuOptions>();
        gameObject.GetComponent<SyberioMenuOptions>().setGraphicsQuality(0);

        //show error if achievementBoard is null
        if(achievementBoard == null)
        {
            Debug.LogWarning("There is no SyberioMenuAchievements referenced in the SyberioMenu2D object.  Please provide one");
        }

        //show error if leaderboard is null
        if (leaderboard == null)
        {
            Debug.LogWarning("There is no SyberioMenuLeaderboard referenced in the SyberioMenu2D object.  Please provide one");
        }
    }

    // Update is called once per frame
    void Update()
    {
        GameObject keyControllerObj = GameObject.Find("SyberioMainMenuKeyController");
        if (null != keyControllerObj && !keyControllerObj.GetComponent<SyberioMainMenuKeyController>().inSubMenu)
        {
            return;
        }
    }

    void OnGUI()
    {
        // OnGUI runs for several events per frame, so each branch repeats many times while its
        // value holds.
        switch(Menu2DInt)
        {
            case (int)Menu2D.None:
                //close the achievement window if the achievement board is assigned
                if (achievementBoard != null)
                {
                    achievementBoard.disable();
                }
                //close the leaderboard window if the leaderboard is assigned
                if (leaderboard != null)
                {
                    leaderboard.disable();
                }

                // Disabling credits here makes the next About view start again from its top
                // position.
                credits.Disable();
                
                break;
            case (int)Menu2D.Options:
                optionsMenu.enable();
                break;
            case (int)Menu2D.Help:
                ShowHelp();
                break;
            case (int)Menu2D.About:
                credits.Enable();
                break;
            case (int)Menu2D.Leaderboards:
                leaderboard.enable();
                break;
            case (int)Menu2D.Achievements:
                achievementBoard.enable();
                break;
        }
    }

	void CorrectGUIScaling()
	{
		
		// Fits a 1280x960 layout to the screen height and centres it horizontally. Example at
		// 1920x1080: scale 1.125 and offset.x = (1920 - 1440) * 0.5 = 240.
		scale = Screen.height/960.0f;
		offset.x = (Screen.width - 1280*scale)*0.5f;
	
		GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one*scale);
		
	}
	
    void ShowProfile()
	{
        CorrectGUIScaling();

        GUI.DrawTexture(new Rect(467, 200, 345, 435), ProfileTexture,ScaleMode.StretchToFill,true,0);
		
        if (GUI.Button(new Rect(488, 260, 302, 77), "sign in/out", StyleSignButton))
        {
        }
       
        GUI.Label(new Rect(467, 345, 345, 60), "person@gmail.com", StyleAddress);
        
	}

    void ShowHelp()
    {
        Vector3 offset = Vector3.zero;
        offset.y = -100;
        // Shifts the help panel up 100 px and sets the scale back to 1, replacing any GUI.matrix
        // set earlier.
        GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one);
        
        int posX = Screen.width/2;
        int posY = Screen.height/2;

        Rect controlsTabRect = new Rect(posX - 270, posY - 100, 264, 34);
        Rect powerupsTabRect = new Rect(posX + 6, posY - 100, 264, 34);

        // The background is 556x400 and centred on the screen; both tabs sit 6 px inside its top
        // edge.
        GUI.Box(new Rect(posX - 278, posY - 106, 556, 400), string.Empty, styleOptionsBG);

        if (showControls)
        {
            GUI.Box(controlsTabRect, "controls", styleHelpTabOver);
        }
        else
        {
            GUI.Box(controlsTabRect, "controls", styleHelpTab);
        }

        if (showPowerups)
        {
            GUI.Box(powerupsTabRect, "powerups", styleHelpTabOver);
        }
        else
        {
            GUI.Box(powerupsTabRect, "powerups", styleHelpTab);
        }

        // Hovering a tab selects it. The tabs are drawn again below, so this event already shows
        // the new choice.
        if (controlsTabRect.Contains(Event.current.mousePosition))
        {
            showControls = true;
            showPowerups = false;
        }

        if (powerupsTabRect.Contains(Event.current.mousePosition))
        {
            showPowerups = true;
            showControls = false;
        }

        if (showControls)
        {
            GUI.Box(controlsTabRect, "controls", styleHelpTabOver);
        }
        else
        {
            GUI.Box(controlsTabRect, "controls", styleHelpTab);
        }

        if (showPowerups)
        {
            GUI.Box(powerupsTabRect, "powerups", styleHelpTabOver);
        }
        else
        {
            GUI.Box(powerupsTabRect, "powerups", styleHelpTab);
        }

        if (showControls)
        {
            // The controls page is drawn by the static SyberioMenuHelpAndSetup.showHelp around the
            // same centre.
            SyberioMenuHelpAndSetup.showHelp(posX, posY, styleHelpBar, styleHelpHeader, styleHelpButton);        
        }

        if (showPowerups)
        {
            // Power-up rows are 80 px apart, starting 60 px above the centre. Each 64 px icon sits
            // 25 px in from the row's left and 5 px below its top.
            GUI.Label(new Rect(posX - 270, posY - 60, 540, 75), "boost - a short burst of speed", stylePowerup);
            GUI.DrawTexture(new Rect(posX - 245, posY - 55, 64, 64), boostIcon, ScaleMode.ScaleToFit, true, 0);
            GUI.Label(new Rect(posX - 270, posY + 20, 540, 75), "homing - a homing missile that targets an opponent", stylePowerup);
            GUI.DrawTexture(new Rect(posX - 245, posY + 25, 64, 64), homingIcon, ScaleMode.ScaleToFit, true, 0);
            GUI.Label(new Rect(posX - 270, posY + 100, 540, 75), "shockwave - a radial shockwave that pushes away surrounding cars", stylePowerup);
            GUI.DrawTexture(new Rect(posX - 245, posY + 105, 64, 64), shockwaveIcon, ScaleMode.ScaleToFit, true, 0);
            GUI.Label(new Rect(posX - 270, posY + 180, 540, 75), "shield - protects you from opponents' power-ups", stylePowerup);
            GUI.DrawTexture(new Rect(posX - 245, posY + 185, 64, 64), shieldIcon, ScaleMode.ScaleToFit, true, 0);
        }
    }

    void ShowOptions()
    {

    }
}
