/*
 * Tests for the menu scenes and the leaderboard and achievements screens. Each test drives a
 * loaded scene frame by frame through EngineHost, sets keys, axes and mouse targets through Input,
 * and checks the GUI draw records or scene objects. The small helpers give each press a fixed
 * rhythm: one frame held, then released, then two frames for the menu to react. Tests that open
 * the menu reset the static Menu2DInt first, because static state carries over between tests in
 * the shared "engine" collection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Engine;

[Collection("engine")]
public class MenuTests
{
	/// <summary>
	/// Returns the text of every GUI draw record of the given kind, in draw order, so order checks
	/// in the tests follow screen order.
	/// </summary>
	static string[] Texts(string kind)
	{
		return GUI.Drawn.Where(d => d.kind == kind).Select(d => d.text).ToArray();
	}

	[Fact]
	public void LeaderboardShowsTheServersRowsWithWholeNamesAndSwitchesBoards()
	{
		using (ScoreScene s = new ScoreScene())
		{
			// The first score is posted as the scene's starting user. The next two are posted
			// after As switches to another name.
			s.Board.addToLeaderBoard(1, 80.5f);
			s.As("bob");
			s.Board.addToLeaderBoard(1, 75.25f);
			s.As("cy lee");
			s.Board.addToLeaderBoard(1, 90f);
			// Read buffers the board, then polls getLeaderBoard until the text names both the
			// first and the last user, so the menu later sees all three rows.
			s.Read(() => s.Board.bufferLeaderBoard(1), s.Board.getLeaderBoard, t => t.Contains("ann") && t.Contains("cy lee"));
			SyberioMenuLeaderboard menu = new GameObject("leaderboard").AddComponent<SyberioMenuLeaderboard>();
			EngineHost.Step();
			menu.enable();
			// The rows arrive asynchronously, so this waits until the first label shows up before
			// checking the whole list.
			Assert.True(Until(() => Texts("Label").Contains("ann")));
			// Rows sort by ascending time, and seconds are shown as minutes:seconds:hundredths.
			// 75.25 becomes 01:15:25, 80.5 becomes 01:20:50 and 90 becomes 01:30:00.
			Assert.Equal(new[] { "1)", "bob", "01:15:25", "2)", "ann", "01:20:50", "3)", "cy lee", "01:30:00" }, Texts("Label"));
			Assert.True(Drew("10 BEST TIMES - CITY", "Button"));

			EngineHost.Step(16); // past the half-second guard between board changes
			Input.SetKey(KeyCode.RightArrow, true);
			EngineHost.Step();
			Input.SetKey(KeyCode.RightArrow, false);
			Assert.True(Drew("10 TOP RACERS", "Button"));
			// The racers board draws no rows here.
			Assert.Empty(Texts("Label"));
		}
	}

	[Fact]
	public void AchievementsScreenListsEveryPossibleAchievementAndMarksTheEarned()
	{
		using (ScoreScene s = new ScoreScene())
		{
			s.Board.addAchievement("Race Gold Trophy (Track 1)");
			// Achievement data also loads asynchronously. The menu is created only once the earned
			// entry can be read back.
			s.Read(s.Board.bufferAchievements, s.Board.getAchievements, t => t.StartsWith("Race Gold"));
			SyberioMenuAchievements menu = new GameObject("achievements").AddComponent<SyberioMenuAchievements>();
			menu.colourIcons = new List<Texture> { new Texture2D(1, 1) { name = "colour" } };
			menu.grayIcons = new List<Texture> { new Texture2D(1, 1) { name = "gray" } };
			EngineHost.Step();
			menu.enable();
			Assert.True(Until(() => Texts("Label").Contains("Race Platinum Trophy") && Drew("colour", "DrawTexture")));
			string[] names = { "Race Complete", "Race 1st Place", "Race Gold Trophy (Track 1)", "Race Gold Trophy (Track 2)", "Flawless", "Passive", "Aggressive", "Race Platinum Trophy" };
			// Labels alternate between name and description, so the even positions hold the eight
			// names in display order.
			Assert.Equal(names, Texts("Label").Where((t, i) => i % 2 == 0));
			Assert.Contains("beat the gold time on track 1", Texts("Label"));
			string[] icons = Texts("DrawTexture");
			// Only the third achievement, the one earned above, gets the colour icon. Every other
			// one is drawn gray.
			Assert.Equal(new[] { "gray", "gray", "colour", "gray", "gray", "gray", "gray", "gray" }, icons);
		}
	}

	/// <summary>
	/// Clicks whatever object is named, by pointing the mouse at it, holding button 0 for one
	/// frame, then stepping two more frames so the menu can act on the release.
	/// </summary>
	static void Press(string button)
	{
		EngineHost.MouseTarget = GameObject.Find(button);
		Input.SetMouseButton(0, true);
		EngineHost.Step();
		Input.SetMouseButton(0, false);
		EngineHost.Step(2);
	}

	[Fact]
	public void LeaderboardsAndAchievementsButtonsOpenTheirScreensUntilBack()
	{
		using (ScoreScene s = new ScoreScene("iOS_Menu_08"))
		{
			// Menu2DInt is static and keeps its value from earlier tests. It is zeroed so the main
			// menu is the active screen.
			SyberioMenu2D.Menu2DInt = 0;
			EngineHost.Step(2);
			Press("buttonLeaderboards");
			Assert.True(Drew("LEADERBOARDS", "Box"));
			Press("btnBack");
			Assert.False(Drew("LEADERBOARDS", "Box"));
			Press("buttonAchievements");
			Assert.True(Drew("ACHIEVEMENTS", "Button"));
			Press("btnBack");
			Assert.False(Drew("ACHIEVEMENTS", "Button"));
		}
	}

	static void Menu()
	{
		Load("iOS_Menu_08");
		SyberioMenu2D.Menu2DInt = 0;   // static, left over from earlier tests
		EngineHost.Step(2);
	}

	/// <summary>
	/// Holds a key for exactly one frame, then allows two frames for the menu to respond, the same
	/// rhythm Press uses.
	/// </summary>
	static void Key(KeyCode key)
	{
		Input.SetKey(key, true);
		EngineHost.Step();
		Input.SetKey(key, false);
		EngineHost.Step(2);
	}

	static AudioSource Music() { return GameObject.Find("Menu").GetComponent<SyberioAudioSource>().AudioSource; }

	static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }

	[Fact]
	public void MainMenuPlaysMusicAndKeysAndMouseMoveTheHighlightAndPressButtons()
	{
		Menu();
		SyberioMainMenuKeyController keys = Object.FindObjectOfType(typeof(SyberioMainMenuKeyController)) as SyberioMainMenuKeyController;
		Assert.True(Music().isPlaying);
		// Menu music plays at a tenth of the music volume from the audio manager.
		Assert.Equal(0.1f * SyberioAudioManager.Instance.MusicVolume, Music().volume, 4);
		Key(KeyCode.DownArrow);
		Assert.Equal(1, keys.currentButton);
		Key(KeyCode.Return);
		// Return opens the screen at the highlighted index, so the second button, index 1, sets
		// Menu2DInt to 1.
		Assert.Equal(1, SyberioMenu2D.Menu2DInt);
		Press("buttonHelp");
		// A mouse press also moves the keyboard highlight. The help button is index 2, so both
		// values become 2.
		Assert.Equal(2, keys.currentButton);
		Assert.Equal(2, SyberioMenu2D.Menu2DInt);
		Assert.True(Drew("controls", "Box"));
	}

	[Fact]
	public void HeldThrottleBackLeavesOneViewAtATime()
	{
		Menu();
		// The first Return opens the track choice. The second confirms the track and opens car
		// selection.
		Key(KeyCode.Return);
		Key(KeyCode.Return);
		Assert.Equal(SyberioMenuMainHandler.Menu_SingleRaceCarSelection, SyberioMenuMainHandler.CurrentView);
		Input.SetAxis("Throttle_Android", -1);
		// The throttle is held back for three frames, but the view moves back only one step, to
		// the track choice, rather than once per frame.
		EngineHost.Step(3);
		Input.SetAxis("Throttle_Android", 0);
		Assert.Equal(SyberioMenuMainHandler.Menu_ChooseTrackTrack, SyberioMenuMainHandler.CurrentView);
	}

	[Fact]
	public void TrackChoiceShowsEachTrackWithItsGoldTimeAndKeepsTheChosen()
	{
		Menu();
		Key(KeyCode.Return);
		Assert.True(GameObject.Find("TextTrack1").renderer.enabled && !GameObject.Find("TextTrack2").renderer.enabled);
		Assert.Equal("02:00:00", Text("goldTime"));
		Key(KeyCode.RightArrow);
		Assert.True(GameObject.Find("TextTrack2").renderer.enabled && !GameObject.Find("TextTrack1").renderer.enabled);
		Assert.Equal("02:15:00", Text("goldTime"));
		Key(KeyCode.Return);
		// Moving right to the second track and confirming stores Track02 in the gameplay session.
		Assert.Equal(GRacerRace.ETracks.Track02, GRacerGamePlaySession.Instance.Track);
	}

	[Fact]
	public void CarViewCyclesSkinsShowsRaceOnlyForItsCarAndStartsTheRaceWithCarAndSkin()
	{
		Menu();
		Key(KeyCode.Return);
		Key(KeyCode.Return);
		Renderer race = GameObject.Find("btnRace").renderer;
		// On the car view, down arrow cycles the skin. The first cycle gives DARK GRAY.
		Key(KeyCode.DownArrow);
		Assert.Equal("DARK GRAY", Text("skinName"));
		Assert.True(race.enabled);
		Key(KeyCode.RightArrow);
		// The race button is shown only for the first car. Moving to the next car hides it, and
		// moving back shows it again.
		Assert.False(race.enabled);
		Key(KeyCode.LeftArrow);
		Assert.True(race.enabled);
		Input.SetKey(KeyCode.Return, true);
		EngineHost.Step();
		Input.SetKey(KeyCode.Return, false);
		// Confirming switches to the loading level straight away. The race level comes later, so
		// the test waits until the player car exists.
		Assert.Equal("Loading_Mobile", Application.loadedLevelName);
		Assert.True(Until(() => SyberioRace.Instance != null && SyberioRace.Instance.PlayerCar != null));
		Assert.Equal("Track01_Mobile_02", Application.loadedLevelName);
		SyberioCar player = SyberioRace.Instance.PlayerCar;
		Assert.StartsWith("AstonMartin_Mobile", player.name);
		// The chosen skin carries over into the race as the material on the car's first skin
		// renderer.
		Assert.Equal("DARK GRAY", player.GetComponent<SyberioSkinHelper>().Renderers[0].sharedMaterial.name);
	}

	[Fact]
	public void OptionsChangeTheMusicVolumeBackRestoresConfirmKeepsAndLowQualityHidesHighGraphics()
	{
		Menu();
		// The high backdrop stays hidden at the quality level the tests run with.
		Assert.False(GameObject.Find("MenuBackdropHigh").renderer.enabled);
		float before = Music().volume;
		Press("buttonOptions");
		Key(KeyCode.LeftArrow);
		// Each left arrow press in options lowers the music by 0.01. Escape undoes the change,
		// while Return keeps it and goes back to the main menu.
		Assert.Equal(before - 0.01f, Music().volume, 4);
		Key(KeyCode.Escape);
		Assert.Equal(before, Music().volume, 4);
		Press("buttonOptions");
		Key(KeyCode.LeftArrow);
		Key(KeyCode.Return);
		Assert.Equal(0, SyberioMenu2D.Menu2DInt);
		Assert.Equal(before - 0.01f, Music().volume, 4);
	}

	[Fact]
	public void OptionsVolumeReachesASourceWhoseOwnVolumeWasNeverSet()
	{
		Menu();
		SyberioAudioSource source = new GameObject("sound").AddComponent<SyberioAudioSource>();
		source.Category = SyberioAudioManager.EAudioCategories.Music;
		source.AudioSource = source.gameObject.AddComponent<AudioSource>();
		Press("buttonOptions");
		Key(KeyCode.LeftArrow);
		// A source whose volume was never set still picks up the changed level, and at the full
		// music volume rather than the menu's tenth.
		Assert.Equal(SyberioAudioManager.Instance.MusicVolume, source.AudioSource.volume, 4);
	}

	[Fact]
	public void HelpShowsTheControlsThenThePowerUps()
	{
		Menu();
		// The help button is third, so two down presses reach it.
		Key(KeyCode.DownArrow);
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Assert.True(Drew("accelerate") && !Drew("boost - a short burst of speed"));
		// Inside help, down arrow turns from the controls page to the power-ups page, and only one
		// page is drawn at a time.
		Key(KeyCode.DownArrow);
		Assert.True(Drew("boost - a short burst of speed") && !Drew("accelerate"));
	}

	[Fact]
	public void AboutDrawsTheCredits()
	{
		Menu();
		Press("buttonAbout");
		Assert.True(Drew("CREDITS"));
		Assert.True(Drew("Avery Stone") && Drew("QA Lead:"));
	}
}
