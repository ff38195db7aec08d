/*
 * The tests start scenes through Load, Run and EngineHost.LoadFirstScene, advance frames with
 * EngineHost.Step, and drive the GUI with Click and mouse moves. They then check which level is
 * loaded, which labels Drew and GUI.Drawn report, what the log shows and the state of components.
 * Log lines are matched after their "] " prefix. The shared xUnit collection keeps these tests
 * from running at the same time as the car tests, since all of them change the same static engine
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;
using static Engine;

// The jobs the start alone reaches: splash, loading, pause, metrics, login label, profiler, LOD switch, camera fly.
[Collection("engine")]
public class HostTests
{
	[Fact]
	public void SplashHoldsThenOpensTheMenu()
	{
		Load("Splash");
		EngineHost.Step(30);
		// Still on the splash after 30 frames, but on the menu after 62, so the switch happens
		// somewhere in frames 31 to 62.
		Assert.Equal("Splash", Application.loadedLevelName);
		Assert.True(Drew("splash"));
		EngineHost.Step(32);
		Assert.Equal("iOS_Menu_08", Application.loadedLevelName);
	}

	[Fact]
	public void LoadingShowsTheChosenTrackThenLoadsIt()
	{
		Load("Splash");
		// The track is chosen before the loading scene starts, since that scene has to show and
		// then load it.
		GRacerGamePlaySession.Instance.Track = GRacerRace.ETracks.Track02;
		EngineHost.LoadFirstScene("Loading_Mobile");
		EngineHost.Step();
		Assert.True(Drew("track 2 picture"));
		Assert.True(Drew("LOADING..."));
		// After the single step the picture and text have been drawn and the next level is already
		// loaded.
		Assert.Equal("Track02_Mobile_02", Application.loadedLevelName);
	}

	// The first track, paused by the pause axis.
	static void Pause()
	{
		Load("Track01_Mobile_02");
		EngineHost.Step(5);
		// The axis is held for one step and then released.
		Input.SetAxis("InGamePause_Android", 1);
		EngineHost.Step();
		Input.SetAxis("InGamePause_Android", 0);
	}

	[Fact]
	public void PauseStopsTimeAndContinueResumes()
	{
		Pause();
		Assert.True(SyberioGameSession.Instance.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(Object.FindObjectOfType(typeof(PauseMenu)));
		EngineHost.Step();
		Click("continue");
		EngineHost.Step(2);
		Assert.False(SyberioGameSession.Instance.IsPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Object.FindObjectOfType(typeof(PauseMenu)));
	}

	static void Hover(string text)
	{
		// First throws if no label with that text was drawn, so the text must appear on screen
		// first.
		Rect r = GUI.Drawn.First(d => d.text == text).rect;
		// GUI rects count y down from the top and mouse y counts up from the bottom. For example,
		// on a 768-pixel screen a label centred at y 100 gives mouse y 668.
		Input.SetMousePosition(new Vector3(r.center.x, Screen.height - r.center.y, 0));
		EngineHost.Step();
	}

	[Fact]
	public void PauseToolbarTakesTheKeysBackAfterTheMouseLeftAVolumeRow()
	{
		Pause();
		EngineHost.Step();
		float music = SyberioAudioManager.Instance.MusicVolume;
		Hover("options");
		Hover("music volume");
		Hover("help");
		// The mouse is parked at the corner, away from every row, before the key is pressed.
		Input.SetMousePosition(Vector3.zero);
		EngineHost.Step();
		Input.SetKey(KeyCode.LeftArrow, true);
		EngineHost.Step();
		Input.SetKey(KeyCode.LeftArrow, false);
		// With the mouse gone from the music volume row, LeftArrow must move the toolbar, not the
		// music volume.
		Assert.Equal(music, SyberioAudioManager.Instance.MusicVolume);
		Assert.False(Drew("controls"));   // the toolbar moved from help to quit
	}

	[Fact]
	public void MenuStartLogsTheLaunchMetric()
	{
		Assert.Contains("] FlurryAgent.logEvent(GameLaunched)", Run(new Options { Scene = "iOS_Menu_08", Frames = 2 }));
	}

	[Fact]
	public void LoginLabelShowsTheUserName()
	{
		Load("iOS_Menu_08", new Options { User = "ada" });
		EngineHost.Step(2);
		Assert.Equal("ada", GameObject.Find("LoginLabel").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void ProfilerPrintsTheFrameTreeEverySecond()
	{
		string text = Run(new Options { Profile = true, Frames = 40 });
		Assert.Contains("] frame: t", text);
		Assert.Contains("] \tSplash: t", text);
	}

	[Fact]
	public void ProfilerGivesANestedNodeItsShareOfTheTreeAndOfItsParent()
	{
		Load("Splash", new Options { Profile = true });
		// The sleeps make race last at least 90 ms, car at least 60 ms and wheel at least 30 ms,
		// each nested in the one before.
		using (new SyberioProfileMarker("race", false))
		{
			Thread.Sleep(30);
			using (new SyberioProfileMarker("car", false))
			{
				Thread.Sleep(30);
				using (new SyberioProfileMarker("wheel", false)) Thread.Sleep(30);
			}
		}
		var log = new List<string>();
		EngineHost.Log += log.Add;
		EngineHost.Step(30);
		// Unsubscribing keeps output from later tests out of this list.
		EngineHost.Log -= log.Add;
		string text = string.Join("\n", log);
		double[] car = Shares(text, "\tcar"), wheel = Shares(text, "\t\twheel");
		// wheel's share of the tree (t) is its share of car (p) times car's share of the tree
		double expected = wheel[1] * car[0] / 100;
		// The ±0.1 allows for the rounding of the printed percentages. For example, car at t60%
		// and wheel at p50% give an expected t of 30 ± 0.1.
		Assert.InRange(wheel[0], expected - 0.1, expected + 0.1);
	}

	// A profiler line's t% and p%.
	static double[] Shares(string text, string node)
	{
		// The node text goes into the pattern as it is, and only the first matching line is used.
		// double.Parse follows the current culture, and a line that does not match leaves empty
		// groups, so Parse throws.
		Match m = Regex.Match(text, node + @": t([\d.,]+)% p([\d.,]+)%");
		return new[] { double.Parse(m.Groups[1].Value), double.Parse(m.Groups[2].Value) };
	}

	[Fact]
	public void CarBodySwitchesLevelOfDetailWithCameraDistance()
	{
		Load("Track01_Mobile_02");
		EngineHost.Step(3);
		SyberioCar car = SyberioRace.Instance.Cars.First(c => !c.IsPlayerCar);
		SyberioLODHandler lod = car.GetComponent<SyberioLODHandler>();
		Assert.Equal(0, lod.CurrentLODIndex);
		// Moving the car 100 units away along z is what must switch the handler to LOD 1, with
		// only that level's renderer left on.
		car.transform.position += new Vector3(0, 0, 100);
		EngineHost.Step(20);
		Assert.Equal(1, lod.CurrentLODIndex);
		Assert.False(lod.LODs[0].renderer.enabled);
		Assert.True(lod.LODs[1].renderer.enabled);
	}

	[Fact]
	public void FlyCameraMovesOnItsButtonsAndTurnsOnDrags()
	{
		Load("Track01_Mobile_02", new Options { FlyCam = true });
		EngineHost.Step(2);
		Transform fly = GameObject.Find("FlyCamera").transform;
		Vector3 before = fly.position;
		Click("forward");
		EngineHost.Step(2);
		// Compared to three decimals: one click on the forward button moves the camera exactly one
		// unit along world z.
		Assert.Equal(before.z + 1f, fly.position.z, 3);
		Quaternion turned = fly.rotation;
		Input.SetTouches(new Touch { position = new Vector2(500, 300), deltaPosition = new Vector2(30, 0), phase = TouchPhase.Moved });
		EngineHost.Step();
		// The touches are cleared right away, so later steps do not keep turning the camera.
		Input.SetTouches();
		Assert.NotEqual(turned, fly.rotation);
	}
}
