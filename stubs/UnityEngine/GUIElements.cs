// Stand-in for the engine's world text (TextMesh): keeps its text and draws nothing.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text = "";
    }
}
