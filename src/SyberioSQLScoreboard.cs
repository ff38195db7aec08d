/*
 * Talks to a remote scoreboard over HTTP GET, reading leaderboards and achievements into buffers
 * and sending scores and achievements. A read takes two steps: a buffer call starts a WWW request
 * and a coroutine that stores the response and raises a ready flag, then the matching get call
 * hands the text over once and clears it. Writes are requests whose results are never read. Update
 * copies the player name and key from the login singleton each frame, the object survives scene
 * loads, and OnGUI can show a debug console for these calls.
 */
using UnityEngine;
using System.Collections;

public class SyberioSQLScoreboard : SyberioLazySingletonComponent<SyberioSQLScoreboard> {
	
	private HUD gameHUD = null;
    public bool showDebugConsole = false;
	/// <summary>
	/// Endpoint that every request appends its query string to.
	/// </summary>
	public string baseUrl = "http://scores.example/GoogleRacer/SyberioBuzzingScoreboardServer.php";
	private string leaderboardData = string.Empty;
	private string achievementData = string.Empty;
    private string possibleAchievementData = string.Empty;
    private string output;
	string playerName;
    public Texture defaultTexture;
	private string OAuthKey;
	
	/// <summary>
	/// oauth has no branch in waitForServerData and falls to its default.
	/// </summary>
	enum DataType {leaderboard, achievement, possibleAchievement, oauth};
	
	bool leaderboardDataReady = false;
	bool achievementDataReady = false;
    bool possibleAchievementDataReady = false;
	
	public bool LeaderboardDataReady(){
		return leaderboardDataReady;
	}
	
	public bool AchievementDataReady(){
		return achievementDataReady;
	}
	
	public bool PossibleAchievementDataReady() {
        return possibleAchievementDataReady;
	}
	
	// Use this for initialization
	void Start () {
		output = "Nothing to display";
	}
    void Awake()
    {
        // Kept across scene loads so buffered data and running coroutines survive.
        DontDestroyOnLoad(gameObject);

    }
	// Update is called once per frame
	void Update () {
        if (gameHUD == null)
        {
            // Looked up until a HUD exists; addAchievement skips the popup while it is null.
            gameHUD = FindObjectOfType(typeof(HUD)) as HUD;
        }
		
		// Refreshed every frame, so each request uses whatever the login singleton holds when it
		// is built.
		playerName = SyberioLazySingletonComponent<SyberioLogin>.Instance.user;
		OAuthKey = SyberioLazySingletonComponent<SyberioLogin>.Instance.pass;
		
	}
	
	IEnumerator waitForServerData(WWW www,DataType type) {
		
		 // Wait for download to complete
        yield return www;
		
		// On error only a log line is written; the ready flag and buffer keep their previous
		// state, so a get call returns 'data not ready' unless older data is waiting.
		if(www.error == null){
			Debug.Log("Server data ready with no errors.");
			
            switch(type){
			
			case DataType.leaderboard:
	        	// If two requests of one type overlap, the one that finishes last overwrites the
	        	// buffer.
	        	leaderboardData = www.text;
				leaderboardDataReady = true;
				break;
			
			case DataType.achievement:
				achievementData = www.text;
				achievementDataReady=true;
				break;

            case DataType.possibleAchievement:
				possibleAchievementData=www.text;
				possibleAchievementDataReady=true;
				break;
			
			default:
				Debug.Log("No data type specified");
				break;
			}
		}else{
			Debug.Log("Error: "+www.error);
		}
	}
	
	public void bufferLeaderBoard(int leaderboardNumber){
		// Parameters are concatenated into the query string as they are.
		WWW www = new WWW(baseUrl + "?action=getLeaderBoard&leaderboardNumber=" + leaderboardNumber + "&playerName=" + playerName + "&OAuthKey=" + OAuthKey);
		StartCoroutine(waitForServerData(www, DataType.leaderboard));
	}
	
	public string getLeaderBoard(){
		
		// Hands the data out once: a second call without a new buffer request returns 'data not
		// ready'.
		if(leaderboardDataReady){
			string tempReturn = leaderboardData;
			leaderboardData = string.Empty;
			leaderboardDataReady = false;
			return tempReturn;
		}
		return "data not ready";
	}
	
	public void bufferAchievements(){
		WWW www = new WWW(baseUrl + "?action=getAchievements&playerName=" + playerName + "&OAuthKey=" + OAuthKey);
		StartCoroutine(waitForServerData(www, DataType.achievement));
	}
	
	public string getAchievements(){
		
		if(achievementDataReady){
			string tempReturn = achievementData;
			achievementData = string.Empty;
			achievementDataReady = false;
			return tempReturn;
		}
		return "data not ready";
	}
	
	public void bufferPossibleAchievements() {
		WWW www = new WWW(baseUrl + "?action=getPossibleAchievements&playerName=" + playerName + "&OAuthKey=" + OAuthKey);
		StartCoroutine(waitForServerData(www, DataType.possibleAchievement));
	}
	
	public string getPossibleAchievements(){
        if (possibleAchievementDataReady) {
			string tempReturn = possibleAchievementData;
			possibleAchievementData = string.Empty;
			possibleAchievementDataReady = false;
			return tempReturn;
		}
		return "data not ready";
	}
	
	public void addToLeaderBoard(int leaderBoardNumber, float scoreValue){
		// The request is started but never awaited or checked.
		new WWW(baseUrl + "?action=addToLeaderBoard&leaderboardNumber=" + leaderBoardNumber + "&scoreValue=" + scoreValue + "&playerName=" + playerName + "&OAuthKey=" + OAuthKey);
	}
	
	public void accumulateInLeaderBoard(int leaderBoardNumber, float additiveValue){
		new WWW(baseUrl + "?action=accumulateInLeaderBoard&leaderboardNumber=" + leaderBoardNumber + "&additiveValue=" + additiveValue + "&playerName=" + playerName + "&OAuthKey=" + OAuthKey);
	}
	
	public void addAchievement(string achievementName){
        addAchievement(achievementName, defaultTexture);
	}

    public void addAchievement(string achievementName, Texture achievementIcon) {
        if (gameHUD != null)
        {
            gameHUD.displayAchievement(achievementName, achievementIcon);
        }
        // Only spaces are escaped in the name.
        achievementName = achievementName.Replace(" ", "%20");
		new WWW(baseUrl + "?action=addAchievement&achievementName=" + achievementName + "&playerName=" + playerName + "&OAuthKey=" + OAuthKey);
	}
	
	#region Debugging
	string DEBUGleaderboardNumber = "1";
	string DEBUGleaderboardValue = "100";
	string DEBUGachievementName = "enter achievement name";
	void OnGUI(){
        // The console is drawn only when showDebugConsole is set.
        if (!showDebugConsole) {
            return;
        }
		GUI.Box(new Rect(10,10,1000,600),"SyberioSQLScoreboard");
		GUI.Box(new Rect(330,30,500,550),output);
		playerName = GUI.TextField(new Rect(10,300,150,30), playerName, 100);
		
		if(GUI.Button(new Rect(10,10,280,30),"Buffer Leaderboard number :"+DEBUGleaderboardNumber.ToString())){
			// Convert.ToInt32 throws on text that is not a whole number.
			bufferLeaderBoard(System.Convert.ToInt32(DEBUGleaderboardNumber));
		}
		if(GUI.Button(new Rect(10,50,280,30),"Get Leaderboard data"+DEBUGleaderboardNumber.ToString())){
			output = getLeaderBoard();
		}
		
		if(GUI.Button(new Rect(10,90,280,30),"Buffer "+playerName+"'s Achievements")){
			bufferAchievements();
		}
		if(GUI.Button(new Rect(10,120,280,30),"Get buffered Achievements")){
			output = getAchievements();
		}
		
		DEBUGachievementName = GUI.TextField(new Rect(170,160,150,30), DEBUGachievementName, 100);
		if(GUI.Button(new Rect(10,160,150,30),"Add a Test Achievement")){
			addAchievement(DEBUGachievementName);
		}
		
		DEBUGleaderboardNumber = GUI.TextField(new Rect(170,200,50,30), DEBUGleaderboardNumber, 100);
		DEBUGleaderboardValue = GUI.TextField(new Rect(230,200,50,30), DEBUGleaderboardValue, 100);
		if(GUI.Button(new Rect(10,200,150,30),"Add value to leaderboard")){
			int leaderBoardNumber = System.Convert.ToInt32(DEBUGleaderboardNumber);
			float DEBUGleaderBoardScoreValue = (float)System.Convert.ToDouble(DEBUGleaderboardValue);
			addToLeaderBoard(leaderBoardNumber,DEBUGleaderBoardScoreValue);
		}
		
		// Update overwrites playerName from the login singleton each frame, so edits here last
		// only until the next frame.
		playerName = GUI.TextField(new Rect(10,300,150,30), playerName, 100);
	}
	#endregion
}
