// Stand-in for Unity's UnityEngine.HingeJoint2D: only its enabled flag; nothing is jointed.
namespace UnityEngine
{
    public sealed class HingeJoint2D : Behaviour
    {
    }
}
