// Stand-in for Unity's UnityEngine.ParticleSystem: holds its state (playing, paused, stopped, the
// emission switch and rate, start colour and delay) and counts its particles: those emitted at the
// rate or by Emit live startLifetime seconds. Its clock runs with game time (Time.time) times
// playbackSpeed while its object is active; a system that does not loop stops emitting, and stops
// playing, once its duration has passed. It moves and draws no particles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        const int maxParticles = 1000;

        public struct MinMaxCurve
        {
            internal readonly float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        /// <summary>The emission module: a view on its system, as in Unity.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.emitting; } set { system.SetEmitting(value); } }
            public MinMaxCurve rate { set { system.SetRate(value.constant); } }
        }

        enum State { Stopped, Playing, Paused }

        // Settings, as the scene's asset holds them.
        float rate = 10f;
        bool emitting = true;

        /// <summary>Settable by the host (Unity's is read-only): seconds that one cycle lasts.</summary>
        public float duration { get; set; } = 5f;
        /// <summary>Whether the system starts a new cycle after each duration.</summary>
        public bool loop { get; set; } = true;
        /// <summary>Seconds that each particle lives.</summary>
        public float startLifetime { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public float startDelay { get; set; }
        public float playbackSpeed { get { return speed; } set { Advance(); speed = value; } }
        float speed = 1f;

        // The playback, which a copy made by Instantiate does not take over.
        [NonSerialized] State state;
        [NonSerialized] float clock, lastTime, playStart;
        [NonSerialized] float? segmentStart;
        [NonSerialized] readonly List<float[]> segments = new List<float[]>(); // start, end, rate
        [NonSerialized] readonly List<KeyValuePair<float, int>> bursts = new List<KeyValuePair<float, int>>(); // death time, count

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool enableEmission { get { return emitting; } set { SetEmitting(value); } }
        public float emissionRate { get { return rate; } set { SetRate(value); } }

        public bool isPlaying { get { Advance(); return state == State.Playing; } }
        public bool isPaused { get { Advance(); return state == State.Paused; } }
        public bool isStopped { get { Advance(); return state == State.Stopped; } }

        /// <summary>The particles alive now.</summary>
        public int particleCount
        {
            get
            {
                Advance();
                float from = clock - startLifetime;
                double count = bursts.Where(b => b.Key > clock).Sum(b => b.Value);
                foreach (var s in AllSegments())
                    count += s[2] * Math.Max(0, Math.Min(s[1], clock) - Math.Max(s[0], from));
                return (int)Math.Min(maxParticles, Math.Floor(count + 1e-4));
            }
        }

        /// <summary>True while the system (and its child systems) plays or has particles alive.</summary>
        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            return Systems(withChildren).Any(s => s.isPlaying || s.particleCount > 0);
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (var s in Systems(withChildren))
            {
                s.Advance();
                if (s.state == State.Playing) continue;
                if (s.state == State.Stopped) s.playStart = s.clock;
                s.state = State.Playing;
                s.Reopen();
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (var s in Systems(withChildren)) { s.Advance(); s.state = State.Stopped; s.Reopen(); }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (var s in Systems(withChildren)) { s.Advance(); if (s.state == State.Playing) s.state = State.Paused; s.Reopen(); }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (var s in Systems(withChildren))
            {
                s.Advance();
                s.bursts.Clear();
                s.segments.Clear();
                if (s.segmentStart != null) s.segmentStart = s.clock;
            }
        }

        /// <summary>Emits count particles at once (they live startLifetime seconds).</summary>
        public void Emit(int count)
        {
            Advance();
            if (count > 0) bursts.Add(new KeyValuePair<float, int>(clock + startLifetime, count));
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren && owner != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        void SetEmitting(bool value) { Advance(); emitting = value; Reopen(); }

        void SetRate(float value) { Advance(); Close(); rate = value; Reopen(); }

        IEnumerable<float[]> AllSegments()
        {
            foreach (var s in segments) yield return s;
            if (segmentStart != null) yield return new[] { segmentStart.Value, clock, rate };
        }

        float EmitFrom { get { return playStart + startDelay; } }

        // Closes the emission under way, at the rate it had.
        void Close()
        {
            if (segmentStart != null) segments.Add(new[] { segmentStart.Value, clock, rate });
            segmentStart = null;
        }

        // Closes the emission under way and opens a new one if the system now emits.
        void Reopen()
        {
            Close();
            bool inCycle = loop || clock < EmitFrom + duration;
            if (state == State.Playing && emitting && rate > 0 && inCycle) segmentStart = Math.Max(clock, EmitFrom);
        }

        // Moves the clock on by the game time passed since the last look, while not paused and active.
        void Advance()
        {
            float passed = (Time.time - lastTime) * speed;
            lastTime = Time.time;
            if (passed <= 0 || state == State.Paused || owner == null || !owner.activeInHierarchy) return;
            float target = clock + passed, end = EmitFrom + duration;
            if (state == State.Playing && !loop && target >= end)
            {
                clock = Math.Max(clock, end);
                state = State.Stopped;
                Reopen();
            }
            clock = target;
            segments.RemoveAll(s => s[1] <= clock - startLifetime);
            bursts.RemoveAll(b => b.Key <= clock);
        }
    }
}
