// Stand-in for the engine's player loop and the host's side of it (EngineHost): scenes, prefabs, frames, messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>What the host program (and tests) use to play the engine's part.</summary>
	public static class EngineHost
	{
		public static string ResourcesFolder = "Resources";
		public static float FrameDeltaTime = 1f / 30f;
		public static GameObject MouseTarget;
		public static bool QuitRequested { get; internal set; }
		public static int FrameCount { get { return Time.frameCount; } }
		public static event Action<string> Log;
		public static event Action<string> SceneLoaded;

		public static void Reset()
		{
			foreach (GameObject go in PlayerLoop.sceneObjects) MarkDestroyed(go);
			foreach (GameObject go in PlayerLoop.prefabs.Values) MarkDestroyed(go);
			PlayerLoop.sceneObjects.Clear();
			PlayerLoop.behaviours.Clear();
			PlayerLoop.pendingAwake.Clear();
			PlayerLoop.sourcesToWake.Clear();
			PlayerLoop.destroyQueue.Clear();
			PlayerLoop.prefabs.Clear();
			PlayerLoop.sceneNames.Clear();
			PlayerLoop.sceneBuilders.Clear();
			PlayerLoop.pendingLevel = -1;
			PlayerLoop.pendingAsync = null;
			PlayerLoop.mouseOver = PlayerLoop.mouseDownOn = null;
			Application.loadedLevel = 0;
			Application.loadedLevelName = "";
			Application.runInBackground = false;
			Time.ResetClock();
			Input.ResetState();
			AndroidInput.SetSecondaryTouches();
			AndroidInput.secondaryTouchEnabled = false;
			Screen.SetSize(1024, 768);
			Screen.fullScreen = false;
			GUI.Drawn.Clear();
			ResourcesFolder = "Resources";
			FrameDeltaTime = 1f / 30f;
			MouseTarget = null;
			QuitRequested = false;
			QualitySettings.currentLevel = QualityLevel.Good;
		}
		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
		}

		/// <summary>Adds a scene; its build index is the registration order.</summary>
		public static void RegisterScene(string name, Action build)
		{
			PlayerLoop.sceneNames.Add(name);
			PlayerLoop.sceneBuilders.Add(build);
		}

		/// <summary>An asset object outside the scene that Resources.Load(resourcePath) returns.</summary>
		public static GameObject CreatePrefab(string resourcePath)
		{
			GameObject go = new GameObject(resourcePath.Substring(resourcePath.LastIndexOf('/') + 1), true);
			go.isAsset = true;
			PlayerLoop.prefabs[resourcePath] = go;
			return go;
		}

		public static void LoadFirstScene(string name)
		{
			int index = PlayerLoop.sceneNames.IndexOf(name);
			if (index < 0) throw new ArgumentException("No scene registered as " + name);
			PlayerLoop.LoadNow(index);
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) PlayerLoop.Frame();
		}

		/// <summary>The application losing (true) or regaining (false) focus on a device: OnApplicationPause.</summary>
		public static void ApplicationPause(bool paused) { PlayerLoop.SendToAll("OnApplicationPause", paused); }

		internal static void Write(string line)
		{
			if (Log != null) Log(line);
			else Console.WriteLine(line);
		}
		internal static void RaiseSceneLoaded(string name) { if (SceneLoaded != null) SceneLoaded(name); }
	}

	internal static class PlayerLoop
	{
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		internal static readonly List<AudioSource> sourcesToWake = new List<AudioSource>();
		internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static readonly List<string> sceneNames = new List<string>();
		internal static readonly List<Action> sceneBuilders = new List<Action>();
		internal static int pendingLevel = -1;
		internal static AsyncOperation pendingAsync;
		internal static GameObject mouseOver, mouseDownOn;
		static bool building;

		// ---- the frame, in the engine's order ----
		internal static void Frame()
		{
			Input.BeginFrame();
			Time.BeginFrame(EngineHost.FrameDeltaTime);
			if (pendingLevel >= 0) LoadNow(pendingLevel);
			StartPending();
			while (Time.NextFixedStep())
			{
				foreach (MonoBehaviour mb in behaviours.ToArray()) CallIfRunnable(mb, "FixedUpdate");
				Physics.InternalFixedStep(Time.fixedDeltaTime);
			}
			MouseEvents();
			StartPending();
			foreach (MonoBehaviour mb in behaviours.ToArray()) CallIfRunnable(mb, "Update");
			// Every coroutine can resume only at this point, after Update, whereas Unity resumes
			// those waiting on WaitForFixedUpdate after each physics step and those waiting on
			// WaitForEndOfFrame after rendering.
			foreach (MonoBehaviour mb in behaviours.ToArray()) ResumeCoroutines(mb);
			foreach (MonoBehaviour mb in behaviours.ToArray()) CallIfRunnable(mb, "LateUpdate");
			GUI.InternalBeginFrame();
			// Each behaviour's OnGUI runs once per frame here, unlike Unity, which calls it at
			// least twice per frame (layout and repaint) and again for each input event.
			foreach (MonoBehaviour mb in behaviours.ToArray()) { GUI.InternalBeginOnGUI(); CallIfRunnable(mb, "OnGUI"); }
			GUI.InternalEndFrame();
			PlayOnAwake();
			ProcessDestroyQueue();
			if (pendingLevel >= 0) LoadNow(pendingLevel);
		}

		// As the engine: a source set to play on awake starts once it is in the scene, with the clip it holds by then.
		static void PlayOnAwake()
		{
			foreach (AudioSource s in sourcesToWake.ToArray()) if (s && s.enabled && s.playOnAwake && s.clip != null) s.Play();
			sourcesToWake.Clear();
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabledFlag && mb.owner.activeFlag; }
		// Checked at the call, so a behaviour disabled or destroyed earlier in the same pass is skipped.
		static void CallIfRunnable(MonoBehaviour mb, string message)
		{
			if (mb.started && Live(mb)) Messages.Call(mb, message);
		}
		static void StartPending()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.started && Live(mb)) { mb.started = true; Messages.Call(mb, "Start"); }
		}
		static void ResumeCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in mb.coroutines.ToArray())
				if (!c.done && c.Ready()) c.Resume();
			mb.coroutines.RemoveAll(c => c.done);
		}
		static void MouseEvents()
		{
			// The object under the mouse is whatever the host puts in MouseTarget, not the result
			// of a raycast from a camera as in Unity. OnMouseOver, OnMouseDrag and
			// OnMouseUpAsButton are never sent here, though Unity sends them.
			GameObject target = EngineHost.MouseTarget;
			if (!target) target = null;
			if (mouseOver != target)
			{
				if (mouseOver) mouseOver.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
				mouseOver = target;
				if (target) target.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetMouseButtonDown(0) && target)
			{
				mouseDownOn = target;
				target.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetMouseButtonUp(0) && mouseDownOn)
			{
				mouseDownOn.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
				mouseDownOn = null;
			}
		}

		// ---- objects entering the scene ----
		internal static void EnterScene(GameObject root)
		{
			var added = new List<MonoBehaviour>();
			Register(root, added);
			foreach (MonoBehaviour mb in added) Wake(mb);
		}
		static void Register(GameObject go, List<MonoBehaviour> added)
		{
			sceneObjects.Add(go);
			foreach (Component c in go.components)
			{
				if (c is MonoBehaviour mb) { behaviours.Add(mb); added.Add(mb); }
				if (c is AudioSource source) sourcesToWake.Add(source);
			}
			foreach (Transform child in go.transform.children) Register(child.gameObject, added);
		}
		internal static void ComponentAdded(Component c)
		{
			if (!c.owner.isAsset && c is AudioSource source) sourcesToWake.Add(source);
			if (c.owner.isAsset || !(c is MonoBehaviour mb)) return;
			behaviours.Add(mb);
			Wake(mb);
		}
		// Awake then OnEnable; deferred while a scene is being built and while the object is inactive.
		static void Wake(MonoBehaviour mb)
		{
			if (building) { pendingAwake.Add(mb); return; }
			if (mb.awoken || mb.destroyed || !mb.owner.activeFlag) return;
			mb.awoken = true;
			Messages.Call(mb, "Awake");
			if (mb.enabledFlag && !mb.destroyed) Messages.Call(mb, "OnEnable");
		}
		internal static void ParentChanged(Transform t)
		{
			if (t.parent != null && t.parent.gameObject.isAsset && !t.gameObject.isAsset) MakeAsset(t.gameObject);
		}
		static void MakeAsset(GameObject go)
		{
			go.isAsset = true;
			sceneObjects.Remove(go);
			foreach (Component c in go.components) if (c is MonoBehaviour mb) { behaviours.Remove(mb); pendingAwake.Remove(mb); }
			foreach (Transform child in go.transform.children) MakeAsset(child.gameObject);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeFlag == value) return;
			go.activeFlag = value;
			if (go.isAsset) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				if (value) { if (!mb.awoken) Wake(mb); else if (mb.enabledFlag) Messages.Call(mb, "OnEnable"); }
				else if (mb.awoken) { if (mb.enabledFlag) Messages.Call(mb, "OnDisable"); mb.StopAllCoroutines(); }
			}
		}
		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.enabledFlag == value) return;
			b.enabledFlag = value;
			if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.owner.activeFlag)
				Messages.Call(mb, value ? "OnEnable" : "OnDisable");
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeD + delay));
		}
		static void ProcessDestroyQueue()
		{
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				if (destroyQueue[i].Value > Time.timeD + 1e-6) continue;
				Object obj = destroyQueue[i].Key;
				destroyQueue.RemoveAt(i--);
				if (obj) DestroyNow(obj);
			}
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				go.transform.SetParentRaw(null);
				DestroyTree(go);
			}
			else if (obj is Transform) Debug.LogError("A Transform goes only with its GameObject.");
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.owner.components.Remove(c);
			}
			else obj.destroyed = true;
		}
		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			sceneObjects.Remove(go);
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
		}
		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb && mb.awoken)
			{
				if (mb.enabledFlag && mb.owner.activeFlag) Messages.Call(mb, "OnDisable");
				Messages.Call(mb, "OnDestroy");
				mb.StopAllCoroutines();
			}
			c.destroyed = true;
			if (c is MonoBehaviour m) { behaviours.Remove(m); pendingAwake.Remove(m); }
		}

		// ---- levels ----
		internal static void RequestLoad(int index) { pendingLevel = index; }
		internal static void LoadNow(int index)
		{
			pendingLevel = -1;
			foreach (GameObject go in sceneObjects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			Application.loadedLevel = index;
			Application.loadedLevelName = sceneNames[index];
			Time.LevelLoaded();
			building = true;
			try { sceneBuilders[index](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { building = false; }
			MonoBehaviour[] woken = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (MonoBehaviour mb in woken) Wake(mb);
			SendToAll("OnLevelWasLoaded", index);
			if (pendingAsync != null) { pendingAsync.done = true; pendingAsync = null; }
			EngineHost.RaiseSceneLoaded(sceneNames[index]);
		}
		internal static int SceneIndex(string name) { return sceneNames.IndexOf(name); }

		internal static void SendToAll(string message, object value)
		{
			foreach (GameObject go in sceneObjects.ToArray())
				if (!go.destroyed) go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Finds message methods by name on the most derived type (private too) and calls them, logging errors.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo Find(Type type, string name)
		{
			MethodInfo found;
			if (cache.TryGetValue((type, name), out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length > found.GetParameters().Length))
						found = m;
			cache[(type, name)] = found;
			return found;
		}

		internal static bool Call(MonoBehaviour mb, string name) { return Send(mb, name, null); }

		internal static bool Send(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
				if (result is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}
	}
}
