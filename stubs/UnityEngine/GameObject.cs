// Stand-in for the engine's GameObject: components, active flag, tag/layer, scene lookups and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		Transform cachedTransform;

		/// <summary>
		/// Any string can be assigned here, unlike Unity, where setting a tag that is not defined
		/// in the tag manager fails with an error.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any number is kept here, while Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { PlayerLoop.EnterScene(this); }
		// Unregistered object: Instantiate and CreatePrefab place it themselves.
		internal GameObject(string name, bool unregistered)
		{
			this.name = name;
			cachedTransform = new Transform();
			cachedTransform.gameObject = this;
			components.Add(cachedTransform);
		}

		public Transform transform { get { return cachedTransform; } }

		// Engine 3.x semantics: the object's own flag; setting it does not touch the children.
		public bool active
		{
			get { return activeFlag; }
			set { PlayerLoop.SetActive(this, value); }
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			PlayerLoop.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() { return ToArray<T>(GetComponents(typeof(T))); }
		public Component[] GetComponents(Type type)
		{
			var found = new List<Component>();
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			return found.ToArray();
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return ToArray<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (go.activeFlag || includeInactive)
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform child in go.transform.children) Collect(child.gameObject, type, includeInactive, found);
		}
		static T[] ToArray<T>(Component[] list)
		{
			T[] result = new T[list.Length];
			for (int i = 0; i < list.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		// ---- messages ----
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!this || !activeFlag) return;
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
					received |= Messages.Send(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("No " + methodName + " on " + name + " to receive the message.");
		}

		// ---- scene lookups (active scene objects only) ----
		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in PlayerLoop.sceneObjects)
				if (go.activeFlag && !go.destroyed && MatchesPath(go.transform, path, name.StartsWith("/"))) return go;
			return null;
		}
		static bool MatchesPath(Transform t, string[] path, bool fromRoot)
		{
			for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != path[i]) return false;
			return !fromRoot || t == null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that was never defined gives an empty array in this stub, unlike Unity, which
			// throws a UnityException for it.
			var found = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.sceneObjects)
				if (go.activeFlag && !go.destroyed && go.tag == tag) found.Add(go);
			return found.ToArray();
		}

		// ---- shortcut properties of the era ----
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
