// Stand-in for Unity's UnityEngine.Animator: holds its parameters (bools, floats, integers), the
// state each layer last played (by Play; the first layer starts in the state of the controller's
// first clip) with its normalized time, which runs with game time (Time.time) times speed over the
// state's clip length, and the layer weights. It applies no animation; of the transitions it runs only
// the controller's exits (a state's clip played through), in the host's frames, and on entering and
// leaving a state it calls the state machine behaviours of the controller's states.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        sealed class Layer
        {
            public string state;
            public int hash;
            public float normalizedTime;
            public float weight;
        }

        // The runtime values, which Unity does not copy to an instantiated animator.
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        [NonSerialized] readonly List<Layer> layerStates = new List<Layer>();
        [NonSerialized] float lastTime;
        // The animators whose state has an exit, moved on by the host each frame.
        static readonly List<Animator> exiting = new List<Animator>();
        float speedValue = 1f;

        RuntimeAnimatorController controller;

        public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; WatchExits(); } }

        public float speed { get { return speedValue; } set { Advance(); speedValue = value; } }

        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetInteger(string name, int value) { ints[name] = value; }

        /// <summary>Plays a state on a layer (-1: the first layer). Without a normalized time, a state that
        /// is already playing goes on as it is, as in Unity.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(LayerAt(layer), stateName, Hash(stateName), normalizedTime);
        }

        /// <summary>Plays a state by its hash; 0 is the layer's current state.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var l = LayerAt(layer);
            if (stateNameHash == 0) Enter(l, l.state, l.hash, normalizedTime);
            else Enter(l, null, stateNameHash, normalizedTime);
        }

        void Enter(Layer l, string state, int hash, float normalizedTime)
        {
            Advance();
            bool same = l.hash == hash && (l.state != null || l.hash != 0);
            if (float.IsNegativeInfinity(normalizedTime)) { if (same) return; normalizedTime = 0; }
            Switch(l, state, hash, normalizedTime);
        }

        // Leaves the layer's state and enters another, with the behaviours of both states.
        void Switch(Layer l, string state, int hash, float normalizedTime)
        {
            int index = layerStates.IndexOf(l);
            if (l.state != null || l.hash != 0)
                foreach (var b in BehavioursOf(l)) b.OnStateExit(this, GetCurrentAnimatorStateInfo(index), index);
            l.state = state;
            l.hash = hash;
            l.normalizedTime = normalizedTime;
            foreach (var b in BehavioursOf(l)) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(index), index);
        }

        IEnumerable<StateMachineBehaviour> BehavioursOf(Layer l)
        {
            var all = runtimeAnimatorController != null ? runtimeAnimatorController.behaviours : null;
            if (all == null) return new StateMachineBehaviour[0];
            return all.Where(e => l.state != null ? e.Key == l.state : Hash(e.Key) == l.hash).SelectMany(e => e.Value).ToArray();
        }

        string ExitOf(Layer l)
        {
            var exits = runtimeAnimatorController != null ? runtimeAnimatorController.exits : null;
            if (exits == null) return null;
            foreach (var e in exits) if (l.state != null ? e.Key == l.state : Hash(e.Key) == l.hash) return e.Value;
            return null;
        }

        /// <summary>An animator whose controller has exits is moved on by the host each frame from now on
        /// (the host tells it so when it is activated, an instantiated copy included).</summary>
        internal void WatchExits()
        {
            if (controller == null || controller.exits.Count == 0 || exiting.Contains(this)) return;
            exiting.Add(this);
            lastTime = Time.time;
        }

        /// <summary>Moves on each animator whose controller has exits, and passes each state whose clip has
        /// played through on to its exit, as Unity's animation update does after Update.</summary>
        internal static void UpdateExits()
        {
            foreach (var a in exiting.ToArray())
            {
                if (a.destroyed) { exiting.Remove(a); continue; }
                a.LayerAt(0);
                a.Advance();
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            var l = LayerAt(layerIndex);
            return new AnimatorStateInfo(LayerName(layerIndex), l.state, l.hash, StateLength(l), l.normalizedTime);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = ClipOf(LayerAt(layerIndex));
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(clip, 1f) };
        }

        public bool IsInTransition(int layerIndex) { return false; }

        /// <summary>The index of the controller's layer of that name, or -1.</summary>
        public int GetLayerIndex(string layerName) { return Array.IndexOf(LayerNames(), layerName); }

        public float GetLayerWeight(int layerIndex) { return LayerAt(layerIndex).weight; }

        public void SetLayerWeight(int layerIndex, float weight) { LayerAt(layerIndex).weight = weight; }

        /// <summary>Leaves the recorder's playback mode, which the stand-in never enters.</summary>
        public void StopPlayback() { }

        /// <summary>Moves the animator on by deltaTime (times speed) at once, even while disabled.</summary>
        public void Update(float deltaTime)
        {
            Advance();
            foreach (var l in layerStates) if (l.state != null || l.hash != 0) l.normalizedTime += deltaTime * speedValue / StateLength(l);
        }

        // Moves each layer's state on by the game time passed since the last look, while enabled and active.
        void Advance()
        {
            float passed = Time.time - lastTime;
            lastTime = Time.time;
            if (passed <= 0 || !isActiveAndEnabled) return;
            foreach (var l in layerStates) if (l.state != null || l.hash != 0) l.normalizedTime += passed * speedValue / StateLength(l);
            foreach (var l in layerStates.ToArray())
                for (string exit; l.normalizedTime >= 1 && (exit = ExitOf(l)) != null; )
                    Switch(l, exit, Hash(exit), (l.normalizedTime - 1) * StateLength(l) / StateLength(new Layer { state = exit }));
        }

        string[] LayerNames()
        {
            var names = runtimeAnimatorController != null ? runtimeAnimatorController.layers : null;
            return names != null && names.Length > 0 ? names : new[] { "Base Layer" };
        }

        string LayerName(int index)
        {
            var names = LayerNames();
            return index >= 0 && index < names.Length ? names[index] : "Base Layer";
        }

        Layer LayerAt(int index)
        {
            if (index < 0) index = 0;
            while (layerStates.Count <= index) layerStates.Add(new Layer { weight = layerStates.Count == 0 ? 1f : 0f });
            // The first layer starts in its default state: the one of the controller's first clip.
            var clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : null;
            var first = layerStates[0];
            if (first.state == null && first.hash == 0 && clips != null && clips.Length > 0 && clips[0] != null)
            {
                first.state = clips[0].name;
                first.hash = Hash(first.state);
            }
            return layerStates[index];
        }

        AnimationClip ClipOf(Layer l)
        {
            var clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : null;
            if (clips == null || (l.state == null && l.hash == 0)) return null;
            return clips.FirstOrDefault(c => c != null && (l.state != null ? c.name == l.state : Hash(c.name) == l.hash));
        }

        float StateLength(Layer l)
        {
            var clip = ClipOf(l);
            return clip != null && clip.length > 0 ? clip.length : 1f;
        }

        /// <summary>Unity's Animator.StringToHash: the CRC-32 of the name.</summary>
        internal static int Hash(string name)
        {
            var bytes = Encoding.UTF8.GetBytes(name ?? "");
            return (int)(ImageCodec.Crc32(bytes, 0, bytes.Length, 0xFFFFFFFFu) ^ 0xFFFFFFFFu);
        }
    }
}
