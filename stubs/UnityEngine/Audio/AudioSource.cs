// Stand-in for Unity's UnityEngine.AudioSource: holds its state (clip, volume, pitch, loop, mute,
// playback position, isPlaying) and plays no sound. The position runs with game time (Time.time)
// times the pitch while playing, so isPlaying turns false once a non-looping clip has played to its end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        AudioClip current;
        float volumeValue = 1f, pitchValue = 1f;

        // The playback, which a copy made by Instantiate does not take over.
        [NonSerialized] bool playing, paused;
        [NonSerialized] float position, lastTime;
        // Seconds left of each sound started by PlayOneShot.
        [NonSerialized] readonly List<float> oneShots = new List<float>();

        /// <summary>Setting another clip stops the one playing, as in Unity.</summary>
        public AudioClip clip
        {
            get { return current; }
            set
            {
                if (ReferenceEquals(value, current)) return;
                Advance();
                current = value;
                playing = paused = false;
                position = 0;
            }
        }

        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
        public float pitch { get { return pitchValue; } set { Advance(); pitchValue = value; } }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>True while the clip or a one-shot sound plays (not while paused).</summary>
        public bool isPlaying { get { Advance(); return !paused && (playing || oneShots.Count > 0); } }

        /// <summary>The playback position in seconds.</summary>
        public float time
        {
            get { Advance(); return position; }
            set { Advance(); position = Mathf.Max(0, value); }
        }

        /// <summary>The playback position in samples.</summary>
        public int timeSamples
        {
            get { return (int)Math.Round(time * AudioClip.frequency); }
            set { time = (float)value / AudioClip.frequency; }
        }

        /// <summary>Plays the clip from its position (from the start if it was already playing).</summary>
        public void Play()
        {
            Advance();
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (current == null) return;
            if (playing && !paused) position = 0;
            playing = true;
            paused = false;
        }

        public void Stop()
        {
            Advance();
            playing = paused = false;
            position = 0;
            oneShots.Clear();
        }

        public void Pause() { Advance(); if (playing || oneShots.Count > 0) paused = true; }

        public void UnPause() { Advance(); paused = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Advance();
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null) return;
            oneShots.Add(clip.length);
        }

        // Moves the playback on by the game time passed since the last look, times the pitch. A source
        // that was disabled, or whose object went inactive, has stopped, as Unity stops it.
        void Advance()
        {
            float now = Time.time;
            float passed = (now - lastTime) * Mathf.Abs(pitchValue);
            lastTime = now;
            if (!isActiveAndEnabled || destroyed)
            {
                playing = paused = false;
                position = 0;
                oneShots.Clear();
                return;
            }
            if (passed <= 0 || paused) return;
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] -= passed;
                if (oneShots[i] <= 0) oneShots.RemoveAt(i);
            }
            if (!playing || current == null) return;
            position += passed;
            float length = current.length;
            if (position < length) return;
            if (loop && length > 0) position %= length;
            else { playing = false; position = 0; }
        }
    }
}
