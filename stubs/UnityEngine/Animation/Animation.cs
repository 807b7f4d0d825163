// Stand-in for Unity's UnityEngine.Animation (the legacy component): plays its clips by name (the
// default one without a name), and isPlaying turns false once a clip that does not loop has run its
// length in game time (Time.time). It applies no curves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        // A list, which Instantiate copies (it leaves a dictionary empty).
        readonly List<KeyValuePair<string, AnimationClip>> clips = new List<KeyValuePair<string, AnimationClip>>();
        [NonSerialized] AnimationClip playing;
        [NonSerialized] float elapsed, lastTime;

        /// <summary>The default clip, which the host sets as the scene does.</summary>
        public AnimationClip clip { get; set; }

        /// <summary>Adds a clip that Play can name, as the scene's Animations list holds it.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            clips.RemoveAll(c => c.Key == newName);
            clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
        }

        public bool isPlaying { get { Advance(); return playing != null; } }

        /// <summary>Plays the default clip; a clip already playing goes on without rewinding, as in Unity.</summary>
        public bool Play() { return Start(clip); }

        public bool Play(string animation)
        {
            var named = clips.Find(c => c.Key == animation).Value;
            if (named == null && clip != null && clip.name == animation) named = clip;
            if (named == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            return Start(named);
        }

        bool Start(AnimationClip which)
        {
            Advance();
            if (which == null) return false;
            if (!ReferenceEquals(playing, which)) elapsed = 0;
            playing = which;
            return true;
        }

        public void Stop()
        {
            Advance();
            playing = null;
            elapsed = 0;
        }

        void Advance()
        {
            float passed = Time.time - lastTime;
            lastTime = Time.time;
            if (playing == null || passed <= 0 || !isActiveAndEnabled) return;
            elapsed += passed;
            if (!playing.loops && elapsed >= playing.length) { playing = null; elapsed = 0; }
        }
    }
}
