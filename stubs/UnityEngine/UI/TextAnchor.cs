// Stand-in for Unity's UnityEngine.TextAnchor: where text or children sit in a rect (the values the code names, with Unity's numbers).
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, MiddleLeft = 3, MiddleCenter = 4 }
}
