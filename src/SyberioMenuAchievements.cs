/*
 * Shows a scrollable list of all possible achievements and highlights the earned ones, using text
 * fetched through the SyberioSQLScoreboard singleton. When the panel goes from hidden to shown,
 * enable asks the scoreboard for both lists. Update polls the ready flags and parses whatever text
 * has arrived into ArrayLists. OnGUI then draws one row per possible achievement and marks a row
 * earned when its name exactly matches an entry in achievements. Icons come from colourIcons or
 * grayIcons by row index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SyberioMenuAchievements : MonoBehaviour 
{
	/// <summary>
	/// Filled in Start from the lazy singleton unless it is already set.
	/// </summary>
	private SyberioSQLScoreboard scoreboardAPI;
	public GUIStyle styleAchievementBox;
	public GUIStyle styleAchievementBlueBox; 
	public GUIStyle styleAchievementImage;
	public GUIStyle styleAchievementLabel;
	public GUIStyle styleAchieved;
	public GUIStyle styleAchievementHeading;
	
	public string title = "ACHIEVEMENTS";
	
	/// <summary>
	/// Earned names with their date suffix stripped, so they compare equal to entries of
	/// possibleAchievements.
	/// </summary>
	private ArrayList achievements;
	/// <summary>
	/// Parallel to possibleAchievementsDescriptions: the same index gives the name and its
	/// description.
	/// </summary>
	private ArrayList possibleAchievements;
	private ArrayList possibleAchievementsDescriptions;
	
	/// <summary>
	/// Indexed by row, with a fallback to entry 0, so each list needs at least one texture once a
	/// row of that kind is drawn.
	/// </summary>
	public List<Texture> colourIcons;
	public List<Texture> grayIcons;
	
	public Vector2 scrollPos = Vector2.zero;

    /// <summary>
    /// Rows that share the 435 px viewport; see the height calculation in OnGUI.
    /// </summary>
    public int numberOfAchievementsPerScrollView = 10;

	public int borderOffsetX = 200;
	public int borderOffsetBottomY = 60;
	public int borderOffsetTopY = 120;
	
	/// <summary>
	/// Count of trailing characters cut from each earned-achievement line.
	/// </summary>
	public int lengthOfDate = 20;
	
	public int labelOffset = 100;
	public int achievementWidth = 300;
	public int headingHeight = 70;
	public int descriptionOffset = 60;
	
	public int offsetBetweenAchievements = 10;
	public int imageOffsetX = 20;
	public int imageOffsetY = 10;
	
	public int mainBoxBorder = 10;
	public int blueBoxBorder = 10;
	
	private bool isEnabled = false;


	void Start () 
	{
		if(scoreboardAPI == null)
		{
			scoreboardAPI = SyberioLazySingletonComponent<SyberioSQLScoreboard>.Instance;
		}

		achievements = new ArrayList();
		possibleAchievements = new ArrayList();
		possibleAchievementsDescriptions = new ArrayList();
	}
	
	void Update () 
	{
		getUserInput();
		
		// Polled every frame; parsing happens whenever the scoreboard reports data ready.
		if(scoreboardAPI.AchievementDataReady())
		{
			populateAchievementsGUI(scoreboardAPI.getAchievements());
		}
		if(scoreboardAPI.PossibleAchievementDataReady())
		{
			populatePossibleAchievements(scoreboardAPI.getPossibleAchievements());
		}
	}

    private void getUserInput()
    {
        if (Input.GetKey(KeyCode.DownArrow) || Input.GetAxis("MenuVertical") > 0.1f)
        {
            scrollPos.y += 30f;
        }
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetAxis("MenuVertical") < -0.1f)
        {
            scrollPos.y -= 30f;
        }
    }

	public void enable()
	{
        // SyberioMenu2D calls enable on every GUI event, so this guard requests data only on the
        // hidden-to-shown change.
        if (!isEnabled)
        {
            scoreboardAPI.bufferPossibleAchievements();
            scoreboardAPI.bufferAchievements();
        }
		isEnabled = true;
	}

	public void disable()
	{
		isEnabled = false;
	}
	
	private void populatePossibleAchievements(string possibleAchievementString)
	{
		//don't let a user keep seeing the same achievements over and over
		possibleAchievements.Clear();
		possibleAchievementsDescriptions.Clear();
		
		System.IO.StringReader sr = new System.IO.StringReader(possibleAchievementString);
		 
		string newLine;
		while ((newLine = sr.ReadLine()) != null)
		{
			// Each line needs the "###" marker. If it is missing, IndexOf returns -1 and
			// Substring(0, -1) throws. Example: marker at 9 in a 30-character line gives a name
			// from chars 0 to 8 and a description from chars 15 to 29, length 30 - 9 - 6 = 15.
			int markerPos = newLine.IndexOf("###");
			possibleAchievements.Add(newLine.Substring(0, markerPos));
			possibleAchievementsDescriptions.Add(newLine.Substring(markerPos+6, newLine.Length - markerPos - 6));
		}
	}
	private void populateAchievementsGUI(string achievementString)
	{
		Debug.Log("Populating achievements GUI");
		System.IO.StringReader sr = new System.IO.StringReader(achievementString);
		 
		string newLine;
		 
		while ((newLine = sr.ReadLine()) != null)
		{
		    // Example: a 35-character line with lengthOfDate 20 keeps its first 15 characters.
		    // Lines shorter than lengthOfDate make Substring throw.
		    achievements.Add(newLine.Substring(0, newLine.Length - lengthOfDate));
			print(newLine);
		}	
	}
	
	void OnGUI()
	{
        if (isEnabled)
        {
            // Integer division: 435 / 10 = 43. Twelve achievements give 516 px of content, more
            // than the 435 px view, so the list scrolls.
            int heightOfAchievement = 435 / numberOfAchievementsPerScrollView;
            int totalHeight = heightOfAchievement * (possibleAchievements.Count);
            int windowX = Screen.width / 2;
            int windowY = Screen.height / 2;

            // Clicking the heading asks the scoreboard for both lists again.
            if (GUI.Button(new Rect(windowX - 348, windowY - 288, 696, headingHeight), title, styleAchievementHeading))
            {
                scoreboardAPI.bufferPossibleAchievements();
                scoreboardAPI.bufferAchievements();
            }
            GUI.Box(new Rect(windowX - 358, windowY - 228, 716, 455), string.Empty);
            scrollPos = GUI.BeginScrollView(new Rect(windowX - 348, windowY - 218, 696, 435), scrollPos, new Rect(windowX - 348, windowY - 218, 676, totalHeight));

            // Starts at -1 so the first increment gives row 0. The same index selects the
            // description and the icon.
            int next = -1;
            foreach (string possibleAch in possibleAchievements)
            {
                next++;
                Texture icon = null;
                // ArrayList.Contains compares with Equals, so a name counts as earned only on an
                // exact, case-sensitive match.
                if (achievements.Contains(possibleAch))
                {
                    GUI.Box(new Rect(windowX - 348, windowY - 218 + (next) * heightOfAchievement, 670, heightOfAchievement - offsetBetweenAchievements), string.Empty, styleAchievementBlueBox);
                    GUI.Label(new Rect(windowX - 273, windowY - 218 + (next) * heightOfAchievement, achievementWidth, heightOfAchievement - offsetBetweenAchievements), possibleAch, styleAchieved);
                    GUI.Label(new Rect(windowX - 246 + descriptionOffset + achievementWidth, windowY - 218 + (next) * heightOfAchievement, 696 - labelOffset - descriptionOffset - achievementWidth - 50, heightOfAchievement - offsetBetweenAchievements), possibleAchievementsDescriptions[next].ToString(), styleAchieved);
                    if (next < colourIcons.Count)
                    {
                        icon = colourIcons[next];
                    }
                    else
                    {
                        icon = colourIcons[0];
                    }

                }
                else
                {
                    GUI.Box(new Rect(windowX - 348, windowY - 218 + (next) * heightOfAchievement, 670, heightOfAchievement - offsetBetweenAchievements), string.Empty, styleAchievementBox);
                    GUI.Label(new Rect(windowX - 273, windowY - 218 + (next) * heightOfAchievement, achievementWidth, heightOfAchievement - offsetBetweenAchievements), possibleAch, styleAchievementLabel);
                    GUI.Label(new Rect(windowX - 246 + descriptionOffset + achievementWidth, windowY - 218 + (next) * heightOfAchievement, 696 - labelOffset - descriptionOffset - achievementWidth - 50, heightOfAchievement - offsetBetweenAchievements), possibleAchievementsDescriptions[next].ToString(), styleAchievementLabel);
                    if (next < grayIcons.Count)
                    {
                        icon = grayIcons[next];
                    }
                    else
                    {
                        icon = grayIcons[0];
                    }
                }

                // A square icon inset by imageOffsetY. With the defaults its side is 43 - 10 -
                // 2*10 = 13 px.
                GUI.DrawTexture(new Rect(windowX - 326, windowY - 218 + (next) * heightOfAchievement + imageOffsetY, heightOfAchievement - offsetBetweenAchievements - 2 * imageOffsetY, heightOfAchievement - offsetBetweenAchievements - 2 * imageOffsetY), icon, ScaleMode.ScaleToFit, true, 0);
            }
            GUI.EndScrollView();
        }
	}
}
