// Stand-in for Unity's UnityEngine.AnimatorStateInfo and AnimatorClipInfo: what an Animator tells
// of a layer's current state (its name, length and normalized time) and of the clip it plays.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string layerName;
        readonly string stateName;
        readonly int shortNameHash;
        readonly float stateLength, stateTime;

        internal AnimatorStateInfo(string layerName, string stateName, int shortNameHash, float length, float normalizedTime)
        {
            this.layerName = layerName;
            this.stateName = stateName;
            this.shortNameHash = shortNameHash;
            stateLength = length;
            stateTime = normalizedTime;
        }

        /// <summary>True for the state's name, or its full path "Layer.State".</summary>
        public bool IsName(string name)
        {
            if (name == null || (stateName == null && shortNameHash == 0)) return false;
            if (stateName != null) return name == stateName || name == layerName + "." + stateName;
            return Animator.Hash(name) == shortNameHash;
        }

        /// <summary>The state's length in seconds.</summary>
        public float length { get { return stateLength; } }

        /// <summary>Time in the state over its length: 1 at the end of the first play, growing on.</summary>
        public float normalizedTime { get { return stateTime; } }

        /// <summary>The state's own speed (the controller's; the Animator's speed is apart).</summary>
        public float speed { get { return 1f; } }
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip, float weight) { this.clip = clip; this.weight = weight; }

        public AnimationClip clip { get; }
        internal float weight { get; }
    }
}
