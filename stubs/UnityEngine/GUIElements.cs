// Stand-in for the engine's screen and world text elements (GUIText, GUITexture, TextMesh): they keep their settings and draw nothing.
namespace UnityEngine
{
    public class GUIElement : Behaviour { }

    public class GUIText : GUIElement
    {
        public string text = "";
        public Material material;
        public Font font;
        public Vector2 pixelOffset;
        public TextAnchor anchor;
    }

    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public float characterSize = 1f;
        public TextAnchor anchor;
    }
}
