// The scenes and prefabs as the engine would load them: the objects, names, tags, layers, components and
// inspector settings the scripts look for. Art is blank: textures, sounds and materials are placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Layer numbers the collision and raycast masks are built from. 1 &lt;&lt; GroundLayer is 256.
	/// </summary>
	public const int GroundLayer = 8, CarLayer = 9;
	/// <summary>
	/// Starts as default settings and is replaced by Register. Scene builders read it when a scene
	/// loads, not when it is registered.
	/// </summary>
	static Options opts = new Options();

	/// <summary>Registers the scenes in build order (the menu is level 1, as SyberioMenuInitialization expects) and the prefabs.</summary>
	public static void Register(Options o)
	{
		opts = o;
		EngineHost.RegisterScene("Splash", Splash);
		EngineHost.RegisterScene("iOS_Menu_08", Menu);
		EngineHost.RegisterScene("Loading", Loading);
		EngineHost.RegisterScene("Loading_Mobile", Loading);
		EngineHost.RegisterScene("Track01_Mobile_02", () => Track(1));
		EngineHost.RegisterScene("Track02_Mobile_02", () => Track(2));
		Prefabs();
	}

	// ---- helpers: objects as the editor saves them ----

	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>An object with a mesh and a blank material, scaled to size.</summary>
	public static GameObject Shape(string name, Transform parent, Vector3 pos, Vector3 size)
	{
		GameObject go = Obj(name, parent, pos.x, pos.y, pos.z);
		go.transform.localScale = size;
		go.AddComponent<MeshFilter>().mesh = new Mesh();
		go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
		return go;
	}

	public static GameObject Text(string name, Transform parent, Vector3 pos, string text)
	{
		GameObject go = Obj(name, parent, pos.x, pos.y, pos.z);
		go.AddComponent<MeshRenderer>().sharedMaterial = Mat("font");
		go.AddComponent<TextMesh>().text = text;
		return go;
	}

	/// <summary>
	/// Every material uses the Diffuse shader. Only the name tells one apart from another.
	/// </summary>
	public static Material Mat(string name) { return new Material(Shader.Find("Diffuse")) { name = name }; }
	public static Texture2D Tex(string name, int w = 64, int h = 64) { return new Texture2D(w, h) { name = name }; }
	public static AudioClip Clip(string name, float seconds = 1f) { return new AudioClip { name = name, length = seconds }; }
	static Texture[] Texs(params string[] names) { return Array.ConvertAll(names, n => (Texture)Tex(n)); }

	/// <summary>
	/// Each clip lasts one second and is registered under its own name.
	/// </summary>
	public static void Anim(GameObject go, params string[] clips)
	{
		Animation a = go.AddComponent<Animation>();
		foreach (string c in clips) a.AddClip(new AnimationClip { name = c, length = 1f }, c);
	}

	/// <summary>AddComponent, then what the editor's serializer gives every saved field: no null style, string,
	/// array, list or serializable class.</summary>
	public static T Add<T>(GameObject go) where T : Component { return Fill(go.AddComponent<T>()); }

	/// <summary>For the game's internal classes (spawn point, shield, boost).</summary>
	public static Component Add(GameObject go, string type) { return Fill(go.AddComponent(typeof(HUD).Assembly.GetType(type))); }

	/// <summary>
	/// Walks from the concrete type up through its base types and stops at MonoBehaviour or
	/// Component. It only touches fields that are still null, not readonly, not NonSerialized, and
	/// either public or marked SerializeField. Strings become "", one-dimensional arrays become
	/// empty, and GUIStyle, List&lt;&gt; and [Serializable] plain classes get a new instance.
	/// UnityEngine.Object references stay null.
	/// </summary>
	public static T Fill<T>(T c) where T : Component
	{
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.GetValue(c) != null || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
				Type ft = f.FieldType;
				if (ft == typeof(string)) f.SetValue(c, "");
				else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft == typeof(GUIStyle) || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					|| (ft.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false)))
					f.SetValue(c, Activator.CreateInstance(ft));
			}
		return c;
	}

	/// <summary>
	/// Reaches private fields by name. A misspelt name makes GetField return null, and SetValue
	/// then throws.
	/// </summary>
	public static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>The power-up pictures of the help pages (menu and pause menu).</summary>
	static void PowerUpIcons(Component c)
	{
		// Sets boostIcon, homingIcon, shieldIcon and shockwaveIcon.
		foreach (string p in new[] { "boost", "homing", "shield", "shockwave" }) SetField(c, p + "Icon", Tex(p + " icon"));
	}

	static GameObject MainCamera(float x = 0, float y = 0, float z = -10)
	{
		GameObject cam = Obj("Main Camera", null, x, y, z);
		// The tag makes this the camera that Camera.main returns, which touch commands on named
		// objects project through.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		return cam;
	}

	/// <summary>Objects every scene holds: the login (kept across loads), the score server setting, the profiler.</summary>
	static void Services()
	{
		// The check stops a second login from being made when one already exists on entering a
		// scene. The password is derived from the user name.
		if (UnityEngine.Object.FindObjectOfType(typeof(SyberioLogin)) == null)
		{
			SyberioLogin login = Add<SyberioLogin>(Obj("Login"));
			login.user = opts.User;
			login.pass = "key-" + opts.User;
		}
		// Points the scoreboard at the local score server on the chosen port.
		if (UnityEngine.Object.FindObjectOfType(typeof(SyberioSQLScoreboard)) == null)
		{
			SyberioSQLScoreboard board = Add<SyberioSQLScoreboard>(Obj("Scoreboard"));
			board.baseUrl = "http://127.0.0.1:" + opts.Port + "/scoreboard";
			board.showDebugConsole = opts.Console;
			board.defaultTexture = Tex("achievement icon");
		}
		if (opts.Profile) Add<SyberioProfilerComponent>(Obj("Profiler"));
	}

	// ---- Splash, Loading ----

	static void Splash()
	{
		Services();
		SplashScreens s = Add<SplashScreens>(MainCamera());
		s.Splash1 = Tex("splash", 512, 104);
	}

	static void Loading()
	{
		Services();
		MainCamera();
		LevelLoader l = Add<LevelLoader>(Obj("LevelLoader"));
		l.Track1 = Tex("track 1 picture");
		l.Track2 = Tex("track 2 picture");
		l.loadIcon = Tex("load icon");
	}

	// ---- the menu: title view 0, track views 1-2, car views 3-5 ----

	static SyberioMenuButtonHandler Button(string name, Transform parent, float y, int option, int[] states, bool tagged)
	{
		GameObject go = Shape(name, parent, new Vector3(0, y, 0), new Vector3(3f, 0.6f, 0.2f));
		go.AddComponent<BoxCollider>();
		if (tagged) go.tag = "Button";
		SyberioMenuButtonHandler b = Add<SyberioMenuButtonHandler>(go);
		b.ButtonOption = option;
		b.EnabledOnStates = states;
		b.overClip = Clip("over");
		b.clickClip = Clip("click");
		return b;
	}

	/// <summary>
	/// Arguments alternate object and visibility. Shows(b, a, false, c, true) gives
	/// ChangeVisibilityOn [a, c] and IsVisible [false, true]. An odd count drops the last object,
	/// and wrong types throw on the casts.
	/// </summary>
	static void Shows(SyberioMenuButtonHandler b, params object[] objectThenVisible)
	{
		b.ChangeVisibilityOn = new GameObject[objectThenVisible.Length / 2];
		b.IsVisible = new bool[objectThenVisible.Length / 2];
		for (int i = 0; i < b.IsVisible.Length; i++)
		{
			b.ChangeVisibilityOn[i] = (GameObject)objectThenVisible[2 * i];
			b.IsVisible[i] = (bool)objectThenVisible[2 * i + 1];
		}
	}

	/// <summary>
	/// Like Button, but placed at x, shrunk, always tagged, and given the mouse over and out
	/// handlers.
	/// </summary>
	static SyberioMenuButtonHandler Arrow(string name, Transform parent, float x, int option, int[] states)
	{
		SyberioMenuButtonHandler b = Button(name, parent, -2, option, states, true);
		b.transform.localPosition = new Vector3(x, -2, 0);
		b.transform.localScale = new Vector3(0.8f, 0.8f, 0.2f);
		Add<SyberioMenuMouseOver>(b.gameObject);
		Add<SyberioMenuMouseOut>(b.gameObject);
		return b;
	}

	static void SkinnedCar(string name, Transform parent, float x, string[] skins)
	{
		GameObject car = Shape(name, parent, new Vector3(x, 1, 0), new Vector3(2, 1, 4));
		SyberioSkinHelper h = Add<SyberioSkinHelper>(car);
		h.Renderers = new Renderer[] { car.renderer };
		h.Skins = Array.ConvertAll(skins, Mat);
	}

	/// <summary>
	/// Eight skin names per car. They are shared with the car prefabs, which build one material per
	/// name.
	/// </summary>
	public static readonly string[] AstonSkins = { "WHITE", "DARK GRAY", "LIGHT BLUE", "LIGHT GRAY", "DARK BLUE", "ORANGE", "SILVER", "RED" };
	public static readonly string[] GT40Skins = { "YELLOW", "LIGHT BLUE", "ORANGE", "BLACK", "BLUE", "LIGHT GRAY", "DARK GRAY", "SILVER" };

	static void Menu()
	{
		Services();
		MainCamera();
		int[] title = { 0 }, tracks = { 1, 2 }, cars = { 3, 4, 5 };
		SyberioMainMenuKeyController keys = Add<SyberioMainMenuKeyController>(Obj("SyberioMainMenuKeyController"));

		GameObject menu = Obj("Menu");
		SyberioMenuMainHandler main = Add<SyberioMenuMainHandler>(menu);
		main.BackgroundMusic = Clip("menu music", 120);
		main.Splash1 = Tex("splash", 512, 104);
		SyberioMenuInitialization init = Add<SyberioMenuInitialization>(menu);
		init.SecondsToWait = 1;
		init.AnimationToPlay = "MenuIntro";
		Anim(menu, "MenuIntro");

		// Title view: the intro shows these, so they are not tagged Button (which the handler hides at start).
		GameObject titleButtons = Obj("TitleButtons", menu.transform);
		string[] names = { "buttonPlay", "buttonOptions", "buttonHelp", "buttonAbout", "buttonLeaderboards", "buttonAchievements", "buttonQuit" };
		// Paired with names by index: buttonPlay gets option 3, buttonOptions 8, and buttonQuit
		// 20.
		int[] ids = { 3, 8, 9, 10, 6, 7, 20 };
		var list = new List<SyberioMenuButtonHandler>();
		// The title buttons are stacked downward one unit apart, starting at y = 3.
		for (int i = 0; i < names.Length; i++) list.Add(Button(names[i], titleButtons.transform, 3 - i, ids[i], title, false));
		SyberioMenuButtonHandler back = Button("btnBack", menu.transform, -4, 13, title, true);
		SyberioMenuButtonHandler accept = Button("btnAccept", menu.transform, -5, 16, title, true);
		// Back and accept hide both themselves. The options button shows both, and help, about,
		// leaderboards and achievements show only back.
		Shows(back, accept.gameObject, false, back.gameObject, false);
		Shows(accept, accept.gameObject, false, back.gameObject, false);
		Shows(list[1], accept.gameObject, true, back.gameObject, true);
		for (int i = 2; i < 6; i++) Shows(list[i], back.gameObject, true);

		// Track views.
		GameObject trackSelect = Obj("TrackViews", menu.transform);
		Transform ts = trackSelect.transform;
		// Both track titles sit at the same spot.
		Text("TextTrack1", ts, new Vector3(0, 3, 0), "TRACK 01");
		Text("TextTrack2", ts, new Vector3(0, 3, 0), "TRACK 02");
		main.goldTimeReadout = Text("goldTime", ts, new Vector3(0, 2, 0), "").GetComponent<TextMesh>();
		Anim(Shape("levelselect_03", ts, new Vector3(0, 0, 1), new Vector3(8, 4, 0.1f)), "change");
		Anim(Obj("Null_Track 01", ts), "Change");
		Anim(Obj("Null_Track 02", ts), "Change");
		Anim(Obj("MapChange", ts), "NextTrack", "PrevTrack");
		SyberioMenuButtonHandler trackAccept = Button("btnTrackAccept", ts, -3, 1, tracks, true);
		SyberioMenuButtonHandler trackBack = Button("btnTrackBack", ts, -4, 5, tracks, true);
		// Both arrows send option 18, but next acts only in state 1 and prev only in state 2.
		SyberioMenuButtonHandler next = Arrow("btnNext", ts, 4, 18, new[] { 1 });
		SyberioMenuButtonHandler prev = Arrow("btnPrev", ts, -4, 18, new[] { 2 });
		Shape("btnNextBG1", ts, new Vector3(4, -2, 0.2f), Vector3.one);
		Shape("btnNextBG2", ts, new Vector3(4, -2, 0.3f), Vector3.one);

		// Car views.
		GameObject carSelect = Obj("CarViews", menu.transform);
		Transform cs = carSelect.transform;
		Shape("car01", cs, new Vector3(0, 3, 1), new Vector3(4, 1, 0.1f));
		Shape("car02", cs, new Vector3(0, 3, 1), new Vector3(4, 1, 0.1f));
		Shape("car03", cs, new Vector3(0, 3, 1), new Vector3(4, 1, 0.1f));
		SkinnedCar("AstonMartin_Mobile", cs, -3, AstonSkins);
		SkinnedCar("AstonMartin_Mobile2", cs, -3, AstonSkins);
		SkinnedCar("GT40_Mobile", cs, 3, GT40Skins);
		Text("skinName", cs, new Vector3(0, -1, 0), "");
		Anim(Obj("CarChange", cs), "CarChange", "CarChange1", "CarChange2");
		Anim(Obj("CarSelect", cs), "Car02StatsClose", "Car01Stats");
		Anim(Obj("CarSelectButtons", cs), "play");
		SyberioMenuButtonHandler race = Button("btnRace", cs, -3, 4, new[] { 3 }, true);
		Shape("btnRaceBG1", cs, new Vector3(0, -3, 0.2f), Vector3.one);
		Shape("btnRaceBG2", cs, new Vector3(0, -3, 0.3f), Vector3.one);
		SyberioMenuButtonHandler carBack = Button("btnCarBack", cs, -4, 2, cars, true);
		SyberioMenuButtonHandler carPrev = Arrow("btnCarPrev", cs, -5, 21, cars);
		SyberioMenuButtonHandler carNext = Arrow("btnCarNext", cs, 5, 19, cars);
		SyberioMenuButtonHandler skinPrev = Arrow("btnSkinPrev", cs, -6, 14, cars);
		SyberioMenuButtonHandler skinNext = Arrow("btnSkinNext", cs, 6, 15, cars);

		// The view chain: play swaps title for tracks, track accept swaps tracks for cars, and
		// each back button reverses one step.
		Shows(list[0], titleButtons, false, trackSelect, true);
		Shows(trackAccept, trackSelect, false, carSelect, true);
		Shows(trackBack, trackSelect, false, titleButtons, true);
		Shows(carBack, carSelect, false, trackSelect, true);
		// The track and car views start with every renderer off, so only the title view shows
		// until a button changes visibility.
		foreach (Renderer r in trackSelect.GetComponentsInChildren<Renderer>()) r.enabled = false;
		foreach (Renderer r in carSelect.GetComponentsInChildren<Renderer>()) r.enabled = false;

		// The keyboard controller drives the same button handlers the mouse uses. One back button
		// serves both the main menu and the submenus, and skin prev and next sit on up and down.
		keys.mainMenuButtons = list;
		keys.MenuButtonList = list.ConvertAll(b => b.gameObject).ToArray();
		keys.mainMenuBack = keys.subMenuBack = back;
		keys.trackSelectBack = trackBack;
		keys.trackSelectLeft = prev;
		keys.trackSelectRight = next;
		keys.trackSelectAccept = trackAccept;
		keys.carSelectBack = carBack;
		keys.carSelectLeft = carPrev;
		keys.carSelectRight = carNext;
		keys.carSelectUp = skinPrev;
		keys.carSelectDown = skinNext;
		keys.carSelectAccept = race;

		// The 2D overlays: options, help, about, leaderboards, achievements.
		GameObject handler2D = Obj("2DMenuHandler");
		SyberioMenuOptions options = Add<SyberioMenuOptions>(handler2D);
		// The options overlay starts disabled.
		options.enabled = false;
		SyberioMenu2D m2d = Add<SyberioMenu2D>(handler2D);
		m2d.ProfileTexture = Tex("profile");
		PowerUpIcons(m2d);
		m2d.optionsMenu = options;
		m2d.leaderboard = Add<SyberioMenuLeaderboard>(handler2D);
		m2d.achievementBoard = Add<SyberioMenuAchievements>(handler2D);
		// One icon in colour and one in grey.
		m2d.achievementBoard.colourIcons = new List<Texture>(Texs("achievement icon"));
		m2d.achievementBoard.grayIcons = new List<Texture>(Texs("achievement icon grey"));
		m2d.credits = Add<SyberioAbout>(handler2D);
		m2d.credits.Title = "RACER";
		m2d.credits.Version = "version 1.0";
		m2d.credits.Copyright = "(c) the authors";
		m2d.credits.CreditsHeading = "CREDITS";

		SyberioMenuHelpAndSetup setup = Add<SyberioMenuHelpAndSetup>(Obj("HelpAndSetup"));
		setup.defaultEffectsVolume = 0.8f;
		setup.defaultMusicVolume = 0.8f;
		setup.isDemoVersion = opts.Demo;

		Add<SyberioLoginLabel>(Text("LoginLabel", null, new Vector3(6, 4, 0), ""));
		// Tagged GraphicsHigh, the same tag the track trees carry.
		Shape("MenuBackdropHigh", null, new Vector3(0, 0, 5), new Vector3(20, 12, 0.1f)).tag = "GraphicsHigh";
	}
}
