// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: the animator controller asset, as far
// as the stand-in needs it: its clips, the names of its layers, the exits of its states and their
// state machine behaviours. The host builds it as the asset is.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        /// <summary>Settable by the host (Unity's is read-only). A state plays the clip of its own name; the
        /// first clip's state is the first layer's default state.</summary>
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        /// <summary>Not Unity's: the controller's layer names in order (Unity names the first "Base Layer").</summary>
        public string[] layers { get; set; } = { "Base Layer" };

        /// <summary>Not Unity's: by state name, the state that it passes to once its clip has played through
        /// (a transition on its exit time alone).</summary>
        public Dictionary<string, string> exits { get; set; } = new Dictionary<string, string>();

        /// <summary>Not Unity's: by state name, the state machine behaviours that the state holds.</summary>
        public Dictionary<string, StateMachineBehaviour[]> behaviours { get; set; } = new Dictionary<string, StateMachineBehaviour[]>();
    }
}
