/*
 * Turns keyboard and gamepad input into presses on assigned SyberioMenuButtonHandler buttons and
 * picks the target by the static SyberioMenuMainHandler.CurrentView. Each frame Update first
 * advances a repeat timer, then getUserInput tests accept, back, down, up, left and right in that
 * order. Gamepad input and Escape act only once the timer has reached xboxTimerMax, and acting
 * restarts it. Return and the arrow keys act on their key-down frame. On the main car-selection
 * view, up and down cycle the highlight through mainMenuButtons and accept opens a sub-menu,
 * tracked in inSubMenu, which SyberioMenu2D reads. A change of view resets the highlight and the
 * sub-menu state.
 */
using UnityEngine;
using System.Collections.Generic;

public class SyberioMainMenuKeyController : MonoBehaviour {
    public List <SyberioMenuButtonHandler> mainMenuButtons;
	public SyberioMenuButtonHandler mainMenuBack;
	public SyberioMenuButtonHandler subMenuBack;
	public SyberioMenuButtonHandler trackSelectBack;
	public SyberioMenuButtonHandler trackSelectLeft;
	public SyberioMenuButtonHandler trackSelectRight;
	public SyberioMenuButtonHandler trackSelectAccept;
	public SyberioMenuButtonHandler carSelectBack;
	public SyberioMenuButtonHandler carSelectLeft;
	public SyberioMenuButtonHandler carSelectRight;
    public SyberioMenuButtonHandler carSelectUp;
    public SyberioMenuButtonHandler carSelectDown;
	public SyberioMenuButtonHandler carSelectAccept;
	
	/// <summary>
	/// Index into mainMenuButtons; selectNextButton and selectPreviousButton wrap it within
	/// 0..Count-1.
	/// </summary>
	public int currentButton;
	
	public GameObject[] MenuButtonList;
	
	/// <summary>
	/// Cached copy of the static view, so Update can notice when it changes.
	/// </summary>
	private int currentView;
   
    public bool inSubMenu = false;

    /// <summary>
    /// Seconds since the last gamepad action was taken. It starts at 0, so gamepad input in the
    /// first xboxTimerMax seconds is ignored.
    /// </summary>
    private float xboxTimer = 0;
    private string menuAcceptanceAxis = "MenuAccept";

    /// <summary>
    /// With 0.2, a stick held over its threshold steps the menu about five times a second.
    /// </summary>
    public float xboxTimerMax = 0.2f;

    private void tickXboxTimer()
    {
        xboxTimer = xboxTimer + Time.deltaTime;
    }

    private bool xboxTimedOut()
    {
        if (xboxTimer >= xboxTimerMax)
        {
            return true;
        }

        return false;
    }

    private void resetXboxTimer()
    {
        xboxTimer = 0;
    }

	// Use this for initialization
	void Start () {
        // Gives "MenuAccept_Android". Start runs before the first Update, so the name is final
        // before input is read.
        menuAcceptanceAxis = menuAcceptanceAxis + "_Android";

        currentView = SyberioMenuMainHandler.CurrentView;
        currentButton = 0;
	}
	
	// Update is called once per frame
	void Update () {
        // Ticks before reading input, so a reset made during input starts counting from zero on
        // the next frame.
        tickXboxTimer();
		getUserInput();
	
        // Any view change sends the highlight back to the first button and leaves the sub-menu, so
        // an index left over from the old view is not reused.
        if(currentView != SyberioMenuMainHandler.CurrentView)
        {
            inSubMenu = false;
            currentView = SyberioMenuMainHandler.CurrentView;
            Debug.Log("currentView changed to " + currentView);
            currentButton = 0;
        }
    }

    /// <summary>
    /// Its first four values, 0 to 3, match the start of SyberioMenu2D's private enum, so casting
    /// them compares directly with SyberioMenu2D.Menu2DInt.
    /// </summary>
    private enum Menu2D
    {
        None,
        Options,
        Help,
        About
    }
	
	private void getUserInput()
	{
        // Return always counts. The gamepad button counts only on its press frame and only after
        // the timer has run out.
        if ((Input.GetButtonDown(menuAcceptanceAxis) && xboxTimedOut()) || Input.GetKeyDown(KeyCode.Return))
        {
            if (Input.GetButtonDown(menuAcceptanceAxis))
            {
                // Only the gamepad path restarts the timer, so pressing Return does not hold back
                // gamepad input.
                resetXboxTimer();
            }

			switch(currentView)
			{
			// Indexing mainMenuButtons[currentButton] needs at least one entry in the list. The
			// null test catches a missing list or an unassigned slot.
			case SyberioMenuMainHandler.Menu_CarMainSelection:
                //Check to make sure there is something to click on
                if (mainMenuButtons != null && null != mainMenuButtons[currentButton])
                {
                    //exit sub-menu
                    if (inSubMenu) {
                        SyberioMenu2D m2d = GameObject.Find("2DMenuHandler").GetComponent<SyberioMenu2D>();
                        // Inside a sub-menu, accept only acts on the options overlay, by pressing
                        // the scene object named btnAccept.
                        if (SyberioMenu2D.Menu2DInt == (int)Menu2D.Options)
                        {
                            GameObject.Find("btnAccept").GetComponent<SyberioMenuButtonHandler>().activateThisButton();
                        }
                    } else {
                        //load submenu
                        inSubMenu = true;
                        // The first accept on the main view opens the highlighted entry's
                        // sub-menu.
                        mainMenuButtons[currentButton].activateThisButton();
                    }
                }
                else
                {
                    Debug.LogWarning("Missing Button!");
                }
				break;
				
			// The track and theme views share the same accept button.
			case SyberioMenuMainHandler.Menu_ChooseTrackTrack:
				trackSelectAccept.activateThisButton();
				break;
				
			case SyberioMenuMainHandler.Menu_ChooseTrackTheme:
				trackSelectAccept.activateThisButton();
				break;
				
			case SyberioMenuMainHandler.Menu_SingleRaceCarSelection:
				carSelectAccept.activateThisButton();
				break;
				
			case SyberioMenuMainHandler.Menu_TimeTrialCarSelection:
				carSelectAccept.activateThisButton();
				break;
				
			default:
				Debug.Log("no button list specified for view");
				break;			
			}
		}
        // A negative throttle or Escape acts as back; both wait for the timer, so a held throttle
        // repeats at its rate.
        if ((Input.GetAxis("Throttle_Android") < 0f || Input.GetKeyDown(KeyCode.Escape)) && xboxTimedOut())
        {
            resetXboxTimer();
            switch (currentView)
			{
			
			case SyberioMenuMainHandler.Menu_CarMainSelection:
				mainMenuBack.activateThisButton();
                inSubMenu = false;
                // Needs an object named 2DMenuHandler in the scene. Backing out turns its options
                // component off.
                GameObject.Find("2DMenuHandler").GetComponent<SyberioMenuOptions>().enabled = false;    //Disabling the options menu
				break;

			case SyberioMenuMainHandler.Menu_ChooseTrackTrack:
				trackSelectBack.activateThisButton();
				break;
						
			case SyberioMenuMainHandler.Menu_ChooseTrackTheme:
				trackSelectBack.activateThisButton();
				break;
						
			case SyberioMenuMainHandler.Menu_SingleRaceCarSelection:
				carSelectBack.activateThisButton();
				break;
						
			case SyberioMenuMainHandler.Menu_TimeTrialCarSelection:
				carSelectBack.activateThisButton();
				break;
						
			case SyberioMenuMainHandler.Menu_MultiplayerCarSelection:
				carSelectBack.activateThisButton();
				break;
						
			// The track-edit main menu backs out through subMenuBack.
			case SyberioMenuMainHandler.Menu_TrackEditMainMenu:
				subMenuBack.activateThisButton();
				break;
						
			default:
				Debug.Log("no escape button specified for view");
				break;			
			}
			// Back ends input handling for this frame, so no direction is also processed.
			return;
		}
        // The Down key acts on key-down. A stick held down steps once per timer period.
        if (Input.GetKeyDown(KeyCode.DownArrow) || (Input.GetAxis("MenuVertical") > 0.1f && xboxTimedOut()))
        {
            if (Input.GetAxis("MenuVertical") > 0.1f)
            {
                resetXboxTimer();
            }

			switch(currentView)
			{
			
			case SyberioMenuMainHandler.Menu_CarMainSelection:
                if (inSubMenu)
                {
                    SyberioMenu2D m2d = GameObject.Find("2DMenuHandler").GetComponent<SyberioMenu2D>();
                    if (SyberioMenu2D.Menu2DInt == (int)Menu2D.Help)
                    {
                        // Flipping both flags swaps the visible help tab: controls true and
                        // powerups false become false and true.
                        m2d.showControls = !m2d.showControls;
                        m2d.showPowerups = !m2d.showPowerups;
                    }
                }
                else
                {
				    // Deselect, advance with wraparound, then select, so exactly one main button
				    // is highlighted. The return then skips the up, left and right checks this
				    // frame.
				    mainMenuButtons[currentButton].deselectThisButton();
                    selectNextButton();
                    mainMenuButtons[currentButton].selectThisButton();
				    return;
                }
				// Sub-menu case: falls through to the later direction checks.
				break;
				
			case SyberioMenuMainHandler.Menu_SingleRaceCarSelection :
				carSelectDown.activateThisButton();
				return;
				
			case SyberioMenuMainHandler.Menu_TimeTrialCarSelection:
				carSelectDown.activateThisButton();
				return;
				
			default:
				Debug.Log("no down button list specified for view");
				return;			
			}
		}
        // Mirrors the down handling. Example with four buttons: at index 0, up wraps to 3.
        if (Input.GetKeyDown(KeyCode.UpArrow) || (Input.GetAxis("MenuVertical") < -0.1f && xboxTimedOut()))
        {
            if (Input.GetAxis("MenuVertical") < -0.1f)
            {
                resetXboxTimer();
            }

			switch(currentView)
			{
			
			case SyberioMenuMainHandler.Menu_CarMainSelection:
                if (inSubMenu)
                {
                    SyberioMenu2D m2d = GameObject.Find("2DMenuHandler").GetComponent<SyberioMenu2D>();
                    if (SyberioMenu2D.Menu2DInt == (int)Menu2D.Help)
                    {
                        m2d.showControls = !m2d.showControls;
                        m2d.showPowerups = !m2d.showPowerups;
                    }
                }
                else
                { 
				    mainMenuButtons[currentButton].deselectThisButton();
                    selectPreviousButton();
                    mainMenuButtons[currentButton].selectThisButton();
                    return;
                }
				break;
				
			case SyberioMenuMainHandler.Menu_SingleRaceCarSelection:
				carSelectUp.activateThisButton();
				return;
				
			case SyberioMenuMainHandler.Menu_TimeTrialCarSelection:
				carSelectUp.activateThisButton();
				return;
				
			default:
				Debug.Log("no up button specified for view");
				return;			
			}
		}
		if(Input.GetKeyDown(KeyCode.LeftArrow) || (Input.GetAxis("MenuHorizontal") < -0.1f && xboxTimedOut()))
        {
            if (Input.GetAxis("MenuHorizontal") < -0.1f)
            {
                resetXboxTimer();
            }

			switch(currentView)
			{
			case SyberioMenuMainHandler.Menu_CarMainSelection:
                if (inSubMenu)
                {
                    SyberioMenu2D m2d = GameObject.Find("2DMenuHandler").GetComponent<SyberioMenu2D>();
                    // Left and right flip the same two help flags, but only while Menu2DInt is 5.
                    if (SyberioMenu2D.Menu2DInt == 5)
                    {
                        m2d.showControls = !m2d.showControls;
                        m2d.showPowerups = !m2d.showPowerups;
                    }
                }
                else
                {
                    // Outside a sub-menu, left does nothing on the main view.
                    return;
                }
				break;
				
			case SyberioMenuMainHandler.Menu_ChooseTrackTrack:
				trackSelectLeft.activateThisButton();
				return;
				
			case SyberioMenuMainHandler.Menu_ChooseTrackTheme:
				trackSelectLeft.activateThisButton();
				return;
				
			case SyberioMenuMainHandler.Menu_SingleRaceCarSelection:
				carSelectLeft.activateThisButton();
				return;
				
			case SyberioMenuMainHandler.Menu_TimeTrialCarSelection:
				carSelectLeft.activateThisButton();
				return;
				
			case SyberioMenuMainHandler.Menu_MultiplayerCarSelection:
				carSelectLeft.activateThisButton();
				return;
				
			default:
				Debug.Log("no left button specified for view " + currentView);
				return;			
			}
		}
		
        if(Input.GetKeyDown(KeyCode.RightArrow) || (Input.GetAxis("MenuHorizontal") > 0.1f && xboxTimedOut()))
        {
            if (Input.GetAxis("MenuHorizontal") > 0.1f)
            {
                resetXboxTimer();
            }

			switch(currentView)
			{
            case SyberioMenuMainHandler.Menu_CarMainSelection:
                if (inSubMenu)
                {
                    SyberioMenu2D m2d = GameObject.Find("2DMenuHandler").GetComponent<SyberioMenu2D>();
                    if (SyberioMenu2D.Menu2DInt == 5)
                    {
                        m2d.showControls = !m2d.showControls;
                        m2d.showPowerups = !m2d.showPowerups;
                    }
				}
                else
                {
                    // Outside a sub-menu, right does nothing on the main view.
                    break;                
                }
                break;
			
			case SyberioMenuMainHandler.Menu_ChooseTrackTrack:
				trackSelectRight.activateThisButton();
				break;
				
			case SyberioMenuMainHandler.Menu_ChooseTrackTheme:
				trackSelectRight.activateThisButton();
				break;
				
			case SyberioMenuMainHandler.Menu_SingleRaceCarSelection:
				carSelectRight.activateThisButton();
				break;
				
			case SyberioMenuMainHandler.Menu_TimeTrialCarSelection:
				carSelectRight.activateThisButton();
				break;
				
			case SyberioMenuMainHandler.Menu_MultiplayerCarSelection:
				carSelectRight.activateThisButton();
				break;
				
			default:
				Debug.Log("no right button specified for view");
				break;			
			}
		}
	}

    /// <summary>
    /// Example with Count 4: index 3 becomes 4, which is greater than 3, so it wraps to 0.
    /// </summary>
    void selectNextButton()
    {
        currentButton++;
        if(currentButton > mainMenuButtons.Count - 1)
        {
            currentButton = 0;
        }
    }

    /// <summary>
    /// Example with Count 4: index 0 becomes -1 and wraps to 3.
    /// </summary>
    void selectPreviousButton()
    {
        currentButton--;
        if(currentButton < 0)
        {
            currentButton = mainMenuButtons.Count - 1;
        }
    }
}
