// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: the animator controller asset, as far
// as the stand-in needs it: its clips and the names of its layers. The host builds it as the asset is.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        /// <summary>Settable by the host (Unity's is read-only). A state plays the clip of its own name; the
        /// first clip's state is the first layer's default state.</summary>
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        /// <summary>Not Unity's: the controller's layer names in order (Unity names the first "Base Layer").</summary>
        public string[] layers { get; set; } = { "Base Layer" };
    }
}
