// Stand-in for Unity's UnityEngine.PhysicsMaterial2D: holds its bounciness; nothing bounces.
namespace UnityEngine
{
    public sealed class PhysicsMaterial2D : Object
    {
        public float bounciness { get; set; }
    }
}
