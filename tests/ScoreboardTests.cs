using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>A scene with the login and the scoreboard pointed at a score server started on 127.0.0.1.</summary>
public class ScoreScene : IDisposable
{
	public readonly ScoreServer Server = new ScoreServer();
	public readonly SyberioLogin Login;
	public readonly SyberioSQLScoreboard Board;

	/// <summary>An empty scene of its own, or one of the start's scenes (with its login and scoreboard).</summary>
	public ScoreScene(string hostScene = null)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Server.Start(port);
		EngineHost.Reset();
		Scenes.Register(new Options { Port = port, User = "ann" });
		EngineHost.RegisterScene("Scores", () => { });
		EngineHost.LoadFirstScene(hostScene ?? "Scores");
		Login = UnityEngine.Object.FindObjectOfType(typeof(SyberioLogin)) as SyberioLogin ?? new GameObject("login").AddComponent<SyberioLogin>();
		Board = UnityEngine.Object.FindObjectOfType(typeof(SyberioSQLScoreboard)) as SyberioSQLScoreboard ?? new GameObject("scoreboard").AddComponent<SyberioSQLScoreboard>();
		Board.baseUrl = "http://127.0.0.1:" + port + "/scores.php";
		As("ann");
	}

	/// <summary>Logs in as the player; the scoreboard reads the login in its Update.</summary>
	public void As(string user)
	{
		Login.user = user;
		Login.pass = user + "-key";
		EngineHost.Step();
	}

	public static bool Until(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		bool met;
		while (!(met = done()) && DateTime.Now < end)
		{
			EngineHost.Step();
			Thread.Sleep(5);
		}
		return met;
	}

	/// <summary>Buffers and gets through the scoreboard until the text the server sends satisfies done.</summary>
	public string Read(Action buffer, Func<string> get, Func<string, bool> done)
	{
		string text = null;
		Until(() =>
		{
			buffer();
			Until(() => (text = get()) != "data not ready");
			return done(text);
		});
		return text;
	}

	public void Dispose() { Server.Stop(); }
}

[Collection("engine")]
public class ScoreboardTests
{
	[Fact]
	public void DebugConsoleButtonsAddBufferAndGet()
	{
		using (ScoreScene s = new ScoreScene())
		{
			s.Board.showDebugConsole = true;
			GUI.Click(new Vector2(85, 215)); // "Add value to leaderboard": board 1, 100
			EngineHost.Step();
			Assert.True(ScoreScene.Until(() =>
			{
				GUI.Click(new Vector2(150, 25)); // "Buffer Leaderboard number :1"
				EngineHost.Step();
				ScoreScene.Until(() => s.Board.LeaderboardDataReady());
				GUI.Click(new Vector2(150, 65)); // "Get Leaderboard data1"
				EngineHost.Step(2);
				return GUI.Drawn.Any(d => d.kind == "Box" && d.text == "1 ann 100");
			}));
		}
	}

	[Fact]
	public void TimesRankLowestFirstAndPowerUpsAccumulateHighestFirst()
	{
		using (ScoreScene s = new ScoreScene())
		{
			s.Board.addToLeaderBoard(2, 80.5f);
			s.Board.accumulateInLeaderBoard(3, 2);
			s.Board.accumulateInLeaderBoard(3, 3);
			s.As("bob");
			s.Board.addToLeaderBoard(2, 75.25f);
			s.Board.accumulateInLeaderBoard(3, 4);
			Assert.Equal("1 bob 75.25\n2 ann 80.5", s.Read(() => s.Board.bufferLeaderBoard(2), s.Board.getLeaderBoard, t => t.Contains("ann")));
			Assert.Equal("1 ann 5\n2 bob 4", s.Read(() => s.Board.bufferLeaderBoard(3), s.Board.getLeaderBoard, t => t.Contains("ann 5") && t.Contains("bob")));
		}
	}

	[Fact]
	public void EarnedAchievementShowsOnTheHudAndReachesTheServer()
	{
		using (ScoreScene s = new ScoreScene("Track01_Mobile_02"))
		{
			EngineHost.Step(2); // the scoreboard finds the HUD
			s.Board.addAchievement("Flawless", new Texture2D(64, 64) { name = "flawless icon" });
			EngineHost.Step();
			Assert.Contains(GUI.Drawn, d => d.text == "achievement");
			Assert.Contains(GUI.Drawn, d => d.kind == "Label" && d.text == "Flawless");
			Assert.Contains(GUI.Drawn, d => d.kind == "DrawTexture" && d.text == "flawless icon");
			string earned = s.Read(s.Board.bufferAchievements, s.Board.getAchievements, t => t.Length > 0);
			Assert.Matches(@"^Flawless \d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", earned);
		}
	}
}
