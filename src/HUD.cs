/*
 * Draws a racing game's heads-up display with Unity's immediate-mode GUI and runs the end-of-race
 * menu. Each frame, Update refreshes car positions while the followed car is still racing and
 * steps the finish-menu selection from keyboard or stick input. OnGUI draws the countdown, lap and
 * position readouts, warnings, power-up slots and achievement banners. Once the car finishes, it
 * shows the results, sends the race time to the scoreboard once and offers restart, main menu or
 * next race. Race-event sounds go through PlayRaceEventSound, which plays a clip only when it
 * differs from the last one requested, so per-frame calls trigger each cue once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUD : MonoBehaviour
{
	/// <summary>
	/// Seconds the car must spend flip-recovering before OnGUI shows the flip prompt.
	/// </summary>
	public const float cFlipRecoveringWaitTime = 2f;

	/// <summary>
	/// Per-frame mapping from the fixed 1280x960 layout onto the real screen, recomputed at the
	/// start of OnGUI.
	/// </summary>
	public static float scale = 1f;
	public static Vector3 offset = Vector3.zero;

	/// <summary>
	/// Power-up slot rectangles, in the 1280x960 layout space that GUI.matrix scales.
	/// </summary>
	public static Rect LeftPowerUpRect = new Rect(359f,824f,110f,110f);
	public static Rect RightPowerUpRect = new Rect(813f,824f,110f,110f);
	
	public static Rect LeftPowerUpRectFudge = new Rect(336f,810f,151f,160f);
	public static Rect RightPowerUpRectFudge = new Rect(790f,810f,151f,160f);
	
	public static Rect TimerPauseRectFudge = new Rect(-130f,35f,1550f,280f);

	/// <summary>
	/// Shown as the denominator of the position readout, for example "POS 2/4".
	/// </summary>
	int PlayersTotal = 4;

	/// <summary>
	/// Gap times pushed in through setAheadTime and setBehindTime and shown in the right-hand
	/// readouts.
	/// </summary>
	float AheadTime, BehindTime;
	public GUIStyle StyleLapTab;
	public GUIStyle StyleText, StyleTextHighlight, StyleTextRed, StyleHeading, StyleHeadingHighlight;
	public GUIStyle StyleHUDCentre;
	public GUIStyle StyleKPH, StyleCashHang, StyleCashLabel;
	public GUIStyle StyleWrongWay, StyleMissile;
	public GUIStyle StyleAchievementUnlocked, StyleAchievementText;
	public GUIStyle StyleLapComplete, StyleFinalLap;
	public GUIStyle RaceResultsTab, RaceResultsTime, RaceResultsTimeGold, Ranking, RaceResultsAchieve;
	public GUIStyle StyleFinishBG, StyleFinishButton, StyleFinishButtonOver;

	//HUD
	public GUIStyle StyleLapAndPosLabels;
	public GUIStyle StyleLapAndPosValues;
	public GUIStyle StyleReadoutLabels;
	public GUIStyle StyleReadoutValues;
	public GUIStyle StyleReadoutValuesHighlight;
	public GUIStyle StyleReadoutValuesBlue;
	public GUIStyle StyleKPHAndroid;
	
	//Powerups
	public Texture PowerupBoost;
	public Texture PowerupShield;
	public Texture PowerupShock;
	public Texture PowerupHoming;
	public Texture CashHang;
	
	public Texture CashTex;

	public Texture HangTex;

	public Texture DriftTex;

	//Countdown timer
	public Texture ThreeTex;
	public Texture TwoTex;
	public Texture OneTex;
	public Texture StartTex;
	public Texture FinishTex;
	
	[SerializeField]
	AudioClip startSound = null;
	[SerializeField]
	AudioClip threeSound = null;
	[SerializeField]
	AudioClip twoSound = null;
	[SerializeField]
	AudioClip oneSound = null;
	[SerializeField]
	AudioClip finalLapSound = null;
	[SerializeField]
	AudioClip raceOverSound = null;
	[SerializeField]
	AudioClip missileLockSound = null;
	
	[SerializeField]
	float startVolume = 1.0f;
	[SerializeField]
	float threeVolume = 1.0f;
	[SerializeField]
	float twoVolume = 1.0f;
	[SerializeField]
	float oneVolume = 1.0f;
	[SerializeField]
	float finalLapVolume = 1.0f;
	[SerializeField]
	float raceOverVolume = 1.0f;
	[SerializeField]
	float missileLockVolume = 1.0f;
	
	/// <summary>
	/// Clip most recently passed to PlayRaceEventSound, even a null one; a request repeating it is
	/// ignored.
	/// </summary>
	AudioClip lastPlayedRaceEventSound = null;
	SyberioAudioSource raceEventAudioSource = null;
	SyberioAudioSource missileLockAudioSource = null;

	GameObject MainCamera;
	SyberioCarCamera carCamera;
	
	/// <summary>
	/// Parallel lists: index i of the names matches index i of the icons, and the last entry is the
	/// one shown in the live banner.
	/// </summary>
	List<string> achievementNames;
	List<Texture> achievementIcons;
	public float achievementDisplayTimeMax = 10.0f;
	float achievementDisplayTime;
	bool isDisplayingAchievement = false;
	
	SyberioSQLScoreboard ScoreboardAPI;
	bool hasAddedToLeaderboard = false;
	
	//Menu
	int finishMenu = 2;
	/// <summary>
	/// Set once the results screen has been up for more than 5 s; from then on Update handles menu
	/// navigation. finishMenu holds the selection: 0 restart, 1 main menu, 2 next race (the
	/// default).
	/// </summary>
	bool showFinishMenu;
	
	public SyberioCarInputHuman targetCarInput;

	/// <summary>
	/// Advances once per Update call, not by elapsed time, so with the 0.2 limit the stick repeats
	/// a menu move or accept after about 20 frames.
	/// </summary>
	void tickXboxTimer() {
		xboxTimer += 0.01f;
	}
	
	bool xboxTimedOut() {
		return xboxTimer >= xboxTimerMax ? true : false;
	}
	
	void resetXboxTimer() {
		xboxTimer = 0.0f;
	}
	
	public float xboxTimerMax = 0.2f;
	float xboxTimer;
	
	/// <summary>
	/// Start appends "_Android", so the accept button actually read is "MenuAccept_Android".
	/// </summary>
	string menuAcceptanceAxis = "MenuAccept";
	
	/// <summary>
	/// Update and OnGUI dereference carCamera without a null check, so the main camera must carry a
	/// SyberioCarCamera.
	/// </summary>
	void Awake()
	{
		carCamera = Camera.main.gameObject.GetComponent<SyberioCarCamera>();
		targetCarInput = Camera.main.gameObject.GetComponent<SyberioCarInputHuman>();
	}

	void Start()
	{
		menuAcceptanceAxis += "_Android";
		
		SyberioLazySingletonComponent<SyberioGameSession>.Instance.AllowPausing = true;
		
		//Initialize the race event audio source.
		raceEventAudioSource = this.gameObject.AddComponent<SyberioAudioSource>();
		// Each wrapper gets its own AudioSource on this GameObject, so countdown cues and the
		// missile alarm can play at once.
		if (null != raceEventAudioSource) {
			raceEventAudioSource.AudioSource = this.gameObject.AddComponent<AudioSource>();
			raceEventAudioSource.name = "raceEventAudioSource";
			raceEventAudioSource.AudioSource.loop = false;
			raceEventAudioSource.AudioSource.playOnAwake = false;
		}
		
		//Initialize the missile lock audio source.
		missileLockAudioSource = this.gameObject.AddComponent<SyberioAudioSource>();
		// The alarm loops while any missile targets the car; OnGUI starts it and later clears loop
		// so it stops after the current pass.
		if (null != missileLockAudioSource) {
			missileLockAudioSource.AudioSource = this.gameObject.AddComponent<AudioSource>();
			missileLockAudioSource.name = "missileLockAudioSource";
			missileLockAudioSource.AudioSource.loop = true;
			missileLockAudioSource.AudioSource.playOnAwake = false;
			
			missileLockAudioSource.AudioSource.clip = missileLockSound;
			missileLockAudioSource.Volume = missileLockVolume;
		}
		
		//Initialize the achievement displaying.
		achievementNames = new List<string>();
		achievementIcons = new List<Texture>();
		
		SSAOEffect ssao = Camera.mainCamera.GetComponent<SSAOEffect>();
		if (null != ssao) {
			//Only enable at the highest setting.
			ssao.enabled = (QualitySettings.currentLevel > QualityLevel.Beautiful) ? true : false;
		}
	}
	
	/// <summary>
	/// Called from outside this class; the values are only displayed, formatted by ToTime.
	/// </summary>
	public void setAheadTime(float aheadTime)
	{
		AheadTime = aheadTime;
	}

	public void setBehindTime(float behindTime)
	{
		BehindTime = behindTime;
	}
	
	/// <summary>
	/// Adding an achievement restarts the banner timer and shows the newest entry; the lists are
	/// never cleared, so the finish screen shows every achievement from this run.
	/// </summary>
	public void displayAchievement(string achievementName, Texture achievementIcon)
	{
		achievementNames.Add(achievementName);
		achievementIcons.Add(achievementIcon);
		achievementDisplayTime = 0.0f;
		isDisplayingAchievement = true;
	}
	
	void Update()
	{
		// Positions stop being recomputed once the followed car has finished, which freezes the
		// rank shown on the results screen.
		if (false == carCamera.TargetCar.HasFinished) {
			SyberioExplicitSingletonComponent<SyberioRace>.Instance.SetCarPositions();
		}

		//Retrieve our leaderboard API.
		if (null == ScoreboardAPI) {
			// Fetched lazily here and tested for null before the leaderboard submission in OnGUI.
			ScoreboardAPI = SyberioLazySingletonComponent<SyberioSQLScoreboard>.Instance;
		}
	
		// Arrow keys react on key-down, while the stick needs the repeat timer; both reset the
		// timer. The selection wraps, so moving left from 0 gives 2.
		if (showFinishMenu) {
		    //Switch to previous
			if (Input.GetKeyDown(KeyCode.LeftArrow) || (Input.GetAxis("Steering") < -0.1f && xboxTimedOut())) {
				resetXboxTimer();
				if (--finishMenu < 0) {
					finishMenu = 2;
				}
			}
			
			//Switch to next
			if (Input.GetKeyDown(KeyCode.RightArrow) || (Input.GetAxis("Steering") > 0.1f && xboxTimedOut())) {
				resetXboxTimer();
				if (++finishMenu > 2) {
					finishMenu = 0;
				}
			}
			
			// The accept button is held-state input, so the timer stops it from firing on every
			// frame while held.
			if (Input.GetButton(menuAcceptanceAxis) && xboxTimedOut()) {
				resetXboxTimer();
				ExecuteFinishMenu();
			}
		}
		
		// Ticks on every frame, even when no menu is open, so the first stick move on the menu is
		// usually accepted at once.
		tickXboxTimer();
	}

	void OnGUI()
	{
		if (null != carCamera.TargetCar)
		{
			GRacerCar targetCar = carCamera.TargetCar as GRacerCar;

			// Fits the 1280x960 layout to the screen height and centres it horizontally. At
			// 1920x1080, scale is 1.125, the layout is 1440 wide and offset.x is (1920 - 1440) / 2
			// = 240.
			scale = Screen.height / 960f;
			offset.x = (Screen.width - (1280 * scale)) * 0.5f;

			GUI.matrix = Matrix4x4.TRS(offset, Quaternion.identity, (Vector3.one * scale));

			if (Time.timeScale != 0f && (bool)targetCar) //A pretty inefficient method of determining if the game is paused but it works...
			{
				if(false == targetCar.HasFinished) //Display HUD elements if we're not finished.
				{
					SyberioRace race = SyberioExplicitSingletonComponent<SyberioRace>.Instance;
					if(false == race.RaceStarted) {
						float timeToStart = race.TimeToStart;
						// TimeToStart 2.5 shows "3", 1.5 shows "2", 0.4 shows "1". Each clip
						// differs from the last one, so each sound starts once even though OnGUI
						// runs several times per frame.
						if(timeToStart < 1.0f) {
							GUI.DrawTexture(new Rect(540, 300, 200, 200), OneTex, ScaleMode.ScaleToFit, true, 0);
							PlayRaceEventSound(oneSound, oneVolume);
						}
						else if(timeToStart < 2.0f) {
							GUI.DrawTexture(new Rect(540, 300, 200, 200), TwoTex, ScaleMode.ScaleToFit, true, 0);
							PlayRaceEventSound(twoSound, twoVolume);
						} else {
							GUI.DrawTexture(new Rect(540, 300, 200, 200), ThreeTex, ScaleMode.ScaleToFit, true, 0);
							PlayRaceEventSound(threeSound, threeVolume);
						}
					}
					else if(SyberioExplicitSingletonComponent<SyberioRace>.Instance.RaceTimeElapsed < 1.0f) {
						GUI.DrawTexture(new Rect(440, 300, 399, 197), StartTex, ScaleMode.StretchToFill, true, 0);
						PlayRaceEventSound(startSound, startVolume);
						
						// Rewritten every frame during the first second after the start, always
						// with the moment the race started.
						targetCar.StartRaceTime = Time.timeSinceLevelLoad - race.RaceTimeElapsed;
					}
					else if(targetCar.CurrentLap > 1) { //If we're on lap 2 or greater
						if(targetCar.CurrentLapTime > 0.0f && targetCar.CurrentLapTime < 3.0f) { //Display for 3 seconds
							if(targetCar.CurrentLap == SyberioExplicitSingletonComponent<SyberioRace>.Instance.NumLaps) {
								GUI.Label(new Rect(122, 250, 120, 44), "final lap", StyleFinalLap);
								PlayRaceEventSound(finalLapSound, finalLapVolume);
							} else {
								GUI.Label(new Rect(95, 250, 174, 44), "lap complete", StyleLapComplete);
							}
						}
					}

					// The flip prompt takes priority over the wrong-way warning, and its wording
					// depends on whether the phone controller is enabled.
					if(targetCar.isFlipRecovering && targetCar.flipRecoveringTime > cFlipRecoveringWaitTime) {
						if(false == targetCar.HumanInput.PhoneControllerEnabled) {
							GUI.Label(new Rect(450, 450, 410, 50), "TOUCH TO FLIP", StyleWrongWay);
						} else {
							GUI.Label(new Rect(310, 450, 700, 50), "PRESS TRIANGLE TO FLIP", StyleWrongWay);
						}
					}
					else if(targetCar.IsWrongWay && Mathf.Floor(Time.timeSinceLevelLoad) % 2 == 1) {
						// Blinks by showing only during odd whole seconds since level load: at 3.4
						// s it shows, at 4.2 s it does not.
						GUI.Label(new Rect(480, 450, 380, 50), "WRONG WAY", StyleWrongWay);
					}
					
					// While targeted, the label is drawn and the looping alarm is started if it is
					// silent. Otherwise loop is only cleared, letting the current pass end instead
					// of cutting it off.
					if(0 < targetCar.TargetingMissileCount) {
						GUI.Label(new Rect(549, 780, 182, 43), "MISSILE LOCK", StyleMissile);
						
						if(false == missileLockAudioSource.AudioSource.isPlaying) {
							missileLockAudioSource.AudioSource.loop = true;
							missileLockAudioSource.AudioSource.Play();
						}
					}
					else if(missileLockAudioSource.AudioSource.isPlaying)
					{
						missileLockAudioSource.AudioSource.loop = false;
					}

					if (isDisplayingAchievement) {
						// Shows the newest achievement until achievementDisplayTimeMax seconds of
						// frame time have built up. A new displayAchievement call resets the
						// timer.
						string achievementName = achievementNames[achievementNames.Count - 1];
						Texture achievementIcon = achievementIcons[achievementIcons.Count - 1];
						
						GUI.Label(new Rect(472, 30, 335, 80), "achievement", StyleAchievementUnlocked);
						GUI.Label(new Rect(472, 30, 335, 80), achievementName, StyleAchievementText);
						GUI.DrawTexture(new Rect(485, 38, 64, 64), achievementIcon, ScaleMode.ScaleToFit, true, 0);
					
						achievementDisplayTime += Time.deltaTime;
						if (achievementDisplayTime >= achievementDisplayTimeMax) {
							isDisplayingAchievement = false;
						}
					}
					
					if(race.RaceStarted) {
						GUI.Label(new Rect(-100, 30, 370, 100), "LAP   /" + SyberioExplicitSingletonComponent<SyberioRace>.Instance.NumLaps.ToString(), StyleLapAndPosLabels);
						GUI.Label(new Rect(106, 30, 148, 100), targetCar.CurrentLap.ToString(), StyleLapAndPosValues);
						GUI.Label(new Rect(1015, 30, 370, 100), "POS   /" + PlayersTotal.ToString(), StyleLapAndPosLabels);
						GUI.Label(new Rect(1211, 30, 148, 100), targetCar.CurrentPosition.ToString(), StyleLapAndPosValues);
						
						GUI.Label(new Rect(-110, 143, 388, 42), "lap time:", StyleReadoutLabels);
						GUI.Label(new Rect(-110, 198, 388, 42), "best lap:", StyleReadoutLabels);
						GUI.Label(new Rect(-110, 253, 388, 42), "total:", StyleReadoutLabels);
						GUI.Label(new Rect(1007, 143, 388, 42), "ahead:", StyleReadoutLabels);
						GUI.Label(new Rect(1007, 198, 388, 42), "behind:", StyleReadoutLabels);
						
						GUI.Label(new Rect(-110, 143, 388, 42), ToTime(targetCar.CurrentLapTime), StyleReadoutValues);
						GUI.Label(new Rect(-110, 198, 388, 42), ToTime(targetCar.BestLapTime), StyleReadoutValues);
						GUI.Label(new Rect(-110, 253, 388, 42), ToTime(targetCar.CurrentRaceTime), StyleReadoutValuesBlue);
						GUI.Label(new Rect(1007, 143, 388, 42), ToTime(AheadTime), StyleReadoutValues);
						GUI.Label(new Rect(1007, 198, 388, 42), ToTime(BehindTime), StyleReadoutValuesHighlight);

						GUI.Label(new Rect(680, 844, 100, 40), "km/h", StyleKPHAndroid);
						// Rigidbody speed is in metres per second, so ×3.6 gives km/h, for example
						// 25 m/s shows "90".
						GUI.Label(new Rect(346, 811, 588, 135), (targetCar.rigidbody.velocity.magnitude * 3.6f).ToString("0"), StyleHUDCentre);
					}
					
								
					// Slot 0 goes in the left rectangle and slot 1 in the right. Any enum value
					// not listed draws nothing, leaving the slot empty.
					switch (targetCar.powerUps[0])
					{
						case EPowerUpType.Boost:
							GUI.DrawTexture(LeftPowerUpRect, PowerupBoost, ScaleMode.ScaleToFit, true, 0);
							break;
						case EPowerUpType.Homing:
							GUI.DrawTexture(LeftPowerUpRect, PowerupHoming, ScaleMode.ScaleToFit, true, 0);
							break;
						case EPowerUpType.Shockwave:
							GUI.DrawTexture(LeftPowerUpRect, PowerupShock, ScaleMode.ScaleToFit, true, 0);
							break;
						case EPowerUpType.Shield:
							GUI.DrawTexture(LeftPowerUpRect, PowerupShield, ScaleMode.ScaleToFit, true, 0);
							break;
					}

					switch (targetCar.powerUps[1])
					{
						case EPowerUpType.Boost:
							GUI.DrawTexture(RightPowerUpRect, PowerupBoost, ScaleMode.ScaleToFit, true, 0);
							break;
						case EPowerUpType.Homing:
							GUI.DrawTexture(RightPowerUpRect, PowerupHoming, ScaleMode.ScaleToFit, true, 0);
							break;
						case EPowerUpType.Shockwave:
							GUI.DrawTexture(RightPowerUpRect, PowerupShock, ScaleMode.ScaleToFit, true, 0);
							break;
						case EPowerUpType.Shield:
							GUI.DrawTexture(RightPowerUpRect, PowerupShield, ScaleMode.ScaleToFit, true, 0);
							break;
					}
				}
				else //Fade in the race finish screen.
				{
					// Times are measured from TimeRaceComplete: finish banner and sound for the
					// first 3 s, then the results, with the menu added after 5 s.
					if ((Time.timeSinceLevelLoad - targetCar.TimeRaceComplete) < 3.0f) {
						GUI.DrawTexture(new Rect(400, 300, 480, 206), FinishTex, ScaleMode.StretchToFill, true, 0);
						PlayRaceEventSound(raceOverSound, raceOverVolume);
					} else {
						//Add this leaderboard, if necessary.
						if (null != ScoreboardAPI && !hasAddedToLeaderboard) {
							//Add to the leaderboard.
							ScoreboardAPI.addToLeaderBoard(SyberioExplicitSingletonComponent<SyberioRace>.Instance.TrackNumber, targetCar.CurrentRaceTime);
							// The flag limits submission to one per scene load, even though this
							// branch runs every GUI pass.
							hasAddedToLeaderboard = true;
						}
						
						GUI.Label(new Rect(565, 40, 150, 60), PositionToString(targetCar.CurrentPosition), Ranking);
						
						GUI.Label(new Rect(40, 50, 480, 50), "race time:", RaceResultsTab);
						GUI.Label(new Rect(40, 50, 480, 50), ToTime(targetCar.CurrentRaceTime), RaceResultsTime);
						GUI.Label(new Rect(760, 50, 480, 50), "gold time:", RaceResultsTab);
						GUI.Label(new Rect(760, 50, 480, 50), ToTime(GRacerGamePlaySession.getGoldTime (SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.Track)), RaceResultsTimeGold);
						
						if (targetCar.BetterThanGoldTime()) {
							GUI.Label(new Rect(953, 154, 286, 38), "you beat the gold time", RaceResultsAchieve);
						}

						//Display achievements list.
						if (achievementNames.Count > 0) {
							GUI.Label(new Rect(406, 154, 468, 38), "you unlocked the following achievements", RaceResultsAchieve);
							
							int achievementWidth = 90;
							int achievementSpacingWidth = 10;
							int achievementHeight = 90;
							
							// Centres the icon row on x = 640 using a 100-pixel pitch per icon.
							// With 3 icons, x starts at 640 - 0.5 × 100 × 3 = 490, so icons sit at
							// 490, 590 and 690.
							int achievementStartPointX = (int)(640 - ((0.5 * (achievementWidth + achievementSpacingWidth)) * achievementIcons.Count));
							
							int achievementStartPointY = 214;
							
							for(int i = 0; i < achievementIcons.Count; i++) {
								
								Texture icon = achievementIcons[i];
								GUI.DrawTexture(new Rect(achievementStartPointX, achievementStartPointY, achievementWidth, achievementHeight), icon, ScaleMode.StretchToFill, true, 0);
								
								achievementStartPointX += (achievementWidth + achievementSpacingWidth);
							}
						}

						if ((Time.timeSinceLevelLoad - targetCar.TimeRaceComplete) > 5.0f) {
							showFinishMenu = true;
							// The menu is laid out in real screen pixels, so the matrix is reset
							// to identity to put the button rects in the same space as the touch
							// positions.
							GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
							
							GUI.Box(new Rect(Screen.width/2 - 158, Screen.height - 153, 315, 73), string.Empty, StyleFinishBG);
							Rect restartButtonRect = new Rect(Screen.width/2 - 153, Screen.height - 150, 100, 67);
							Rect mainMenuButtonRect = new Rect(Screen.width/2 - 50, Screen.height - 150, 100, 67);
							Rect nextRaceButtonRect = new Rect(Screen.width/2 + 53, Screen.height - 150, 100, 67);
							
							foreach(Touch candidateTouch in Input.touches) {
								Vector2 candidatePosition = candidateTouch.position;
								// Touch positions have their origin at the bottom-left, and GUI
								// rects at the top-left, so y is flipped before the hit test. A
								// touch only changes the selection; the buttons act on click.
								candidatePosition.y = Screen.height - candidatePosition.y;
								
								if(restartButtonRect.Contains(candidatePosition)) {
									finishMenu = 0;
								} else
								if(mainMenuButtonRect.Contains(candidatePosition)) {
									finishMenu = 1;
								} else
								if(nextRaceButtonRect.Contains(candidatePosition)) {
									finishMenu = 2;
								}
							}
							
							//RESTART BUTTON ============================================
							if (finishMenu == 0 || restartButtonRect.Contains(Event.current.mousePosition)) {
								// A button uses the highlighted style when it is the current
								// selection or under the mouse. Clicking either style runs
								// ExecuteFinishMenu, which acts on finishMenu, the value the touch
								// loop may just have set.
								if (GUI.Button(restartButtonRect, "restart", StyleFinishButtonOver)) {
									ExecuteFinishMenu();
								}
							} else {
								if (GUI.Button(restartButtonRect, "restart", StyleFinishButton)) {
									ExecuteFinishMenu();
								}
							}

							//MAIN MENU BUTTON ============================================
							if (finishMenu == 1 || mainMenuButtonRect.Contains(Event.current.mousePosition)) {
								if (GUI.Button(mainMenuButtonRect, "main menu", StyleFinishButtonOver)) {
									ExecuteFinishMenu();
								}
							} else {
								if (GUI.Button(mainMenuButtonRect, "main menu", StyleFinishButton)) {
									ExecuteFinishMenu();
								}
							}
							
							//NEXT RACE BUTTON ============================================
							if (finishMenu == 2 || nextRaceButtonRect.Contains(Event.current.mousePosition)) {
								if (GUI.Button(nextRaceButtonRect, "next race", StyleFinishButtonOver)) {
									ExecuteFinishMenu();
								}
							} else {
								if (GUI.Button(nextRaceButtonRect, "next race", StyleFinishButton)) {
									ExecuteFinishMenu();
								}
							}
							
							
						}
					}
				}
			}
		}
	}

	void ExecuteFinishMenu() {
		// Called from the Update accept input and from the buttons. Values other than 0 to 2 do
		// nothing.
		switch(finishMenu) {
			case 0:
				RestartLevel(); 
				break;
			case 1: 
				BackToMenu();
				break;
			case 2: 
				NextRace();
				break;
		}
	}

	void RestartLevel() {
		// Reloads the current scene, then unpauses the session that outlives the reload.
		Application.LoadLevel(Application.loadedLevel);
		SyberioLazySingletonComponent<SyberioGameSession>.Instance.UnpauseGameSession();
	}
	
	void BackToMenu() {
		SyberioLazySingletonComponent<SyberioGameSession>.Instance.UnpauseGameSession();
		// Pausing is turned off before the menu scene loads; Start turns it back on when a race
		// scene with this HUD loads.
		SyberioLazySingletonComponent<SyberioGameSession>.Instance.AllowPausing = false;
		Application.LoadLevel("iOS_Menu_08");
	}

	void NextRace() {
		SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.Track++;
		// Track steps through the enum and wraps from the last track to Track01 when it reaches
		// the Count sentinel. The race itself loads via the "Loading" scene.
		if (SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.Track == GRacerRace.ETracks.Count) {
			SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.Track = GRacerRace.ETracks.Track01;
		}
		Application.LoadLevel("Loading");
	}
	
	string PositionToString(int CarPosition)
	{
		// 1, 2 and 3 get "st", "nd" and "rd"; every other value gets "th", so 4 gives "4th".
		string result = CarPosition.ToString();

		switch (CarPosition)
		{
			case 1: result += "st"; break;
			case 2: result += "nd"; break;
			case 3: result += "rd"; break;
			default: result += "th"; break;
		}
		return result;
	}

	/// <summary>
	/// The format is mm:ss:hh, with hundredths in the last field. For example, 125.37 gives 2
	/// minutes, then 5.37 s, which reads "02:05:37"; 59.996 rounds to "01:00:00". Minutes are not
	/// capped at 99.
	/// </summary>
	public static string ToTime(float Seconds)
	{
		string result = "";
		// Rounding to hundredths first keeps the seconds and hundredths fields consistent with
		// each other.
		Seconds = Mathf.RoundToInt(Seconds * 100.0f) / 100.0f;
		int minutes = 0;
		if (Seconds >= 60.0f)
		{
			minutes = (int)(Seconds / 60.0f);
			Seconds = Seconds % 60.0f;
		}

		// Seconds % 1 gives the fraction, scaled to hundredths: 5.37 gives 0.37 × 100, printed as
		// "37".
		result += minutes.ToString("00") + ":" + Mathf.Floor(Seconds).ToString("00") + ":" + ((Seconds % 1.0f) * 100.0f).ToString("00");

		return result;
	}
	
	void PlayRaceEventSound(AudioClip clip, float volume) {
		// Only a change of clip plays anything. A null clip still becomes the last clip, so the
		// same sound requested after it plays again.
		if (clip != lastPlayedRaceEventSound) {
			lastPlayedRaceEventSound = clip;
			
			if (null != clip) {
				raceEventAudioSource.AudioSource.PlayOneShot(clip);
				raceEventAudioSource.Volume = volume;
			}
		}
	}
}
