/*
 * Sets up the main menu. In demo builds it makes the leaderboard and achievement buttons inert and
 * grey, and it applies the default effect and music volumes once per run as soon as the audio
 * manager exists. It also provides a static immediate-mode routine that draws the table of control
 * help. showHelp does not depend on any instance state, so any OnGUI can call it.
 */
using Lorratix.UnityExtensions;
using UnityEngine;

/// <summary>
/// Configures help and default volumes.
/// </summary>
public class SyberioMenuHelpAndSetup : MonoBehaviour
{
    #region inspector
    /// <summary>
    /// Copied once into SyberioAudioManager by Update; this class does not check their range.
    /// </summary>
    public float defaultEffectsVolume;
    public float defaultMusicVolume;
    public bool isDemoVersion;
    #endregion inspector

    /// <summary>
    /// Because this is static, the defaults are applied only once per run, even when the menu scene
    /// reloads and a new instance starts, so volume changes made later are not overwritten.
    /// </summary>
    static private bool hasInitialisedMusicAndEffects = false;

    // Use this for initialization
    void Start()
    {
        // Non-demo builds leave both buttons as they are.
        if (!isDemoVersion) { return; }
        GameObject buttonLeaderboards = GameObject.Find("buttonLeaderboards");
        if (buttonLeaderboards)
        {
            SyberioMenuButtonHandler handler = buttonLeaderboards.GetComponent<SyberioMenuButtonHandler>();
            if (handler)
            {
                // A value of -1 makes activateThisButton return early, and setting all six colours
                // to the same mid grey makes hovering look the same as resting; selectThisButton
                // then applies the grey at once, but only if CurrentView is in the button's
                // EnabledOnStates.
                handler.ButtonOption = -1;
                handler.NewState = -1;
                handler.OutColourBase = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.OutColourEmission = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.OutColourSpecular = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.OverColourBase = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.OverColourEmission = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.OverColourSpecular = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.selectThisButton();
            }
        }

        // The achievements button gets the same inert, grey treatment.
        GameObject buttonAchievements = GameObject.Find("buttonAchievements");
        if (buttonAchievements)
        {
            SyberioMenuButtonHandler handler = buttonAchievements.GetComponent<SyberioMenuButtonHandler>();
            if (handler)
            {
                handler.ButtonOption = -1;
                handler.NewState = -1;
                handler.OutColourBase = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.OutColourEmission = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.OutColourSpecular = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.OverColourBase = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.OverColourEmission = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.OverColourSpecular = new Color(0.5f, 0.5f, 0.5f, 1);
                handler.selectThisButton();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame until the audio manager singleton exists, because it may be created
        // after this component's Start; once it exists, both volumes are written a single time.
        if (!hasInitialisedMusicAndEffects && SyberioExplicitSingletonComponent<SyberioAudioManager>.InstanceExists)
        {
            hasInitialisedMusicAndEffects = true;
            SyberioAudioManager.Instance.EffectVolume = defaultEffectsVolume;
            SyberioAudioManager.Instance.MusicVolume = defaultMusicVolume;
        }
    }

    /// <summary>
    /// Read in pairs: within a row, an even index is the first column and the next odd index is the
    /// second column. Indices 0 and 1 are the column headers, 2 and 3 belong to accelerate, and so
    /// on up to 18 and 19 for pause, so reordering the array moves labels under different actions.
    /// </summary>
    private static string[] helpLines = {"game-pad", "thumb-pad", "cross", "right thumb-pad", "circle", "right thumb-pad", "square", "N/A",
		"d-pad left", "left thumb-pad", "d-pad right", "left thumb-pad", "left trigger", "N/A", "right trigger", "N/A", "triangle", "N/A", "start", "N/A"};

    /// <summary>
    /// Must be called during OnGUI. Each row is a 540-pixel bar starting 270 pixels left of the
    /// centre, holding the action text, plus two 130-pixel labels at centre-62 and centre+120. Rows
    /// are 36 pixels apart, from centre-60 to centre+264, so the table is 354 pixels tall.
    /// </summary>
    public static void showHelp(float screenCentreX, float screenCentreY, GUIStyle styleHelpBar, GUIStyle styleHelpHeader, GUIStyle styleHelpButton)
    {
        // The header row's bar has no action text; its two labels use the header style instead of
        // the button style.
        GUI.Label(new Rect(screenCentreX - 270, screenCentreY - 60, 540, 30), string.Empty, styleHelpBar);
        GUI.Label(new Rect(screenCentreX - 62, screenCentreY - 60, 130, 30), helpLines[0], styleHelpHeader);
        GUI.Label(new Rect(screenCentreX + 120, screenCentreY - 60, 130, 30), helpLines[1], styleHelpHeader);

        GUI.Label(new Rect(screenCentreX - 270, screenCentreY - 24, 540, 30), "accelerate", styleHelpBar);
        GUI.Label(new Rect(screenCentreX - 62, screenCentreY - 22, 130, 26), helpLines[2], styleHelpButton);
        GUI.Label(new Rect(screenCentreX + 120, screenCentreY - 22, 130, 26), helpLines[3], styleHelpButton);

        GUI.Label(new Rect(screenCentreX - 270, screenCentreY + 12, 540, 30), "brake", styleHelpBar);
        GUI.Label(new Rect(screenCentreX - 62, screenCentreY + 14, 130, 26), helpLines[4], styleHelpButton);
        GUI.Label(new Rect(screenCentreX + 120, screenCentreY + 14, 130, 26), helpLines[5], styleHelpButton);

        GUI.Label(new Rect(screenCentreX - 270, screenCentreY + 48, 540, 30), "handbrake", styleHelpBar);
        GUI.Label(new Rect(screenCentreX - 62, screenCentreY + 50, 130, 26), helpLines[6], styleHelpButton);
        GUI.Label(new Rect(screenCentreX + 120, screenCentreY + 50, 130, 26), helpLines[7], styleHelpButton);

        GUI.Label(new Rect(screenCentreX - 270, screenCentreY + 84, 540, 30), "steer left", styleHelpBar);
        GUI.Label(new Rect(screenCentreX - 62, screenCentreY + 86, 130, 26), helpLines[8], styleHelpButton);
        GUI.Label(new Rect(screenCentreX + 120, screenCentreY + 86, 130, 26), helpLines[9], styleHelpButton);

        GUI.Label(new Rect(screenCentreX - 270, screenCentreY + 120, 540, 30), "steer right", styleHelpBar);
        GUI.Label(new Rect(screenCentreX - 62, screenCentreY + 122, 130, 26), helpLines[10], styleHelpButton);
        GUI.Label(new Rect(screenCentreX + 120, screenCentreY + 122, 130, 26), helpLines[11], styleHelpButton);

        GUI.Label(new Rect(screenCentreX - 270, screenCentreY + 156, 540, 30), "power up 1", styleHelpBar);
        GUI.Label(new Rect(screenCentreX - 62, screenCentreY + 158, 130, 26), helpLines[12], styleHelpButton);
        GUI.Label(new Rect(screenCentreX + 120, screenCentreY + 158, 130, 26), helpLines[13], styleHelpButton);

        GUI.Label(new Rect(screenCentreX - 270, screenCentreY + 192, 540, 30), "power up 2", styleHelpBar);
        GUI.Label(new Rect(screenCentreX - 62, screenCentreY + 194, 130, 26), helpLines[14], styleHelpButton);
        GUI.Label(new Rect(screenCentreX + 120, screenCentreY + 194, 130, 26), helpLines[15], styleHelpButton);

        GUI.Label(new Rect(screenCentreX - 270, screenCentreY + 228, 540, 30), "reset", styleHelpBar);
        GUI.Label(new Rect(screenCentreX - 62, screenCentreY + 230, 130, 26), helpLines[16], styleHelpButton);
        GUI.Label(new Rect(screenCentreX + 120, screenCentreY + 230, 130, 26), helpLines[17], styleHelpButton);

        GUI.Label(new Rect(screenCentreX - 270, screenCentreY + 264, 540, 30), "pause", styleHelpBar);
        GUI.Label(new Rect(screenCentreX - 62, screenCentreY + 266, 130, 26), helpLines[18], styleHelpButton);
        GUI.Label(new Rect(screenCentreX + 120, screenCentreY + 266, 130, 26), helpLines[19], styleHelpButton);
    }
}
