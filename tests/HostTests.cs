using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs the start alone reaches: splash, loading, pause, metrics, login label, profiler, LOD switch, camera fly.
[Collection("engine")]
public class HostTests : System.IDisposable
{
	readonly List<string> log = new List<string>();

	void Start(string scene, Options o = null)
	{
		EngineHost.Reset();
		EngineHost.Log += log.Add;
		Scenes.Register(o ?? new Options());
		EngineHost.LoadFirstScene(scene);
	}

	// The menu sets the lowest quality; EngineHost.Reset leaves quality as it is.
	public void Dispose() { EngineHost.Log -= log.Add; QualitySettings.currentLevel = QualityLevel.Good; }

	static GUIRecord Drawn(string text) { return GUI.Drawn.FirstOrDefault(r => r.text == text); }

	static void Click(GUIRecord r) { GUI.Click(r.rect.center); }

	[Fact]
	public void SplashHoldsThenOpensTheMenu()
	{
		Start("Splash");
		EngineHost.Step(30);
		Assert.Equal("Splash", Application.loadedLevelName);
		Assert.NotNull(Drawn("splash"));
		EngineHost.Step(32);
		Assert.Equal("iOS_Menu_08", Application.loadedLevelName);
	}

	[Fact]
	public void LoadingShowsTheChosenTrackThenLoadsIt()
	{
		Start("Splash");
		GRacerGamePlaySession.Instance.Track = GRacerRace.ETracks.Track02;
		EngineHost.LoadFirstScene("Loading_Mobile");
		EngineHost.Step();
		Assert.NotNull(Drawn("track 2 picture"));
		Assert.NotNull(Drawn("LOADING..."));
		Assert.Equal("Track02_Mobile_02", Application.loadedLevelName);
	}

	[Fact]
	public void PauseStopsTimeAndContinueResumes()
	{
		Start("Track01_Mobile_02");
		EngineHost.Step(5);
		Input.SetAxis("InGamePause_Android", 1);
		EngineHost.Step();
		Input.SetAxis("InGamePause_Android", 0);
		Assert.True(SyberioGameSession.Instance.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(Object.FindObjectOfType(typeof(PauseMenu)));
		EngineHost.Step();
		Click(Drawn("continue"));
		EngineHost.Step(2);
		Assert.False(SyberioGameSession.Instance.IsPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Object.FindObjectOfType(typeof(PauseMenu)));
	}

	[Fact]
	public void MenuStartLogsTheLaunchMetric()
	{
		Start("iOS_Menu_08");
		EngineHost.Step(2);
		Assert.Contains("FlurryAgent.logEvent(GameLaunched)", log);
	}

	[Fact]
	public void LoginLabelShowsTheUserName()
	{
		Start("iOS_Menu_08", new Options { User = "ada" });
		EngineHost.Step(2);
		Assert.Equal("ada", GameObject.Find("LoginLabel").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void ProfilerPrintsTheFrameTreeEverySecond()
	{
		EngineHost.Reset();
		var output = new StringWriter();
		Program.Run(new Options { Profile = true, Frames = 40 }, output);
		string text = output.ToString();
		Assert.Contains("] frame: t", text);
		Assert.Contains("] \tSplash: t", text);
	}

	[Fact]
	public void CarBodySwitchesLevelOfDetailWithCameraDistance()
	{
		Start("Track01_Mobile_02");
		EngineHost.Step(3);
		SyberioCar car = SyberioRace.Instance.Cars.First(c => !c.IsPlayerCar);
		SyberioLODHandler lod = car.GetComponent<SyberioLODHandler>();
		Assert.Equal(0, lod.CurrentLODIndex);
		car.transform.position += new Vector3(0, 0, 100);
		EngineHost.Step(20);
		Assert.Equal(1, lod.CurrentLODIndex);
		Assert.False(lod.LODs[0].renderer.enabled);
		Assert.True(lod.LODs[1].renderer.enabled);
	}

	[Fact]
	public void FlyCameraMovesOnItsButtonsAndTurnsOnDrags()
	{
		Start("Track01_Mobile_02", new Options { FlyCam = true });
		EngineHost.Step(2);
		Transform fly = GameObject.Find("FlyCamera").transform;
		Vector3 before = fly.position;
		Click(Drawn("forward"));
		EngineHost.Step(2);
		Assert.Equal(before.z + 1f, fly.position.z, 3);
		Quaternion turned = fly.rotation;
		Input.SetTouches(new Touch { position = new Vector2(500, 300), deltaPosition = new Vector2(30, 0), phase = TouchPhase.Moved });
		EngineHost.Step();
		Input.SetTouches();
		Assert.NotEqual(turned, fly.rotation);
	}
}
