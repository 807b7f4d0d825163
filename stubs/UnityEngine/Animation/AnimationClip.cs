// Stand-in for Unity's UnityEngine.AnimationClip: a clip's name, length and wrap mode; it holds no curves.
namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        /// <summary>Length in seconds. Settable by the host (Unity's is read-only), as the clip asset sets it.</summary>
        public float length { get; set; } = 1f;

        /// <summary>Loop or PingPong make the clip repeat.</summary>
        public WrapMode wrapMode { get; set; }

        internal bool loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
    }
}
