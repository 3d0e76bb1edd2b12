// Part of the Unity engine stand-in: a particle system holds its particles and play state; it neither simulates nor draws.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    [Serializable]
    public struct MinMaxCurve
    {
        public ParticleSystemCurveMode mode;
        public float constant, constantMin, constantMax;
        public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constantMin = constantMax = constant; }
        public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = max; constantMin = min; constantMax = max; }
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }

    [Serializable]
    public struct MinMaxGradient
    {
        public Color color, colorMin, colorMax;
        public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; }
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float lifetime { get => remainingLifetime; set => remainingLifetime = value; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
            public uint randomSeed { get; set; }
        }

        // Modules are views of the system's own settings, as in the engine.
        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem s) { this.s = s; }
            public float duration { get => s.duration; set => s.duration = value; }
            public bool loop { get => s.loop; set => s.loop = value; }
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => s.startLifetimeCurve; set => s.startLifetimeCurve = value; }
            public MinMaxCurve startSpeed { get => s.startSpeedCurve; set => s.startSpeedCurve = value; }
            public MinMaxCurve startSize { get => s.startSizeCurve; set => s.startSizeCurve = value; }
            public MinMaxGradient startColor { get => s.startColorGradient; set => s.startColorGradient = value; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
        }

        [SerializeField] float duration = 5f;
        [SerializeField] bool loop = true;
        [SerializeField] bool playOnAwake = true;
        [SerializeField] MinMaxCurve startLifetimeCurve = 5f;
        [SerializeField] MinMaxCurve startSpeedCurve = 5f;
        [SerializeField] MinMaxCurve startSizeCurve = 1f;
        [SerializeField] MinMaxGradient startColorGradient = Color.white;
        [SerializeField] float simulationSpeed = 1f;
        [SerializeField] bool emissionEnabled = true;
        [SerializeField] MinMaxCurve rateOverTime = 10f;
        [SerializeField] int maxParticleCount = 1000;
        readonly List<Particle> particles = new List<Particle>();
        bool playing, paused;
        uint nextSeed;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public int maxParticles { get => maxParticleCount; set => maxParticleCount = value; }
        public float startLifetime { get => startLifetimeCurve.constant; set => startLifetimeCurve = value; }
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public bool isStopped => !playing;
        public bool isEmitting => playing && !paused && emissionEnabled;
        public int particleCount => particles.Count;

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        /// <summary>
        /// Play only sets the play flags and nothing emits over time, so rateOverTime and
        /// emission.enabled never add particles; in Unity a playing system emits at that rate.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren))
            {
                s.playing = true;
                s.paused = false;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var s in Systems(withChildren))
            {
                s.playing = s.paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                    s.particles.Clear();
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren))
                s.paused = true;
        }

        public void Clear(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren))
                s.particles.Clear();
        }

        /// <summary>
        /// Particles never age or die because nothing simulates them, so after a Stop that does not
        /// clear, IsAlive stays true until Clear or SetParticles empties the list; in Unity they
        /// die when their lifetime runs out.
        /// </summary>
        public bool IsAlive(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren))
                if (s.playing || s.particles.Count > 0)
                    return true;
            return false;
        }

        // New particles at the system's position, each with the start lifetime and its own seed.
        public void Emit(int count)
        {
            // Each particle takes the plain constant of lifetime and size (the maximum for two
            // constants) and zero velocity; Unity picks a random value between two constants and
            // sets velocity from start speed.
            for (int i = 0; i < count && particles.Count < maxParticleCount; i++)
            {
                float life = startLifetimeCurve.constant;
                particles.Add(new Particle
                {
                    position = transform.position, remainingLifetime = life, startLifetime = life,
                    startSize = startSizeCurve.constant, startColor = startColorGradient.color, randomSeed = ++nextSeed,
                });
            }
        }

        public int GetParticles(Particle[] into)
        {
            int n = Math.Min(into.Length, particles.Count);
            particles.CopyTo(0, into, 0, n);
            return n;
        }

        public void SetParticles(Particle[] from, int size)
        {
            particles.Clear();
            for (int i = 0; i < size && i < from.Length; i++)
                particles.Add(from[i]);
        }

        public void SetParticles(Particle[] from) => SetParticles(from, from.Length);
    }
}
