// Stand-in for Unity's UnityEngine.ScriptableObject: a data asset that is not attached to a game object.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
