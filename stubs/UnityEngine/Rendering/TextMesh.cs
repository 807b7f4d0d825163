// Stand-in for Unity's UnityEngine.TextMesh: holds its text, colour and font size; it draws nothing.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }
}
