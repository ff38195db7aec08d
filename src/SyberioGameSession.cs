/*
 * Pauses and resumes the game from a toggle input read each frame. CheckGamePause detects the
 * press edge of the pause axis and calls PauseGameSession, which freezes time and spawns the pause
 * menu from Resources, or UnpauseGameSession, which restores time and destroys that menu. pauseGUI
 * is the menu instance shared between the two.
 */
using System;
using UnityEngine;

public class SyberioGameSession : SyberioLazySingletonComponent<SyberioGameSession>
{
    public bool tmpEnableFullScreen;
    public bool tmpEnablePostFX;
    public bool enablePostFX;
    public string PauseMenuResource = "Prefabs/GUI/PauseMenu";
    public float tmpMusicVolume = 1.0f;
    public float tmpSfxVolume = 1.0f;
    public int tmpGraphicsQuality = 5;
    public int tmpGraphicsResolutionX = 1024;
    public int tmpGraphicsResolutionY = 768;
 
    private GameObject pauseGUI;
    private bool isPaused;
    private bool escapeDown;
    private string pauseAxis = "InGamePause";
    private bool allowPausing = true;

    public bool EnablePostFX
    {
        get { return enablePostFX; }
        set { enablePostFX = false; }
    }
    
    public bool IsPaused
    {
        get { return isPaused; }
    }

    public bool AllowPausing
    {
        get { return allowPausing; }
        set { allowPausing = value; }
    }

    private void Start()
    {
        // The axis actually read is the base name with the _Android suffix, so that axis must
        // exist in the input settings.
        pauseAxis = pauseAxis + "_Android";
    }

    private void Update()
    {
        // Check for pausing.
        CheckGamePause();
    }

    public virtual void PauseGameSession()
    {
        // A time scale of zero halts scaled time, so anything driven by Time.deltaTime stops while
        // paused.
        Time.timeScale = 0;
        isPaused = true;

        if (!String.IsNullOrEmpty(PauseMenuResource))
        {
            pauseGUI = (GameObject)Instantiate(Resources.Load(PauseMenuResource));
        }
    }

    public virtual void UnpauseGameSession()
    {
        Time.timeScale = 1;
        isPaused = false;

        if(pauseGUI)
        {
            Destroy(pauseGUI);
        }
    }

    private void CheckGamePause()
    {
        // escapeDown latches while the axis is held, so one press toggles only once; it clears
        // when the axis returns to zero or below. AllowPausing blocks pausing but never unpausing.
        if(Input.GetAxis(pauseAxis) > 0.0f )
        {
            if(escapeDown)
            {
                return;
            }

            if ( isPaused )
            {
                UnpauseGameSession();
            }
            else if(allowPausing)
            {
                PauseGameSession();
            }

            escapeDown = true;
        }
        else
        {
            escapeDown = false;
        }
    }
}
