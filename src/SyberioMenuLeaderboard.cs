/*
 * Shows leaderboards in an immediate-mode window. enable asks SyberioSQLScoreboard to buffer the
 * current board; Update polls LeaderboardDataReady and parses the returned text into the parallel
 * positions, names and values lists, and OnGUI draws them as scrollable rows. Left and right keys
 * or the steering axis cycle through boards 1 to N with a time throttle, and up and down scroll
 * the list. Board numbers are 1-based, so leaderBoardToView-1 indexes the titles.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Client-specific. Handler for leaderboard system.
/// </summary>
public class SyberioMenuLeaderboard : MonoBehaviour
{
    #region inspector
    public string mainTitle = "LEADERBOARDS";
    /// <summary>
    /// The array's length sets how many boards are cycled; the title at index i belongs to board
    /// i+1.
    /// </summary>
    public string[] leaderBoardTitles = { "10 BEST TIMES - CITY", "10 TOP RACERS", "ARBITRARY LEADERBOARD" };
    public int leaderboardWidth = 900;
    public int leaderboardHeight = 500;

    public int topBorder = 80;
    public int bottomBorder = 10;
    public int leftBorder = 10;
    public int rightBorder = 10;
    public int labelVerticalSpacing = 5;
    public int labelHeight = 30;
    public int buttonSize = 30;
    public int nameHorizontalOffset = 50;
    public int valueHorizontalOffset = 100;
    public int subtitleHeight = 70;
    public int subtitleBorder = 10;
    public int buttonHorizontalOffset = 20;

    public GUIStyle labelStyle;
    public GUIStyle labelTimeStyle;
    public GUIStyle labelBoxStyle;
    public GUIStyle headingStyle;
    public GUIStyle subheadingStyle;
    public GUIStyle buttonLeftStyle;
    public GUIStyle buttonRightStyle;
    #endregion inspector

    private SyberioSQLScoreboard scoreboardAPI;

    private bool isEnabled = false;
    private string data;

    private ArrayList positions;
    private ArrayList names;
    private ArrayList values;
    private Vector2 scrollPosition = Vector2.zero;

    /// <summary>
    /// The 1-based board number sent to bufferLeaderBoard, in the range 1 to
    /// leaderBoardTitles.Length; boards 1 and 2 have their values formatted as times.
    /// </summary>
    private int leaderBoardToView = 1;
    /// <summary>
    /// Seconds since the last key or axis board switch; a switch is allowed only once this reaches
    /// xboxTimerMax, so with the 0.5 default a held stick changes boards at most twice a second.
    /// </summary>
    private float xboxTimer;
    public float xboxTimerMax = 0.5f;

    private void tickXboxTimer()
    {
        xboxTimer += Time.deltaTime;
    }

    private bool xboxTimedOut()
    {
        return (xboxTimer >= xboxTimerMax);
    }

    private void resetXboxTimer()
    {
        xboxTimer = 0;
    }

    // Use this for initialization
    private void Start()
    {
        positions = new ArrayList();
        names = new ArrayList();
        values = new ArrayList();
        if (scoreboardAPI == null)
        {
            scoreboardAPI = SyberioSQLScoreboard.Instance;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        tickXboxTimer();
        // Runs even while the board is disabled: the timer keeps ticking and ready data is still
        // parsed, and only input is ignored; scoreboardAPI is assigned in Start.
        if (scoreboardAPI.LeaderboardDataReady())
        {
            loadAndFormatData();
        }
        getUserInput();
    }

    private void getUserInput()
    {
        if (!isEnabled) { return; }
        // GetKeyDown fires once per press, while the axis stays active as long as it is held; both
        // go through the same throttle.
        if (      Input.GetKeyDown (KeyCode.LeftArrow) || Input.GetAxis("Steering") < -0.1f)
        {
            if (xboxTimedOut())
            {
                resetXboxTimer();
                selectPreviousLeaderboard();
            }
        }
        if (      Input.GetKeyDown (KeyCode.RightArrow) || Input.GetAxis("Steering") > 0.1f)
        {
            if (xboxTimedOut())
            {
                resetXboxTimer();
                selectNextLeaderboard();
            }
        }
        // GetKey is used here, so holding a key scrolls 30 pixels every frame.
        if (Input.GetKey(KeyCode.DownArrow) || Input.GetAxis("MenuVertical") > 0.1f) { scrollPosition.y += 30; }
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetAxis("MenuVertical") < -0.1f) { scrollPosition.y -= 30; }
    }

    public void enable()
    {
        // Only the first enable requests data; calling it again while enabled does not request
        // again.
        if (!isEnabled)
        {
            data = string.Empty;
            scoreboardAPI.bufferLeaderBoard(leaderBoardToView);
        }
        isEnabled = true;
    }

    // turns the data into legible text

    private void loadAndFormatData()
    {
        Debug.Log("Loading and formatting data");
        // The lists are cleared so that each load replaces the previous rows instead of adding to
        // them.
        data = scoreboardAPI.getLeaderBoard();

        positions.Clear();
        names.Clear();
        values.Clear();

        StringReader reader = new StringReader(data);
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            string position;
            string name;
            string value;
            // Rows are expected as "position name value", the value after the last space, so a
            // name may hold spaces; lines without a space are dropped, and lines with only one
            // space add a position but no name or value.
            int firstSpacePos = line.IndexOf(" ");
            if (firstSpacePos >= 0)
            {
                position = line.Substring(0, firstSpacePos);
                positions.Add(position);
                int lastSpacePos = line.LastIndexOf(" ");
                if (lastSpacePos > firstSpacePos)
                {
                    name = line.Substring(firstSpacePos + 1, lastSpacePos - firstSpacePos - 1);
                    names.Add(name);
                    value = line.Substring(lastSpacePos);
                    if (leaderBoardToView == 1 || leaderBoardToView == 2)
                    { //if displaying a time
                        values.Add(ToTime((float)Convert.ToDouble(value)));
                    }
                    else
                    {
                        values.Add(value);
                    }
                }
            }
        }
    }


    private void selectPreviousLeaderboard()
    {
        leaderBoardToView -= 1;
        // Wraps below board 1 back to the last board, which is 3 with the default titles.
        if (leaderBoardToView <= 0)
        {
            leaderBoardToView = leaderBoardTitles.Length;
        }
        // OnGUI counts rows from names, so emptying names hides the old board until the new data
        // has been parsed.
        data = string.Empty;
        names.Clear();
        values.Clear();
        scoreboardAPI.bufferLeaderBoard(leaderBoardToView);
    }

    private void selectNextLeaderboard()
    {
        leaderBoardToView += 1;
        if (leaderBoardToView > leaderBoardTitles.Length)
        {
            leaderBoardToView = 1;
        }
        data = string.Empty;
        names.Clear();
        values.Clear();
        scoreboardAPI.bufferLeaderBoard(leaderBoardToView);
    }

    public void disable()
    {
        isEnabled = false;
    }

    private void OnGUI()
    {
        if (!isEnabled) { return; }

        // Centres the window: with a 1280×720 screen and a 900×500 board, the left edge is 190 and
        // the top is 110; the title box sits in the 60 pixels above it.
        int outerLeft = Screen.width / 2 - leaderboardWidth / 2;
        int outerTop = Screen.height / 2 - leaderboardHeight / 2;

        GUI.Box(new Rect(outerLeft, outerTop, leaderboardWidth, leaderboardHeight), string.Empty);
        GUI.Box(new Rect(outerLeft, outerTop - 60, leaderboardWidth, 60), mainTitle, headingStyle);

        int subtitleLeft = outerLeft + subtitleBorder;
        int subtitleTop = outerTop + subtitleBorder;
        int subtitleWidth = leaderboardWidth - 2 * subtitleBorder;

        // Clicking the title asks for the current board again without clearing the rows already
        // shown.
        if (GUI.Button(new Rect(subtitleLeft, subtitleTop, subtitleWidth, subtitleHeight), leaderBoardTitles[leaderBoardToView - 1], subheadingStyle))
        {
            scoreboardAPI.bufferLeaderBoard(leaderBoardToView);
        }

        if (GUI.Button(new Rect(subtitleLeft - buttonSize - buttonHorizontalOffset, subtitleTop, buttonSize, subtitleHeight), string.Empty, buttonLeftStyle))
        {
            selectPreviousLeaderboard();
        }
        if (GUI.Button(new Rect(subtitleLeft + subtitleWidth + buttonHorizontalOffset, subtitleTop, buttonSize, subtitleHeight), string.Empty, buttonRightStyle))
        {
            selectNextLeaderboard();
        }

        int innerLeft = outerLeft + leftBorder;
        int innerTop = outerTop + topBorder;
        int innerHeight = leaderboardHeight - bottomBorder - topBorder;
        int innerWidth = leaderboardWidth - rightBorder - leftBorder;
        // The content height grows with the row count, so 10 rows at the defaults take
        // 10×(30+5)=350 pixels, and the content is 30 pixels narrower than the view.
        int viewHeight = names.Count * (labelHeight + labelVerticalSpacing);
        int offsetTop = 0;

        // The content rectangle uses the same origin as the view, which is why the row positions
        // below start from innerLeft and innerTop.
        scrollPosition = GUI.BeginScrollView(new Rect(innerLeft, innerTop, innerWidth, innerHeight), scrollPosition, new Rect(innerLeft, innerTop, innerWidth - 30, viewHeight));

        for (int i = 0; i < names.Count; i++)
        {
            GUI.Box(new Rect(innerLeft, innerTop + offsetTop, innerWidth - 20, labelHeight), string.Empty, labelBoxStyle);
            string position = positions[i].ToString() + ")";
            GUI.Label(new Rect(innerLeft + 10, innerTop + offsetTop, 100, labelHeight), position, labelStyle);
            string name = names[i].ToString();
            GUI.Label(new Rect(innerLeft + nameHorizontalOffset, innerTop + offsetTop, 400, labelHeight), name, labelStyle);
            string value = values[i].ToString();
            GUI.Label(new Rect(innerLeft + valueHorizontalOffset, innerTop + offsetTop, 100, labelHeight), value, labelTimeStyle);
            offsetTop = offsetTop + labelHeight + labelVerticalSpacing;
        }
        GUI.EndScrollView();
    }

    private string ToTime(float Seconds)
    {
        string result = null;
        // Rounds to hundredths first, so 59.996 becomes 60, takes the minutes branch and gives
        // "01:00:00".
        Seconds = Mathf.RoundToInt(Seconds * 100) / 100f;
        if (Seconds >= 60)
        {
            result += Mathf.Floor(Seconds / 60).ToString("00");
            Seconds %= 60;
        }
        else
            result += "00";
        // The result reads minutes:seconds:hundredths, each part two digits; times under a minute
        // get "00" as the minutes.
        result += ":" + Mathf.Floor(Seconds).ToString("00") + ":" + ((Seconds % 1) * 100).ToString("00");
        return result;
    }

}
