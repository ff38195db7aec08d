/*
 * Runs the main menu's 3D flow from the main screen through track and car selection to race start.
 * The static CurrentView is shared state: 0 is the main screen, 1 and 2 are the two track views
 * and 3 to 5 are the three car slots. ExecuteButtonByID is the single entry point that button
 * objects call. It switches views, stores choices in GRacerGamePlaySession, opens and closes 2D
 * overlays through SyberioMenu2D.Menu2DInt and starts animations, which DelayAnimation coroutines
 * play. SyberioMenuMouseOver also reads CurrentView, so hover effects follow the view set here.
 */
using UnityEngine;
using System.Collections;

public class SyberioMenuMainHandler : MonoBehaviour {	
	/// <summary>
	/// Values are written into SyberioMenu2D.Menu2DInt as None=0, Options=1, Help=2 and About=3;
	/// cases 6 and 7 of ExecuteButtonByID write the raw values 4 and 5, which are outside this
	/// enum.
	/// </summary>
	private enum Menu2D
	{
		None,
		Options,
        Help,
        About,
	}
	/// <summary>
	/// Only Count (3) is read; the car views run from 3 to Count+2, which is 5, so adding a member
	/// before Count widens the cycle in playCarChangeForward and playCarChangeBack.
	/// </summary>
	private enum CarPrefabs
	{
		AstonMartin,
		GT40,
		ComingSoon,
		Count
	}
	/// <summary>
	/// Start fills this with every object tagged "Button" and hides each one by turning off its
	/// renderer and scaling it to zero.
	/// </summary>
	public static GameObject[] BoxColliderList = null;
	public AudioClip BackgroundMusic;
	public float BackgroundMusicVolume = 0.1f;
	/// <summary>
	/// Static so that other components, such as SyberioMenuMouseOver, can check which view is
	/// active without holding a reference to this handler.
	/// </summary>
	public static int CurrentView;
	public const int Menu_CarMainSelection = 0, Menu_ChooseTrackTrack = 1, Menu_ChooseTrackTheme = 2;
	public const int Menu_SingleRaceCarSelection = 3, Menu_TimeTrialCarSelection = 4, Menu_MultiplayerCarSelection = 5, Menu_TrackEditMainMenu = 6;
	/// <summary>
	/// The button ID that executeCurrentButton fires, which lets a key controller trigger the
	/// focused button.
	/// </summary>
	public int currentButton;
	
	public TextMesh goldTimeReadout;
	public Texture Splash1;
	public GUIStyle bgStyle;
	GameObject MenuHandler2DObject;
    public enum SelectedCar
    {
        AstonMartin,
        GT40
    }
    /// <summary>
    /// Written only by SaveCarSelection for views 3 and 4 and read by performRaceSelectionMetrics;
    /// until then it keeps the enum default, which is its first member.
    /// </summary>
    private SelectedCar selectedCar;
    /// <summary>
    /// Holds 1 or 2 and selects which gold time setTimeReadouts shows and which track event is
    /// logged.
    /// </summary>
    public int selectedTrack;

    void Start()
    {
        // Every "Button" object starts invisible and zero-sized, so each one needs other code to
        // restore its renderer and scale before it can be seen or clicked.
        BoxColliderList = GameObject.FindGameObjectsWithTag("Button");
        foreach (GameObject boxCollider in BoxColliderList)
        {
            boxCollider.renderer.enabled = false;
            boxCollider.transform.localScale = new Vector3(0f, 0f, 0f);
        }
        // The music source loops and plays on awake, but it is added at runtime, so it is the
        // SyberioAudioSource wrapper below that links it to the Music volume category.
        AudioSource audioSource = gameObject.AddComponent<AudioSource>();
        if (audioSource)
        {
            audioSource.loop = true;
            audioSource.playOnAwake = true;
            audioSource.clip = BackgroundMusic;
            audioSource.volume = BackgroundMusicVolume;
        }
        SyberioAudioSource syberioAudioSource = gameObject.AddComponent<SyberioAudioSource>();
        if (syberioAudioSource)
        {
            syberioAudioSource.AudioSource = audioSource;
            syberioAudioSource.Category = SyberioAudioManager.EAudioCategories.Music;
            syberioAudioSource.Volume = BackgroundMusicVolume;
        }

        // Only the two known tracks set selectedTrack; any other session value keeps the
        // serialized value and leaves the readout unchanged.
        switch (GRacerGamePlaySession.Instance.Track)
        {
            case GRacerRace.ETracks.Track01:
                selectedTrack = 1;
                break;

            case GRacerRace.ETracks.Track02:
                selectedTrack = 2;
                break;
        }

        setTimeReadouts();
    }

	/// <summary>
	/// StateChange is only read in the default branch, so IDs 17, 22 and above, and any other
	/// unlisted ID, are plain view jumps; -1 means stay on the current view.
	/// </summary>
	public void ExecuteButtonByID(int ButtonID, int StateChange)
	{
		switch (ButtonID)
		{
		case 1:
			// The order matters: the track is saved from the current view (1 or 2) before
			// SetCarSelectionState replaces CurrentView with a car view.
			SaveTrackSelection();
			SetCarSelectionState();
			break;
		case 2:
			SaveCarSelection();
			SetTrackSelectionState();
			break;
		case 3:
			SetTrackSelectionState();
			break;
		case 4:
			SaveCarSelection();
			// The race scene is requested before the metrics call, so performRaceSelectionMetrics
			// still reads this object's selectedCar and selectedTrack.
			Application.LoadLevel("Loading_Mobile");
                performRaceSelectionMetrics();
			break;
		case 5:
			SaveTrackSelection();
			// SaveTrackSelection must run first, while CurrentView still says which track view is
			// shown.
			CurrentView = 0;
			break;
		case 6:
            SyberioMenu2D.Menu2DInt = 4;
            Debug.Log("Player clicked the leaderboards button");
			break;
		case 7:
            SyberioMenu2D.Menu2DInt = 5;
            Debug.Log("Player clicked the achievements button");
			break;
		case 8:
			GameObject.Find("SyberioMainMenuKeyController").GetComponent<SyberioMainMenuKeyController>().inSubMenu = true;
			SyberioMenu2D.Menu2DInt = (int)Menu2D.Options;
			Debug.Log("Player clicked the options button");
            // Snapshots the live audio, quality, resolution and post-effects settings into the
            // session's tmp fields so that button 13 can put them back if the options panel is
            // cancelled.
            SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpMusicVolume = SyberioLazySingletonComponent<SyberioAudioManager>.Instance.MusicVolume;
            SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpSfxVolume = SyberioLazySingletonComponent<SyberioAudioManager>.Instance.EffectVolume;
			SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpGraphicsQuality = (int)QualitySettings.currentLevel;
			SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpGraphicsResolutionX = Screen.width;
			SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpGraphicsResolutionY = Screen.height;
			SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpEnableFullScreen = Screen.fullScreen;
			SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpEnablePostFX = SyberioLazySingletonComponent<SyberioGameSession>.Instance.EnablePostFX;
			SyberioMenuOptions handler = GameObject.Find("2DMenuHandler").GetComponent<SyberioMenuOptions>();
			print(SyberioLazySingletonComponent<SyberioAudioManager>.Instance.MusicVolume);
			handler.MusicVolume = SyberioLazySingletonComponent<SyberioAudioManager>.Instance.MusicVolume;
			handler.SfxVolume = SyberioLazySingletonComponent<SyberioAudioManager>.Instance.EffectVolume;
			break;
		case 9:
            SyberioLazySingletonComponent<SyberioMetricsAPI>.Instance.logEvent("googleracer", "helpViewed");
            SyberioMenu2D.Menu2DInt = (int)Menu2D.Help;
            Debug.Log("Player clicked the help button");
			break;
	    case 10:
            SyberioMenu2D.Menu2DInt = (int)Menu2D.About;
            Debug.Log("Player clicked the about button");
			break;
		case 11:
            Debug.Log("Player clicked the quit button");
			break;
		case 12:
			break;
		case 13:
			// The restore only happens when the Options overlay is open; for Help, About and the
			// other overlays this button just closes the overlay.
			if (SyberioMenu2D.Menu2DInt == (int)Menu2D.Options)
            {
                SyberioLazySingletonComponent<SyberioAudioManager>.Instance.MusicVolume = SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpMusicVolume;
                SyberioLazySingletonComponent<SyberioAudioManager>.Instance.EffectVolume = SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpSfxVolume;
				QualitySettings.currentLevel = (QualityLevel) SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpGraphicsQuality;
				Screen.SetResolution(SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpGraphicsResolutionX, SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpGraphicsResolutionY, SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpEnableFullScreen);
				SyberioLazySingletonComponent<SyberioGameSession>.Instance.EnablePostFX = SyberioLazySingletonComponent<SyberioGameSession>.Instance.tmpEnablePostFX;
				GameObject.Find("SyberioMainMenuKeyController").GetComponent<SyberioMainMenuKeyController>().inSubMenu = false;
				GameObject.Find("2DMenuHandler").GetComponent<SyberioMenuOptions>().enabled = false;
				GameObject[] targetObjects = GameObject.FindGameObjectsWithTag("GraphicsHigh");
				// Only quality level 0 has a case: it hides every "GraphicsHigh" renderer and
				// turns off post effects. Higher levels leave those objects as they are.
				switch ((int)QualitySettings.currentLevel)
				{
				//"Low"
				case 0:
					foreach (GameObject targetgameObject in targetObjects)
					{
						if (targetgameObject.renderer)
						{
							targetgameObject.renderer.enabled = false;
						}
					}
					SyberioLazySingletonComponent<SyberioGameSession>.Instance.EnablePostFX = false;
                    SyberioLazySingletonComponent<SyberioMetricsAPI>.Instance.logEvent("googleracer", "lowGraphicsUsed");
					break;
				}
			}
			// Runs for every overlay, so this button always returns to the plain 3D menu.
			SyberioMenu2D.Menu2DInt = (int)Menu2D.None;
			GameObject.Find("SyberioMainMenuKeyController").GetComponent<SyberioMainMenuKeyController>().inSubMenu = false;
			break;
		case 14:
			print("CYCLE CAR BACK");

			// Steps the skin of whichever car the session holds; the ComingSoon slot has no skins
			// and only shows a placeholder label.
			switch (GRacerGamePlaySession.Instance.PlayerCarPrefab)
			{
			case GRacerRace.ECarPrefabs.GT40:
				GameObject	GT40SkinChanger =  GameObject.Find("GT40_Mobile");
				SyberioSkinHelper	GT40skinHelper = GT40SkinChanger.GetComponent<SyberioSkinHelper>();
				if(null != GT40skinHelper)
				{
					GT40skinHelper.SetPreviousSkin();
					GRacerGamePlaySession.Instance.CarSkin = GT40skinHelper.currentSkinIndex;
				}

				// The label reads GT40skinHelper even when the null check above failed, so the
				// GT40 object must have an SyberioSkinHelper.
				GameObject.Find("skinName").GetComponent<TextMesh>().text = getSkinName((int)GRacerGamePlaySession.Instance.PlayerCarPrefab, GT40skinHelper.currentSkinIndex);
				break;
			case GRacerRace.ECarPrefabs.ComingSoon:
				GameObject.Find("skinName").GetComponent<TextMesh>().text = "      ???";
				break;
			case GRacerRace.ECarPrefabs.AstonMartin:
			default:
				// Any car prefab other than GT40 and ComingSoon falls through to here.
				GameObject	astonMartinSkinChanger =  GameObject.Find("AstonMartin_Mobile");
				SyberioSkinHelper	astonMartinSkinHelper = astonMartinSkinChanger.GetComponent<SyberioSkinHelper>();
				if(null != astonMartinSkinHelper)
				{
					astonMartinSkinHelper.SetPreviousSkin();
					GRacerGamePlaySession.Instance.CarSkin = astonMartinSkinHelper.currentSkinIndex;
				}

				GameObject.Find("skinName").GetComponent<TextMesh>().text = getSkinName((int)GRacerGamePlaySession.Instance.PlayerCarPrefab, astonMartinSkinHelper.currentSkinIndex);

				// A second car object steps its skin in the same direction, and because it is
				// written last its index becomes the session's CarSkin and the shown label.
				GameObject astonMartin2SkinChanger =  GameObject.Find("AstonMartin_Mobile2");
				SyberioSkinHelper astonMartin2SkinHelper = astonMartin2SkinChanger.GetComponent<SyberioSkinHelper>();
				if(null != astonMartin2SkinHelper)
				{
					astonMartin2SkinHelper.SetPreviousSkin();
					GRacerGamePlaySession.Instance.CarSkin = astonMartin2SkinHelper.currentSkinIndex;
				}
				
				GameObject.Find("skinName").GetComponent<TextMesh>().text = getSkinName((int)GRacerGamePlaySession.Instance.PlayerCarPrefab, astonMartin2SkinHelper.currentSkinIndex);
				break;
			}

			break;
		case 15: //FORWARD CYCLE CAR BUTTON
			print("CYCLE CAR FORWARD");

			// Same flow as the backward button above, but with SetNextSkin.
			switch (GRacerGamePlaySession.Instance.PlayerCarPrefab)
			{
				
			case GRacerRace.ECarPrefabs.GT40:
				GameObject	GT40SkinChanger =  GameObject.Find("GT40_Mobile");
				SyberioSkinHelper	GT40skinHelper = GT40SkinChanger.GetComponent<SyberioSkinHelper>();
				if(null != GT40skinHelper)
				{
					GT40skinHelper.SetNextSkin();
					GRacerGamePlaySession.Instance.CarSkin = GT40skinHelper.currentSkinIndex;
				}
				GameObject.Find("skinName").GetComponent<TextMesh>().text = getSkinName((int)GRacerGamePlaySession.Instance.PlayerCarPrefab, GT40skinHelper.currentSkinIndex);
				break;
			case GRacerRace.ECarPrefabs.ComingSoon:
				GameObject.Find("skinName").GetComponent<TextMesh>().text = "      ???";
				break;
			case GRacerRace.ECarPrefabs.AstonMartin:
			default:
				GameObject	astonMartinSkinChanger =  GameObject.Find("AstonMartin_Mobile");
				SyberioSkinHelper	astonMartinSkinHelper = astonMartinSkinChanger.GetComponent<SyberioSkinHelper>();
				if(null != astonMartinSkinHelper)
				{
					astonMartinSkinHelper.SetNextSkin();
					GRacerGamePlaySession.Instance.CarSkin = astonMartinSkinHelper.currentSkinIndex;
				}

				GameObject.Find("skinName").GetComponent<TextMesh>().text = getSkinName((int)GRacerGamePlaySession.Instance.PlayerCarPrefab, astonMartinSkinHelper.currentSkinIndex);
				
				GameObject astonMartin2SkinChanger =  GameObject.Find("AstonMartin_Mobile2");
				SyberioSkinHelper astonMartin2SkinHelper = astonMartin2SkinChanger.GetComponent<SyberioSkinHelper>();
				if(null != astonMartin2SkinHelper)
				{
					astonMartin2SkinHelper.SetNextSkin();
					GRacerGamePlaySession.Instance.CarSkin = astonMartin2SkinHelper.currentSkinIndex;
				}
				
				GameObject.Find("skinName").GetComponent<TextMesh>().text = getSkinName((int)GRacerGamePlaySession.Instance.PlayerCarPrefab, astonMartin2SkinHelper.currentSkinIndex);
				break;
			}

			break;
		case 16:
			// Closes the options overlay without restoring the snapshot, so the changed settings
			// stay in effect.
			GameObject.Find("SyberioMainMenuKeyController").GetComponent<SyberioMainMenuKeyController>().inSubMenu = false;
			GameObject.Find("2DMenuHandler").GetComponent<SyberioMenuOptions>().enabled = false;
            SyberioLazySingletonComponent<SyberioMetricsAPI>.Instance.logEvent("googleracer", "optionsModified");
			SyberioMenu2D.Menu2DInt = (int)Menu2D.None;
			break;
		case 18:
			playTrackChange();
			break;
		case 19:
			// This advances CurrentView, so everything below reads the new car view; for example,
			// from view 3 it moves to view 4 and the label shows that car's skin.
			playCarChangeForward();
			GameObject currentCarObj = null;
			int currentCarPrefab=0;
			switch(CurrentView){
			case 3: //aston
				
				currentCarObj = GameObject.Find("AstonMartin_Mobile");
				currentCarPrefab = (int) GRacerRace.ECarPrefabs.AstonMartin;
				break;
				
			case 4: //gt40
				
				currentCarObj = GameObject.Find("GT40_Mobile");
				currentCarPrefab = (int) GRacerRace.ECarPrefabs.GT40;
				break;
			case 5:
				currentCarObj = null;
				currentCarPrefab = (int) GRacerRace.ECarPrefabs.ComingSoon;
				break;
				
			}
			
			print(currentCarObj);
			// View 5 has no car object, so the label falls back to "???".
			if(currentCarObj)
			{
				SyberioSkinHelper	skinHelper = currentCarObj.GetComponent<SyberioSkinHelper>();
				GameObject.Find("skinName").GetComponent<TextMesh>().text = getSkinName(currentCarPrefab, skinHelper.currentSkinIndex);
			}
			else
			{
				GameObject.Find("skinName").GetComponent<TextMesh>().text = "???";
			}

			// SelectedCar's first member + 3 is view 3, so the race buttons appear only on the
			// first car slot and are hidden for the other two.
			if(CurrentView == (int)SelectedCar.AstonMartin + 3)
			{
				GameObject.Find("btnRace").renderer.enabled = true;
				GameObject.Find("btnRaceBG1").renderer.enabled = true;
				GameObject.Find("btnRaceBG2").renderer.enabled = true;
			}
			else
			{
				GameObject.Find("btnRace").renderer.enabled = false;
				GameObject.Find("btnRaceBG1").renderer.enabled = false;
				GameObject.Find("btnRaceBG2").renderer.enabled = false;
			}

			break;
		case 21:
			// This moves CurrentView back one car view, wrapping from 3 to 5, before the label and
			// race buttons are updated for the new view.
			playCarChangeBack();
			GameObject currentCarObj2 = null;
			int currentCarPrefab2 =0;
			switch(CurrentView){
			case 3: //aston
				
				currentCarObj2 = GameObject.Find("AstonMartin_Mobile");
				currentCarPrefab2 = (int) GRacerRace.ECarPrefabs.AstonMartin;
				break;
				
			case 4: //gt40
				
				currentCarObj2 = GameObject.Find("GT40_Mobile");
				currentCarPrefab2 = (int) GRacerRace.ECarPrefabs.GT40;
				break;
			case 5:
				currentCarObj2 = null;
				currentCarPrefab2 = (int) GRacerRace.ECarPrefabs.ComingSoon;
				break;
				
			}
			
			if(currentCarObj2)
			{
				SyberioSkinHelper	skinHelper = currentCarObj2.GetComponent<SyberioSkinHelper>();
				GameObject.Find("skinName").GetComponent<TextMesh>().text = getSkinName(currentCarPrefab2, skinHelper.currentSkinIndex);
			}
			else
			{
				GameObject.Find("skinName").GetComponent<TextMesh>().text = "???";
			}
			print(currentCarObj2);
			
			if(CurrentView == (int)SelectedCar.AstonMartin + 3)
			{
				GameObject.Find("btnRace").renderer.enabled = true;
				GameObject.Find("btnRaceBG1").renderer.enabled = true;
				GameObject.Find("btnRaceBG2").renderer.enabled = true;
			}
			else
			{
				GameObject.Find("btnRace").renderer.enabled = false;
				GameObject.Find("btnRaceBG1").renderer.enabled = false;
				GameObject.Find("btnRaceBG2").renderer.enabled = false;
			}
			break;
		case 20:
			Debug.Log("quit button pressed");
			Application.Quit();
			break;
			
		// Buttons not listed above just set the view, so a button whose StateChange is 0 returns
		// to the main screen.
		default:
            if (StateChange != -1)
            {
                CurrentView = StateChange;
            }
			break;
		}
		print(CurrentView);
	}
	private IEnumerator StartRace()
	{
		yield return Application.LoadLevelAsync("Loading");
	}
	
	/// <summary>
	/// Maps the session's stored track to a track view; any value other than Track02 gives view 1.
	/// </summary>
	void SetTrackSelectionState()
	{
		GameObject track01Text = GameObject.Find("TextTrack1");
		GameObject track02Text = GameObject.Find("TextTrack2");
		switch (GRacerGamePlaySession.Instance.Track)
		{
		case GRacerRace.ETracks.Track01:
		default:
			CurrentView = 1;
            selectedTrack = 1;
			if(null != track01Text) {
				track01Text.renderer.enabled = true;
			}

			if(null != track02Text) {
				track02Text.renderer.enabled = false;
			}
			break;
			
		case GRacerRace.ETracks.Track02:
			CurrentView = 2;
            selectedTrack = 2;
			// This branch does not check the text objects for null, so both TextTrack objects must
			// exist whenever Track02 is stored.
			track02Text.renderer.enabled = true;
			track01Text.renderer.enabled = false;
			
			// Track 2 is the last track, so the next button and its two backgrounds are hidden.
			GameObject.Find("btnNext").renderer.enabled = false;
			GameObject.Find("btnNextBG1").renderer.enabled = false;
			GameObject.Find("btnNextBG2").renderer.enabled = false;
			break;
		}
	}
	
	void SaveTrackSelection()
	{
		// Only view 2 selects Track02; view 1, and any other view including 0, stores Track01.
		switch (CurrentView)
		{
		case 2:
			GRacerGamePlaySession.Instance.Track = GRacerRace.ETracks.Track02;
			break;
			
		case 1:
		default:
			GRacerGamePlaySession.Instance.Track = GRacerRace.ETracks.Track01;
			break;
		}
	}
	
	void SetCarSelectionState()
	{ 
		GameObject car01 = GameObject.Find("car01");
		GameObject car02 = GameObject.Find("car02");
        GameObject car03 = GameObject.Find("car03");

		// All race buttons are hidden first and shown again only for the first car slot below, so
		// the ComingSoon and GT40 slots cannot start a race from here.
		GameObject.Find("btnRace").renderer.enabled = false;
		GameObject.Find("btnRaceBG1").renderer.enabled = false;
		GameObject.Find("btnRaceBG2").renderer.enabled = false;
		
		switch (GRacerGamePlaySession.Instance.PlayerCarPrefab)
		{
		case GRacerRace.ECarPrefabs.GT40:
			// Car views are the SelectedCar value + 3: the first member gives view 3 and GT40
			// gives view 4.
			CurrentView = (int)SelectedCar.GT40+3;
			car01.renderer.enabled = false;
			car02.renderer.enabled = true;
            car03.renderer.enabled = false;
            
			break;
           
        case GRacerRace.ECarPrefabs.ComingSoon:
            CurrentView = 5;
            car01.renderer.enabled = false;
            car02.renderer.enabled = false;
            car03.renderer.enabled = true;

            break;
			
		case GRacerRace.ECarPrefabs.AstonMartin:
		default:
			CurrentView = (int)SelectedCar.AstonMartin+3;
			car01.renderer.enabled = true;
			car02.renderer.enabled = false;
            car03.renderer.enabled = false;
			GameObject.Find("btnRace").renderer.enabled = true;
			GameObject.Find("btnRaceBG1").renderer.enabled = true;
			GameObject.Find("btnRaceBG2").renderer.enabled = true;

			break;
		}
	}

	/// <summary>
	/// Reverse of the view mapping. View 5 stores ECarPrefabs.ComingSoon and leaves selectedCar
	/// unchanged. Any other view stores AstonMartin.
	/// </summary>
	void SaveCarSelection()
	{
		// Only views 3 and 4 update selectedCar; view 5 and the default leave it as it was.
		switch (CurrentView)
		{
        case 5:
            GRacerGamePlaySession.Instance.PlayerCarPrefab = GRacerRace.ECarPrefabs.ComingSoon;
            break;
		case 4:
			GRacerGamePlaySession.Instance.PlayerCarPrefab = GRacerRace.ECarPrefabs.GT40;
			selectedCar = SelectedCar.GT40;
            break;
			
		case 3:
			GRacerGamePlaySession.Instance.PlayerCarPrefab = GRacerRace.ECarPrefabs.AstonMartin;
			selectedCar = SelectedCar.AstonMartin;
            break;

		default:
			GRacerGamePlaySession.Instance.PlayerCarPrefab = GRacerRace.ECarPrefabs.AstonMartin;
			break;
		}
	}
	
	/// <summary>
	/// Toggles between the two track views: from view 1 it goes to view 2, and from any other view
	/// it goes to view 1.
	/// </summary>
	void playTrackChange()
	{
		GameObject[] animationObjects = new GameObject[4] { GameObject.Find("levelselect_03"), GameObject.Find("Null_Track 01"), GameObject.Find("Null_Track 02"), GameObject.Find("MapChange")};
		// Left as all zeros, so every animation starts at once with no wait.
		int[] animationDelaySeconds = new int[4];
		string[] animationName;
		float[] animationSpeed;
		if(CurrentView==1){
			
			
			// A speed of -1 makes DelayAnimation play that clip backwards from its end, so
			// Null_Track 01 reverses its "Change" clip while the others play forwards.
			animationSpeed = new float[4] { 1f, -1f, 1f, 1f};
			animationName = new string[4] { "change", "Change", "Change", "NextTrack" };
			CurrentView = 2;
			GameObject.Find("TextTrack1").renderer.enabled = false;
			GameObject.Find("TextTrack2").renderer.enabled = true;
            selectedTrack = 2;
		}
		else{
			
			animationSpeed = new float[4] { -1f, 1f, -1f, 1f};
			animationName = new string[4] { "change", "Change", "Change", "PrevTrack" };
			CurrentView = 1;
			GameObject.Find("TextTrack1").renderer.enabled = true;
			GameObject.Find("TextTrack2").renderer.enabled = false;
            selectedTrack = 1;
		}

		// Must follow the selectedTrack update above so that the readout shows the gold time of
		// the track just chosen.
		setTimeReadouts();
		// The next button only shows on track 1, because there is no track after track 2.
		if(CurrentView==1){
			GameObject.Find("btnNext").renderer.enabled = true;
			GameObject.Find("btnNextBG1").renderer.enabled = true;
			GameObject.Find("btnNextBG2").renderer.enabled = true;
		}
		else{
			GameObject.Find("btnNext").renderer.enabled = false;
			GameObject.Find("btnNextBG1").renderer.enabled = false;
			GameObject.Find("btnNextBG2").renderer.enabled = false;
		}
		// Starts one coroutine for each index, and each one reads its own entry from the parallel
		// arrays by index.
		for (int i = 0; i < animationObjects.Length; i++)
		{
			StartCoroutine(DelayAnimation(animationObjects, animationName, animationSpeed, animationDelaySeconds, i));
		}
	}
	
	void playCarChangeForward()
	{
		GameObject[] animationObjects = new GameObject[4] { GameObject.Find("CarChange"), GameObject.Find("CarSelect"), GameObject.Find("CarSelect"), GameObject.Find("CarSelectButtons")};
		int[] animationDelaySeconds = new int[4];
		string[] animationName;
		float[] animationSpeed = new float[4] { 1f, 1f, 1f, 1f };
		// The clip and the car renderers are chosen from the view before the step: view 3 shows
		// car02 and plays "CarChange", while view 5, or any unknown view, wraps around to show
		// car01.
		switch(CurrentView){
		case 3:
			animationName = new string[4] { "CarChange", "Car02StatsClose", "Car01Stats", "play"};
			GameObject.Find("car01").renderer.enabled = false;
			GameObject.Find("car02").renderer.enabled = true;
            GameObject.Find("car03").renderer.enabled = false;
            break;
		case 4: 
			animationName = new string[4] { "CarChange1", "Car02StatsClose", "Car01Stats", "play"};
			GameObject.Find("car01").renderer.enabled = false;
			GameObject.Find("car02").renderer.enabled = false;
            GameObject.Find("car03").renderer.enabled = true;
            break;
        case 5:
        default:
            animationName = new string[4] { "CarChange2", "Car02StatsClose", "Car01Stats", "play" };
            GameObject.Find("car01").renderer.enabled = true;
            GameObject.Find("car02").renderer.enabled = false;
            GameObject.Find("car03").renderer.enabled = false;
            break;
		}
		// Wraps past the last slot: view 5 + 1 = 6, which is greater than Count+2 = 5, so the view
		// resets to 3.
		CurrentView++;
		if (CurrentView > (int)CarPrefabs.Count+2)
        {
            CurrentView = 3;
        }

        for (int i = 0; i < animationObjects.Length; i++)
		{
			StartCoroutine(DelayAnimation(animationObjects, animationName, animationSpeed, animationDelaySeconds, i));
		}
		// Runs after the step, so the session and selectedCar hold the car that is now shown.
		SaveCarSelection();
		
	}
	
	void playCarChangeBack()
	{

		GameObject[] animationObjects = new GameObject[4] { GameObject.Find("CarChange"), GameObject.Find("CarSelect"), GameObject.Find("CarSelect"), GameObject.Find("CarSelectButtons")};
		int[] animationDelaySeconds = new int[4];
		string[] animationName;
		// Only the first clip has a negative speed, so the CarChange object plays its clip
		// backwards, undoing the forward move.
		float[] animationSpeed = new float[4] { -1f, 1f, 1f, 1f };
		// Mirrors the forward mapping: view 3 goes back to the third slot (car03 with
		// "CarChange2"), and view 4 goes back to car01.
		switch(CurrentView){
		case 3:
			animationName = new string[4] { "CarChange2", "Car02StatsClose", "Car01Stats", "play"};
			GameObject.Find("car01").renderer.enabled = false;
			GameObject.Find("car02").renderer.enabled = false;
			GameObject.Find("car03").renderer.enabled = true;
            break;
		case 4: 
			animationName = new string[4] { "CarChange", "Car02StatsClose", "Car01Stats", "play"};
			GameObject.Find("car01").renderer.enabled = true;
			GameObject.Find("car02").renderer.enabled = false;
            GameObject.Find("car03").renderer.enabled = false;
            break;
		default:
		case 5:
			animationName = new string[4] { "CarChange1", "Car02StatsClose", "Car01Stats", "play"};
			GameObject.Find("car01").renderer.enabled = false;
			GameObject.Find("car02").renderer.enabled = true;
            GameObject.Find("car03").renderer.enabled = false;
            break;
		}
		// Wraps below the first slot: view 3 - 1 = 2, which is less than 3, so the view becomes
		// Count+2 = 5.
		CurrentView--;
        if (CurrentView <3)
        {
			CurrentView = (int)CarPrefabs.Count+2;
        }
		for (int i = 0; i < animationObjects.Length; i++)
		{
			StartCoroutine(DelayAnimation(animationObjects, animationName, animationSpeed, animationDelaySeconds, i));
		}
		SaveCarSelection();
	}
	
	/// <summary>
	/// All four arrays must have at least ArrayID + 1 entries, since each one is indexed directly
	/// with it.
	/// </summary>
	private IEnumerator DelayAnimation (GameObject[] animationObjects, string[] animationName, float[] animationSpeed, int[] animationDelaySeconds, int ArrayID)
    {
        yield return new WaitForSeconds(animationDelaySeconds[ArrayID]);
		
		GameObject animationObject = animationObjects[ArrayID];
		
		if (animationObject != null)
		{
			// The AnimationState is looked up by clip name; a name the object does not have gives
			// null, which leads to the message below instead of a failed play.
			AnimationState anim = animationObject.animation[animationName[ArrayID]];
			if(anim)
			{
				anim.speed = animationSpeed[ArrayID];
				if (animationSpeed[ArrayID] < 0f)
				{
					// Reversed clips start at their full length so that a negative speed runs back
					// to 0; forward clips restart from 0.
					anim.time = anim.length;
				}
				else
					
				{
					anim.time = 0f;
				}
				
				// StopAll stops every other clip on this object, so only the named clip keeps
				// running there.
				animationObject.animation.Play(animationName[ArrayID], PlayMode.StopAll);
			}
			else
			{
				print("Missing animation: " + animationName[ArrayID] + " on " + animationObjects[ArrayID].name);
			}
		}
    }
	
	public void executeCurrentButton()
	{
		// Passes 0 as StateChange, so an unlisted button ID fired this way goes to the main screen
		// view.
		ExecuteButtonByID(currentButton, 0);
	}

    private void performRaceSelectionMetrics()
    {
        // Logs the car only when selectedCar has been set; because the enum default is its first
        // member, a race started without changing cars logs that car.
        if (selectedCar == SelectedCar.AstonMartin)
        {
            SyberioLazySingletonComponent<SyberioMetricsAPI>.Instance.logEvent("googleracer", "AstonChosen");
        }
        else if (selectedCar == SelectedCar.GT40)
        {
            SyberioLazySingletonComponent<SyberioMetricsAPI>.Instance.logEvent("googleracer", "GT40Chosen");
        }

        if (selectedTrack == 1)
        {
            SyberioLazySingletonComponent<SyberioMetricsAPI>.Instance.logEvent("googleracer", "track1Chosen");
        }
        else if (selectedTrack == 2)
        {
            SyberioLazySingletonComponent<SyberioMetricsAPI>.Instance.logEvent("googleracer", "track2Chosen");
        }    
    }

    /// <summary>
    /// Turns a car number and a skin index into a colour label: for example, (1, 3) gives "BLACK".
    /// Car numbers other than 0 or 1, or skins outside 0–7, return an empty string.
    /// </summary>
    private string getSkinName(int carNumber, int skinNumber)
    {
		string result =  string.Empty;

        switch (carNumber)
        {
		case 0:
            switch (skinNumber)
            {
            case 0:
                result = "WHITE";
                break;
            case 1:
                result = "DARK GRAY";
                break;
            case 2:
                result = "LIGHT BLUE";
                break;
            case 3:
                result = "LIGHT GRAY";
                break;
            case 4:
                result = "DARK BLUE";
                break;
            case 5:
                result = "ORANGE";
                break;
            case 6:
                result = "SILVER";
                break;
            case 7:
                result = "RED";
                break;
            }
            break;
		case 1:
            switch (skinNumber)
            {
            case 0:
                result = "YELLOW";
                break;
            case 1:
                result = "LIGHT BLUE";
                break;
            case 2:
                result = "ORANGE";
                break;
            case 3:
                result = "BLACK";
                break;
            case 4:
                result = "BLUE";
                break;
            case 5:
                result = "LIGHT GRAY";
                break;
            case 6:
                result = "DARK GRAY";
                break;
            case 7:
                result = "SILVER";
                break;
            }
            break;			
            
		default:
            break;
        }
        return result;
    }

    void setTimeReadouts()
    {
        // The readout is optional; without one assigned in the scene, nothing is written.
        if (!goldTimeReadout) {
            return;
        }

        // Any selectedTrack other than 1 or 2 leaves the previous text.
        switch (selectedTrack)
        {
            case 1:
                goldTimeReadout.text = HUD.ToTime(GRacerGamePlaySession.getGoldTime(GRacerRace.ETracks.Track01));
                break;

            case 2:
                goldTimeReadout.text = HUD.ToTime(GRacerGamePlaySession.getGoldTime(GRacerRace.ETracks.Track02));
                break;
        }
    }

    void OnGUI()
    {
        // Covers the screen with the background style and the splash image only on the main view
        // and only during the first 2 seconds after the level loads.
        if ((CurrentView == 0)  && Time.timeSinceLevelLoad < 2)
        {
            GUI.Box(new UnityEngine.Rect(0, 0, Screen.width, Screen.height), string.Empty, bgStyle);
            if (null != Splash1)
            {
                // Centres a 512×104 image: on a 1280×720 screen it is drawn at x 384, y 308.
                GUI.DrawTexture(new UnityEngine.Rect(Screen.width / 2 - 256, Screen.height / 2 - 52, 512, 104), Splash1,ScaleMode.StretchToFill, false, 0f);
            }
        }
    }
}
