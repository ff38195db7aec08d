// Stand-in for the engine's rendering objects (Renderer, Material, Shader, Texture, Mesh, Camera, Light, Projector): they keep their settings and draw nothing; Camera does the projection maths.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is kept here; the engine's Texture2D constructor also allocates pixel
        /// data, and this class has none.
        /// </summary>
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader s;
            // Any name yields a shader here, created and cached on first use, so two calls with
            // one name return the same object. The engine's Shader.Find returns null for a shader
            // it cannot find.
            if (!shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; shaders[name] = s; }
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; props["_Color"] = Color.white; props["_MainTex"] = null; }
        public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
        public void SetColor(string propertyName, Color value) { props[propertyName] = value; }
        public Color GetColor(string propertyName) { return Get(propertyName, new Color(0f, 0f, 0f, 0f)); }
        public void SetTexture(string propertyName, Texture value) { props[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void CopyPropertiesFromMaterial(Material source)
        {
            props.Clear();
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
        }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];
        public Bounds bounds;

        // Arrays are copied in and out, as the engine does; setting vertices recomputes the bounds.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
        public int vertexCount { get { return m_Vertices.Length; } }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Uv = new Vector2[0]; m_Colors = new Color[0]; m_Triangles = new int[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] mats = new Material[0];
        // Renderers holding their own material copies (kept outside the fields, so a copied renderer makes its own again).
        static readonly ConditionalWeakTable<Renderer, object> instanced = new ConditionalWeakTable<Renderer, object>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // The arrays are never changed in place, so a copied renderer never shares edits with its original.
        public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { SetFirst(value); } }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
        public Material material { get { Instance(); return sharedMaterial; } set { SetFirst(value); instanced.AddOrUpdate(this, null); } }
        public Material[] materials { get { Instance(); return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); instanced.AddOrUpdate(this, null); } }

        void SetFirst(Material m)
        {
            Material[] n = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1];
            n[0] = m;
            mats = n;
        }

        // Like the engine, reading material(s) gives this renderer its own copies once.
        void Instance()
        {
            object unused;
            if (instanced.TryGetValue(this, out unused)) return;
            Material[] n = new Material[mats.Length];
            for (int i = 0; i < n.Length; i++)
                if (mats[i] != null) { n[i] = new Material(mats[i]); n[i].name = mats[i].name + " (Instance)"; }
            mats = n;
            instanced.AddOrUpdate(this, null);
        }
    }

    public class MeshRenderer : Renderer { }

    public enum LightShadows { None }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public LightShadows shadows;
    }

    public class Projector : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0.02f);
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled && go.active) return c;
                }
                return null;
            }
        }
        public static Camera mainCamera { get { return main; } }
        // Nothing renders here, so the camera "currently rendering" is the main one.
        public static Camera current { get { return main; } }

        // Half extents of the view at distance 1.
        Vector2 HalfView()
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 h = HalfView();
            return new Vector3(0.5f + 0.5f * l.x / (l.z * h.x), 0.5f + 0.5f * l.y / (l.z * h.y), l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect p = pixelRect;
            Vector2 h = HalfView();
            float vx = (position.x - p.x) / p.width * 2f - 1f, vy = (position.y - p.y) / p.height * 2f - 1f;
            float d = position.z;
            return transform.position + transform.rotation * new Vector3(vx * h.x * d, vy * h.y * d, d);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, origin - transform.position);
        }
    }
}
