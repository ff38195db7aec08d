// The start: plays the engine's part for the game scripts. It builds the scenes (Scenes.cs), feeds timed
// input, steps frames and prints the log, the scene loads and, when asked, what the screen holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The run's settings as read from the command line. Every field keeps the default shown here
/// unless its option is given.
/// </summary>
public sealed class Options
{
	public string Scene = "Splash";
	public int Frames = 300;
	public int Port = 8765;
	public string User = "player";
	public string Resources = ".";
	/// <summary>
	/// All of these start false and become true only when their option is present. None of these
	/// options takes a value.
	/// </summary>
	public bool Ai, Profile, Demo, FlyCam, Train, Console;
	/// <summary>
	/// The trace period in frames. Zero, the default, turns the race trace off, because Frames only
	/// prints when Trace &gt; 0.
	/// </summary>
	public int Trace;
	/// <summary>
	/// The raw "F CMD" lines in the order they were given. --at and --script can be mixed and
	/// repeated, and InputScript parses them later.
	/// </summary>
	public List<string> Script = new List<string>();
	/// <summary>
	/// The frame numbers after which Frames prints Screen. Repeated or duplicate numbers collapse
	/// in the set.
	/// </summary>
	public HashSet<int> Screens = new HashSet<int>();

	public const string Usage = @"usage: dotnet run --project example -- [options]
  --scene NAME      first scene (Splash, iOS_Menu_08, Loading, Loading_Mobile, Track01_Mobile_02, Track02_Mobile_02)
  --frames N        frames to run (default 300, 1/30 s each)
  --at ""F CMD""      input at frame F (repeatable); --script FILE reads such lines (# comments)
  --screen F,F..    print what the screen holds after those frames
  --trace N         print the race (cars, positions, laps) every N frames
  --ai              the player's car drives itself (SyberioCar.SetAiEnabled)
  --profile         wrap frames in SyberioProfileMarker, SyberioProfilerComponent in each scene
  --train           put a SyberioCarTrainer in the track scenes (AI training)
  --flycam          put a SyberioButtonCameraFly camera in the track scenes
  --demo            demo build (SyberioMenuHelpAndSetup.isDemoVersion)
  --console         the scoreboard's debug console (SyberioSQLScoreboard.showDebugConsole)
  --port P          score server on 127.0.0.1:P (default 8765); --user NAME (default player)
  --resources DIR   folder of text resources, e.g. SyberioCarTrainer.best.xml (default .)
commands (CMD): key K (KeyCode names: Return, Escape, UpArrow, C ...) | axis NAME V | button NAME
  mouse OBJECT (press on a named object) | hover [OBJECT] | click X Y (GUI point, top-left origin)
  touch X Y [N] | touch OBJECT [N] | drag X Y DX DY [N] (touch moving DX,DY a frame) | pad X Y [N] (second
  touch surface) | tilt X Y Z | flip (turns the player's car onto its roof, as a crash would: roof on the ground)
  touch points are screen pixels, bottom-left origin; held N frames (default 1), then ended";

	/// <summary>
	/// Reads args left to right in one pass. Any failure ends parsing: an unknown option, a missing
	/// value (the array index overruns), a bad number (int.Parse throws) or --help. Main turns
	/// every such exception into the usage text and exit code 2.
	/// </summary>
	public static Options Parse(string[] args)
	{
		var o = new Options();
		for (int i = 0; i < args.Length; i++)
		{
			string a = args[i];
			// Advances the shared loop index, so an option's value is consumed here and the for
			// loop skips past it.
			Func<string> next = () => args[++i];
			switch (a)
			{
				case "--help": throw new ArgumentException("");
				case "--scene": o.Scene = next(); break;
				case "--frames": o.Frames = int.Parse(next()); break;
				case "--at": o.Script.Add(next()); break;
				// Whole lines are added as they are. Comment stripping and blank-line skipping
				// happen in InputScript.
				case "--script": o.Script.AddRange(File.ReadAllLines(next())); break;
				// "--screen 60,120" adds 60 and 120. A stray space or an empty item makes
				// int.Parse throw.
				case "--screen": foreach (string s in next().Split(',')) o.Screens.Add(int.Parse(s)); break;
				case "--trace": o.Trace = int.Parse(next()); break;
				case "--ai": o.Ai = true; break;
				case "--profile": o.Profile = true; break;
				case "--train": o.Train = true; break;
				case "--flycam": o.FlyCam = true; break;
				case "--demo": o.Demo = true; break;
				case "--console": o.Console = true; break;
				case "--port": o.Port = int.Parse(next()); break;
				case "--user": o.User = next(); break;
				case "--resources": o.Resources = next(); break;
				default: throw new ArgumentException("unknown option " + a);
			}
		}
		return o;
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		Options o;
		// Only parsing sits inside the try. Exceptions thrown while the run is going are not
		// caught here.
		try { o = Options.Parse(args); }
		catch (Exception e) { Console.Error.WriteLine((e.Message + "\n" + Options.Usage).Trim()); return 2; }
		Run(o, Console.Out);
		return 0;
	}

	/// <summary>
	/// Parses with the invariant culture, so "0.5" reads the same whatever the machine's locale.
	/// </summary>
	public static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>
	/// Routes the host's log and scene-load events to the writer, each line prefixed with the
	/// current frame count. The finally block unsubscribes even when a frame throws, so a later Run
	/// with another writer does not print every line twice.
	/// </summary>
	public static void Run(Options o, TextWriter w)
	{
		// Set before any scene is built, so scripts that read text resources during loading see
		// the chosen folder.
		EngineHost.ResourcesFolder = o.Resources;
		Action<string> log = line => w.WriteLine("[" + EngineHost.FrameCount + "] " + line);
		Action<string> loaded = name => w.WriteLine("[" + EngineHost.FrameCount + "] == scene " + name + " (level " + Application.loadedLevel + ")");
		EngineHost.Log += log;
		EngineHost.SceneLoaded += loaded;
		try { Frames(o, w); }
		finally { EngineHost.Log -= log; EngineHost.SceneLoaded -= loaded; }
	}

	/// <summary>
	/// Registration must come before LoadFirstScene, because the scene name is looked up among the
	/// registered builders. Each iteration applies the input for the current frame count, steps
	/// once, optionally hands the car to the AI, then prints. The loop stops early when a script
	/// asks to quit.
	/// </summary>
	static void Frames(Options o, TextWriter w)
	{
		Scenes.Register(o);
		var input = new InputScript(o.Script);
		EngineHost.LoadFirstScene(o.Scene);
		for (int i = 0; i < o.Frames && !EngineHost.QuitRequested; i++)
		{
			input.Apply(EngineHost.FrameCount);
			if (o.Profile)
			{
				// The frame marker wraps the scene-name marker. Both are disposed after Step,
				// inner first.
				using (new SyberioProfileMarker("frame", false))
				using (new SyberioProfileMarker(Application.loadedLevelName, false))
					EngineHost.Step();
			}
			else EngineHost.Step();
			// Checked after every step, because the player's car only exists once a track's race
			// has spawned it.
			if (o.Ai) DriveSelf();
			int f = EngineHost.FrameCount;
			// Screen already ends with Race, so trace output is skipped on screen frames. With
			// --trace 30 --screen 60, frames 30 and 90 print the race and frame 60 prints the
			// screen only.
			if (o.Screens.Contains(f)) w.Write(Screen(f));
			else if (o.Trace > 0 && f % o.Trace == 0) w.Write(Race());
		}
	}

	// Hands the player's car to its own AI once the race has given it the human input.
	static void DriveSelf()
	{
		// In the splash, menu and loading scenes there is no race or player car, so nothing
		// happens.
		if (!SyberioRace.InstanceExists || null == SyberioRace.Instance.PlayerCar) return;
		SyberioCar car = SyberioRace.Instance.PlayerCar;
		SyberioCarInputHuman human = car.GetComponent<SyberioCarInputHuman>();
		// Acts only while the human input component exists and is enabled.
		if (human && human.enabled) car.SetAiEnabled(true);
	}

	/// <summary>The GUI drawn in the last pass, the visible objects (with TextMesh text), cameras, sounds and the race.</summary>
	public static string Screen(int frame)
	{
		var sb = new StringBuilder();
		sb.AppendLine("-- screen after frame " + frame + ": " + Application.loadedLevelName);
		foreach (GUIRecord r in GUI.Drawn) sb.AppendLine("   gui " + r);
		var visible = new List<string>();
		// Lists every renderer that is enabled and whose object and all of its parents are active.
		foreach (Renderer r in (Renderer[])UnityEngine.Object.FindObjectsOfType(typeof(Renderer)))
		{
			if (!r.enabled || !ActiveInHierarchy(r.gameObject)) continue;
			TextMesh t = r.GetComponent<TextMesh>();
			// A text mesh also shows its text in quotes, so menu labels and readouts can be read.
			visible.Add(t ? r.name + " \"" + t.text + "\"" : r.name);
		}
		// Repeated names are grouped in order of first appearance: three renderers called
		// "Barrier" print once as "Barrier x3".
		sb.AppendLine("   visible: " + string.Join(", ", visible.GroupBy(v => v).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)));
		foreach (Camera c in (Camera[])UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
			sb.AppendLine("   camera " + c.name + " at " + c.transform.position + " looking " + c.transform.forward);
		// Lists a source when it is playing, or when it is a music source holding a clip even
		// though it is stopped. A source without a clip prints as "one shot".
		foreach (SyberioAudioSource s in (SyberioAudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(SyberioAudioSource)))
			if (s.AudioSource && (s.AudioSource.isPlaying || (s.AudioSource.clip && s.Category == SyberioAudioManager.EAudioCategories.Music)))
				sb.AppendLine("   sound " + s.name + " " + s.Category + " \"" + (s.AudioSource.clip ? s.AudioSource.clip.name : "one shot") + "\" volume "
					+ s.AudioSource.volume.ToString("0.###", CultureInfo.InvariantCulture) + (s.AudioSource.isPlaying ? " playing" : ""));
		SyberioSkidmarks skid = (SyberioSkidmarks)UnityEngine.Object.FindObjectOfType(typeof(SyberioSkidmarks));
		// Each skid quad uses four vertices, so 40 vertices print as 10 quads.
		if (skid)
			sb.AppendLine("   skid marks: " + skid.GetComponent<MeshFilter>().mesh.vertexCount / 4 + " quads; contact particles: " + skid.DefaultContactParticleSystem.particleEmitter.particleCount);
		sb.Append(Race());
		return sb.ToString();
	}

	/// <summary>
	/// Walks from the object up to the root. A single inactive ancestor hides the object.
	/// </summary>
	static bool ActiveInHierarchy(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
			if (!t.gameObject.active) return false;
		return true;
	}

	/// <summary>One line per car of the race: position, lap, next checkpoint, speed, input, finish time.</summary>
	public static string Race()
	{
		// Returns an empty string outside a race, so callers can append the result without a
		// check.
		if (!SyberioRace.InstanceExists || null == SyberioRace.Instance.Cars) return "";
		SyberioRace race = SyberioRace.Instance;
		var sb = new StringBuilder();
		sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "   race t={0:0.0}s started={1} time={2:0.00}", Time.timeSinceLevelLoad, race.RaceStarted, race.RaceTimeElapsed));
		// The implicit bool conversion drops null entries. Cars are listed by race position.
		foreach (SyberioCar car in race.Cars.Where(c => c).OrderBy(c => c.CurrentPosition))
		{
			GRacerCar g = car as GRacerCar;
			SyberioCarInputAI ai = car.GetComponent<SyberioCarInputAI>();
			SyberioSkinHelper skin = car.GetComponent<SyberioSkinHelper>();
			SyberioLODHandler lod = car.GetComponent<SyberioLODHandler>();
			// Format item 13 is the height, which is passed last but printed between x and z, so
			// the point reads (x,y,z). Speed is metres per second times 3.6: 20 m/s prints as 72
			// km/h. A "*" marks the player's car. The flags show finished time or wrong way, then
			// roof, rails and stuck, in that order.
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture,
				"   {0}{1} {2} lap {3} cp {4} {5:0}km/h at ({6:0},{13:0.#},{7:0}) {8}{9}{10}{11}{12}",
				car.CurrentPosition, car.IsPlayerCar ? "*" : " ", car.name, car.CurrentLap, car.NextCheckPointValue,
				car.rigidbody.velocity.magnitude * 3.6f, car.transform.position.x, car.transform.position.z,
				ai && ai.enabled ? "AI (accel angle " + ai.MaxAngleAccelThresholdDeg.ToString("0.##", CultureInfo.InvariantCulture) + ")" : "human", skin ? " skin " + skin.currentSkinIndex : "", lod ? " lod " + lod.CurrentLODIndex : "",
				g ? " slots " + g.PowerUp1 + "/" + g.PowerUp2 + (g.IsShielded ? " SHIELD" : "") + (g.IsBoosting ? " BOOST" : "") + (g.TargetingMissileCount > 0 ? " LOCKED" : "") + (g.powerupForceLastHitTimer > 0 ? " HIT" : "") : "",
				(car.HasFinished ? " finished " + HUD.ToTime(car.BestRaceTime) : car.IsWrongWay ? " WRONG WAY" : "") + (car.transform.up.y < 0 ? " ON ROOF" : "") + (car.rigidbody.isKinematic ? " ON RAILS" : "") + (ai && ai.enabled && ai.IsStuck ? " STUCK" : ""), car.transform.position.y));
		}
		return sb.ToString();
	}
}

/// <summary>Timed input: "F command args" lines applied before frame F is stepped.</summary>
public sealed class InputScript
{
	/// <summary>
	/// One touch from Start to End, both included. It moves by Delta each frame from Pos, and Pad
	/// selects the secondary touch surface.
	/// </summary>
	sealed class Hold { public Vector2 Pos, Delta; public int Start, End, Id; public bool Pad; }

	/// <summary>
	/// Parsed script lines: the frame number and the words after it.
	/// </summary>
	readonly List<KeyValuePair<int, string[]>> lines = new List<KeyValuePair<int, string[]>>();
	/// <summary>
	/// Deferred actions, the key, button and mouse releases, keyed by the frame on which Apply runs
	/// them.
	/// </summary>
	readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();
	readonly List<Hold> holds = new List<Hold>();

	public InputScript(IEnumerable<string> script)
	{
		foreach (string raw in script)
		{
			// Text after '#' is dropped and blank lines are skipped. The first word must be an
			// integer frame, or int.Parse throws.
			string line = raw.Split('#')[0].Trim();
			if (line.Length == 0) continue;
			// A null separator array splits on any whitespace, and empty entries from repeated
			// spaces are removed.
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			lines.Add(new KeyValuePair<int, string[]>(int.Parse(words[0]), words.Skip(1).ToArray()));
		}
	}

	/// <summary>
	/// Runs the releases due at this frame first, then this frame's commands. A key pressed at
	/// frames 10 and 11 is therefore released and pressed again at 11, and stays down. The touches
	/// go out afterwards, and holds are pruned last.
	/// </summary>
	public void Apply(int frame)
	{
		// Works on a copy because the loop removes from the list it is reading.
		foreach (var l in later.Where(p => p.Key == frame).ToList()) { l.Value(); later.Remove(l); }
		// Several commands on the same frame run in script order.
		foreach (var l in lines.Where(p => p.Key == frame)) Do(frame, l.Value);
		Input.SetTouches(Touches(frame, false));
		AndroidInput.SetSecondaryTouches(Touches(frame, true));
		// A hold is pruned only after its End frame, so it is still reported on End, with phase
		// Ended.
		holds.RemoveAll(h => h.End < frame);
	}

	Touch[] Touches(int frame, bool pad)
	{
		// "drag 100 200 5 0 2" at frame 10 gives Began at (100,200) on frame 10, Moved at
		// (105,200) on 11, and Ended at (110,200) on 12. A zero delta between the ends reports
		// Stationary.
		return holds.Where(h => h.Pad == pad && h.Start <= frame && frame <= h.End).Select(h => new Touch
		{
			fingerId = h.Id, tapCount = 1,
			position = h.Pos + h.Delta * (frame - h.Start),
			deltaPosition = frame == h.Start ? Vector2.zero : h.Delta,
			phase = frame == h.Start ? TouchPhase.Began : frame == h.End ? TouchPhase.Ended : h.Delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved
		}).ToArray();
	}

	void Do(int frame, string[] c)
	{
		// Null when the command has no argument. Only hover accepts that.
		string arg = c.Length > 1 ? c[1] : null;
		switch (c[0])
		{
			// Held for exactly one frame. KeyCode names are matched without regard to case.
			case "key": Input.SetKey(Key(arg), true); At(frame + 1, () => Input.SetKey(Key(arg), false)); break;
			// The axis keeps its value until another axis command for that name changes it.
			case "axis": Input.SetAxis(arg, Program.F(c[2])); break;
			case "button": Input.SetButton(arg, true); At(frame + 1, () => Input.SetButton(arg, false)); break;
			case "mouse":
				// Points the mouse at a named object and presses button 0 for one frame.
				EngineHost.MouseTarget = Find(arg);
				Input.SetMouseButton(0, true);
				At(frame + 1, () => Input.SetMouseButton(0, false));
				break;
			case "hover": EngineHost.MouseTarget = arg == null ? null : Find(arg); break;
			case "click": GUI.Click(new Vector2(Program.F(arg), Program.F(c[2]))); break;
			case "touch":
			case "pad":
			case "drag":
				float x;
				// A number means screen coordinates. Anything else is an object name, whose world
				// position is projected through the main camera.
				bool numeric = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out x);
				Vector2 pos = numeric ? new Vector2(x, Program.F(c[2])) : (Vector2)Camera.main.WorldToScreenPoint(Find(arg).transform.position);
				// The index of the first word after the position: coordinates take two words, a
				// name takes one. A drag then reads DX and DY, and the optional frame count comes
				// last.
				int next = numeric ? 3 : 2;
				Vector2 delta = c[0] == "drag" ? new Vector2(Program.F(c[next]), Program.F(c[next + 1])) : Vector2.zero;
				if (c[0] == "drag") next += 2;
				// With the default of 1, End is frame + 1, so the touch begins on this frame and
				// ends on the next.
				int n = c.Length > next ? int.Parse(c[next]) : 1;
				holds.Add(new Hold { Pos = pos, Delta = delta, Start = frame, End = frame + n, Id = holds.Count, Pad = c[0] == "pad" });
				// The secondary surface is switched on by the first pad command and never switched
				// off here.
				if (c[0] == "pad") AndroidInput.secondaryTouchEnabled = true;
				break;
			// The tilt stays at this value until the next tilt command.
			case "tilt": Input.SetAcceleration(new Vector3(Program.F(arg), Program.F(c[2]), Program.F(c[3]))); break;
			// Needs a running race with a player car. The car is rolled 180 degrees about its own
			// forward axis and lifted 1.15 m.
			case "flip":
				Transform car = SyberioRace.Instance.PlayerCar.transform;
				car.rotation = Quaternion.AngleAxis(180, car.forward) * car.rotation;
				car.position += Vector3.up * 1.15f;
				break;
			default: throw new ArgumentException("unknown input command " + c[0]);
		}
	}

	/// <summary>
	/// Queues an action for the Apply call of that frame.
	/// </summary>
	void At(int frame, Action a) { later.Add(new KeyValuePair<int, Action>(frame, a)); }

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

	/// <summary>
	/// Throws with the missing name rather than returning null.
	/// </summary>
	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no object named " + name);
		return go;
	}
}
