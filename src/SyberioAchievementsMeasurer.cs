using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// After the player finishes, awards every achievement whose test passes and posts one leaderboard
/// score per race.
/// </summary>
public class SyberioAchievementsMeasurer : MonoBehaviour {
	#region Private Fields
	SyberioSQLScoreboard ScoreboardAPI;
	GRacerCar PlayerCar;
	SyberioRace race;
	
	ArrayList achievements; //Array of player's earned achievements
	
	#endregion
	
	public bool showDebugGUI;
	
	private bool hasPostedToLeaderboard = false;
	
	//List of Icons to use for each achievement
	public Texture[] icons;
	/// <summary>
	/// Number of trailing characters cut from each achievement line; a line shorter than this makes
	/// Substring throw.
	/// </summary>
	public int lengthOfDate = 20; //starnge substring error was when this was set to 19 (when it's 20 chars)
	#region Built-in Functions
	void Start () {
		achievements = new ArrayList(); //Array of player's earned achievements
		
		ScoreboardAPI = SyberioLazySingletonComponent<SyberioSQLScoreboard>.Instance;
		
		if (ScoreboardAPI != null) { //get the scoreboard up with the right info
			ScoreboardAPI.bufferAchievements();
		}
		else
			print ("Script requires SyberioSQLScoreboard in scene");
	}
	
	void Update () {
		if (ScoreboardAPI != null && ScoreboardAPI.AchievementDataReady() )
		{
			// Re-reads the list on every frame where data is ready, which replaces the local
			// achievements entirely.
			populateAchievementsGUI(ScoreboardAPI.getAchievements());
		}
		// Car and race are looked up each frame until found, because they may not exist when Start
		// runs.
		if (null == PlayerCar && SyberioExplicitSingletonComponent<SyberioRace>.InstanceExists)
		{
			PlayerCar = SyberioExplicitSingletonComponent<SyberioRace>.Instance.PlayerCar as GRacerCar;
		}		
		if (race == null) {
			race = SyberioExplicitSingletonComponent<SyberioRace>.Instance;	
		}
		
		// The checks run every frame after the finish; the PlayerHasAchievement guards keep each
		// award to one time.
		if (!InvalidRace() && PlayerCar.HasFinished) {
			RaceCompleteAchievement();
			RaceFirstPlace();
			GoldTime();
			Flawless();
			Passive();
			Aggressive();
			PlatinumTrophy();
			
			//submits a leaderboard score once per race
			if (!hasPostedToLeaderboard) {
				// Posts only once per instance, even though the finish stays true on later frames.
				ScoreboardAPI.accumulateInLeaderBoard(3, PlayerCar.NumberPowerupsUsed);
				hasPostedToLeaderboard = true;
			}
			
		}
	}
	#endregion
	#region Helper Functions
	//recieves a string with '\n' between each achivement earned	
	private void populateAchievementsGUI(string achievementString) {
		
		Debug.Log("Populating achievements GUI");
		
		achievements.Clear();
		StringReader reader = new StringReader(achievementString);
		string line;
		while((line = reader.ReadLine()) != null)
		{
			// Stored names must match the award strings exactly, or PlayerHasAchievement will miss
			// them and award again.
			achievements.Add(line.Substring(0,line.Length-lengthOfDate));
            print (line);
		}
	}
	
	//Achievement #1
	private void RaceCompleteAchievement() {
		string achievementName = "Race Complete";
		if (PlayerHasAchievement(achievementName))
			return;
		
		// Each award needs its own icons index, so icons must have at least 7 entries.
		ScoreboardAPI.addAchievement(achievementName, icons[0]);
		achievements.Add(achievementName);
	}
	
	//achievement #2
	private void RaceFirstPlace() {
		string achievementName = "Race 1st Place";
		if (PlayerHasAchievement(achievementName))
			return;
		
		if (PlayerCar.CurrentPosition == 1) {
			ScoreboardAPI.addAchievement(achievementName, icons[1]);
			achievements.Add(achievementName);
		}
	}
	
	//gold time
	private void GoldTime() {
		// Name depends on the track, e.g. "Race Gold Trophy (Track 1)", which PlatinumTrophy
		// checks for.
		string achievementName = "Race Gold Trophy (Track " + race.TrackNumber.ToString() + ")";
		if (PlayerHasAchievement(achievementName))
			return;
		
		//Getting Gold only requires beating the gold time
		if (PlayerCar.BetterThanGoldTime()) {
			ScoreboardAPI.addAchievement(achievementName, icons[2]);
			achievements.Add(achievementName);
		}
	}
	
	//flawless
	private void Flawless() {
		string achievementName = "Flawless";
		if (PlayerHasAchievement(achievementName))
			return;
		
		//No crashes is the crieteria for flawless
		if (!PlayerCar.HasCrashed) {
			ScoreboardAPI.addAchievement(achievementName, icons[3]);
			achievements.Add(achievementName);
		}
	}
	
	//passive
	private void Passive() {
		string achievementName = "Passive";
		if (PlayerHasAchievement(achievementName))
			return;
		
		//Criteria for passive met?
		if (PlayerCar.Passive) {
			ScoreboardAPI.addAchievement(achievementName, icons[4]);
			achievements.Add(achievementName);
		}
	}
	
	
	//agressive
	private void Aggressive() {
		string achievementName = "Aggressive";
		if (PlayerHasAchievement(achievementName))	
			return;
		
		//Is the agressive crieteria met?
		if (PlayerCar.Aggressive) {
			ScoreboardAPI.addAchievement(achievementName, icons[5]);
			achievements.Add(achievementName);
		}
	}
	
	
	//completes only when two gold times are achieved (one per track)
	private void PlatinumTrophy() {
		string achievementName = "Race Platinum Trophy"; //name of this trophy
		string PlatinumReq1 = "Race Gold Trophy (Track 1)"; //gold trophy 1
		string PlatinumReq2 = "Race Gold Trophy (Track 2)"; //gold trophy 2
		
		if (PlayerHasAchievement(achievementName)) //if they already have this trophy, return
			return;
		
		// Both gold names must already be in achievements, whether loaded from the scoreboard or
		// earned this session.
		if (achievements.Contains(PlatinumReq1) && achievements.Contains(PlatinumReq2)) {
			ScoreboardAPI.addAchievement(achievementName, icons[6]);
			achievements.Add(achievementName);
		}
	}
	
	private bool PlayerHasAchievement(string achievement) {
		if(null != achievements)
			return achievements.Contains(achievement);
		return false;
	}
	
	//used to check for an invalid race (used for achievements)
	private bool InvalidRace() {
		// True until all three lookups succeed; PlayerCar is checked first so HasFinished is never
		// read on null.
		return PlayerCar == null || ScoreboardAPI == null || race == null;
	}
	#endregion
	
	
	
	#region GUI Functions
	void OnGUI () {
		int buttonY = 10;
		// Debug buttons for testing single awards, drawn 40 units apart.
		if (!showDebugGUI) { return; }
		
		if (GUI.Button(new Rect(10,buttonY,200,30), "Race Complete")) {
			RaceCompleteAchievement();
		}
		buttonY += 40;
		
		if (GUI.Button(new Rect(10,buttonY,200,30), "Race First Place")) {
			RaceFirstPlace();
		}
		buttonY += 40;
		
		if (GUI.Button(new Rect(10,buttonY,200,30), "Gold Time")) {
			GoldTime();
		}
		buttonY += 40;
		
		if (GUI.Button(new Rect(10,buttonY,200,30), "Flawless")) {
			Flawless();
		}
		buttonY += 40;
		
		
		if (GUI.Button(new Rect(10,buttonY,200,30), "Passive")) {
			Passive();
		}
		buttonY += 40;
		
		if (GUI.Button(new Rect(10,buttonY,200,30), "Aggressive")) {
			// Unlike the others, this button adds even if already earned, so repeated clicks add
			// duplicates.
			string achievementName = "Aggressive";
			ScoreboardAPI.addAchievement(achievementName, icons[5]);
			achievements.Add(achievementName);
		}
		buttonY += 40;
		
		if (GUI.Button(new Rect(10,buttonY,200,30), "Platinum Trophy")) {
			PlatinumTrophy();
		}
		buttonY += 40;
	}
	#endregion
}
