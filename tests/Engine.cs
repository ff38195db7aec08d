using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

// Shared setup: the start's scenes on a fresh engine, the race, the GUI drawn, a score server.
static class Engine
{
	public static void Load(string scene, Options o = null)
	{
		EngineHost.Reset();
		Scenes.Register(o ?? new Options());
		EngineHost.LoadFirstScene(scene);
	}

	/// <summary>The first track with its race starting after timeToStart (at once by default).</summary>
	public static SyberioRace Race(float timeToStart = 0)
	{
		Load("Track01_Mobile_02");
		EngineHost.Step();
		SyberioRace.Instance.TimeToStart = timeToStart;
		EngineHost.Step(2);
		return SyberioRace.Instance;
	}

	/// <summary>What the start prints for these options.</summary>
	public static string Run(Options o)
	{
		EngineHost.Reset();
		var output = new StringWriter();
		Program.Run(o, output);
		return output.ToString();
	}

	// Drives the car through the checkpoints with these values, along each, then lifts it clear of them.
	public static void Cross(SyberioCar car, params int[] values)
	{
		foreach (int v in values)
		{
			Transform cp = ((SyberioCheckPoint[])UnityEngine.Object.FindObjectsOfType(typeof(SyberioCheckPoint))).First(c => c.CheckPointValue == v).transform;
			car.transform.position = cp.position + Vector3.up * 40;
			EngineHost.Step();
			car.transform.rotation = cp.rotation;
			car.transform.position = cp.position;
			EngineHost.Step();
		}
		car.transform.position += Vector3.up * 40;
		EngineHost.Step();
	}

	public static bool Drew(string text, string kind = null)
	{
		return GUI.Drawn.Any(d => d.text == text && (kind == null || d.kind == kind));
	}

	public static void Click(string text) { GUI.Click(GUI.Drawn.First(d => d.text == text).rect.center); }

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
}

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

	/// <summary>Buffers and gets through the scoreboard until the text the server sends satisfies done.</summary>
	public string Read(Action buffer, Func<string> get, Func<string, bool> done)
	{
		string text = null;
		Engine.Until(() =>
		{
			buffer();
			Engine.Until(() => (text = get()) != "data not ready");
			return done(text);
		});
		return text;
	}

	/// <summary>What the server answers the player ann for this query.</summary>
	public string Ask(string query)
	{
		using (var http = new System.Net.Http.HttpClient())
			return http.GetStringAsync(Board.baseUrl + "?" + query + "&playerName=ann").Result;
	}

	public void Dispose() { Server.Stop(); }
}
