// Stand-in for the engine's Application, Resources, TextAsset, Debug, Time, Screen and Resolution.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static bool runInBackground { get; set; }

		// The load happens at the end of the current frame, as in the engine.
		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= PlayerLoop.sceneNames.Count) Debug.LogError("No scene " + index + " is registered.");
			else PlayerLoop.RequestLoad(index);
		}
		public static void LoadLevel(string name)
		{
			int index = PlayerLoop.SceneIndex(name);
			if (index < 0) Debug.LogError("No scene '" + name + "' is registered.");
			else PlayerLoop.RequestLoad(index);
		}
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			LoadLevel(name);
			if (PlayerLoop.pendingLevel >= 0) PlayerLoop.pendingAsync = op;
			return op;
		}
		// Every level is on disk here, so it is always fully streamed.
		public static float GetStreamProgressForLevel(string levelName) { return 1f; }

		public static void Quit()
		{
			PlayerLoop.SendToAll("OnApplicationQuit", null);
			EngineHost.QuitRequested = true;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			GameObject prefab;
			if (PlayerLoop.prefabs.TryGetValue(path, out prefab) && systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
			// A type that TextAsset cannot be assigned to, such as a texture or an audio clip,
			// gives null in this stub, where Unity would load that kind of asset from Resources.
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string file = Path.Combine(EngineHost.ResourcesFolder, path);
			string dir = Path.GetDirectoryName(file), name = Path.GetFileName(file);
			if (!Directory.Exists(dir)) return null;
			// Any file whose name matches becomes a TextAsset here, whatever its extension, unlike
			// Unity, which turns only certain extensions such as .txt and .bytes into text assets.
			foreach (string candidate in Directory.GetFiles(dir, name + ".*"))
				if (Path.GetFileNameWithoutExtension(candidate) == name)
					return new TextAsset(name, File.ReadAllBytes(candidate));
			return null;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// This is always true in this stub; in Unity it is false in a release player build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { EngineHost.Write(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { EngineHost.Write("Warning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { EngineHost.Write("Error: " + Text(message)); }
		public static void LogException(Exception exception) { EngineHost.Write("Exception: " + exception); }
		/// <summary>
		/// Nothing is drawn in this stub, while Unity draws the line in the editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public static class Time
	{
		internal static double timeD, fixedTimeD, levelLoadTimeD;
		static float frameDelta;
		static bool inFixedStep;

		public static float time { get { return (float)(inFixedStep ? fixedTimeD : timeD); } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float timeSinceLevelLoad { get { return (float)((inFixedStep ? fixedTimeD : timeD) - levelLoadTimeD); } }
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float unscaledDelta)
		{
			frameCount++;
			frameDelta = unscaledDelta * timeScale;
			timeD += frameDelta;
		}
		// Fixed steps catch the fixed clock up with the frame clock.
		internal static bool NextFixedStep()
		{
			if (fixedTimeD + fixedDeltaTime > timeD + 1e-6) { inFixedStep = false; return false; }
			fixedTimeD += fixedDeltaTime;
			inFixedStep = true;
			return true;
		}
		internal static void LevelLoaded() { levelLoadTimeD = timeD; }
		internal static void ResetClock()
		{
			timeD = fixedTimeD = levelLoadTimeD = 0;
			frameDelta = 0;
			inFixedStep = false;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static bool fullScreen { get; set; }
		/// <summary>
		/// This is the window size in this stub, unlike Unity, where a windowed player gets the
		/// desktop's resolution here.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetSize(width, height);
			fullScreen = fullscreen;
		}
		/// <summary>Host: the window size.</summary>
		public static void SetSize(int width, int height) { Screen.width = width; Screen.height = height; }
	}
}
