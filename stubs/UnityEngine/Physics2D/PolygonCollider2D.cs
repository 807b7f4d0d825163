// Stand-in for Unity's UnityEngine.PolygonCollider2D: only its enabled flag; its outline comes from the scene, which the stand-in does not hold, so queries pass over it.
namespace UnityEngine
{
    public sealed class PolygonCollider2D : Collider2D
    {
    }
}
