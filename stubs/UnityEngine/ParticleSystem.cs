// Stand-in for UnityEngine.ParticleSystem and its modules: settings kept, particles emitted and aged by the clock
// (emission rate, lifetime, duration, looping); nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode
    {
        Constant,
        Curve,
        TwoCurves,
        TwoConstants
    }

    /// <summary>
    /// Only the single-colour and two-colour modes exist here; Unity also has gradient,
    /// two-gradient and random-colour modes, so in this stub time never changes a colour.
    /// </summary>
    public enum ParticleSystemGradientMode
    {
        Color,
        TwoColors = 2
    }

    public enum ParticleSystemSimulationSpace
    {
        Local,
        World,
        Custom
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public enum ParticleSystemAnimationType
    {
        WholeSheet,
        SingleRow
    }

    /// <summary>Settings and state of one system, shared by its module views.</summary>
    [Serializable]
    internal sealed class ParticleSettings
    {
        public float duration = 5f;
        public bool loop = true;
        public ParticleSystem.MinMaxCurve startDelay = 0f;
        public ParticleSystem.MinMaxCurve startLifetime = 5f;
        public ParticleSystem.MinMaxCurve startSpeed = 5f;
        public ParticleSystem.MinMaxCurve startSize = 1f;
        public ParticleSystem.MinMaxCurve startRotation = 0f;
        public ParticleSystem.MinMaxGradient startColor = Color.white;
        public float simulationSpeed = 1f;
        public bool playOnAwake = true;
        public int maxParticles = 1000;
        public ParticleSystemSimulationSpace simulationSpace;
        public bool useUnscaledTime;
        public bool emissionEnabled = true;
        public ParticleSystem.MinMaxCurve rateOverTime = 10f;
        public bool sheetEnabled;
        public int numTilesX = 1;
        public int numTilesY = 1;
        public ParticleSystemAnimationType animation;
        public ParticleSystem.MinMaxCurve frameOverTime = 0f;
        public ParticleSystem.MinMaxCurve startFrame = 0f;
        public int cycleCount = 1;
        public int rowIndex;
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            private ParticleSystemCurveMode m_Mode;
            private float m_ConstantMin;
            private float m_ConstantMax;
            private AnimationCurve m_CurveMin;
            private AnimationCurve m_CurveMax;
            private float m_CurveMultiplier;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
                m_CurveMin = null;
                m_CurveMax = null;
                m_CurveMultiplier = 0f;
            }

            public MinMaxCurve(float min, float max) : this(max)
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_ConstantMin = min;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve) : this(0f)
            {
                m_Mode = ParticleSystemCurveMode.Curve;
                m_CurveMultiplier = multiplier;
                m_CurveMax = curve;
            }

            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this(multiplier, max)
            {
                m_Mode = ParticleSystemCurveMode.TwoCurves;
                m_CurveMin = min;
            }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public AnimationCurve curveMin { get { return m_CurveMin; } set { m_CurveMin = value; } }
            public AnimationCurve curveMax { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }

            public float Evaluate(float time)
            {
                return Evaluate(time, 1f);
            }

            /// <summary>The value at a normalized time; lerpFactor picks between min and max where there are two.</summary>
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.TwoConstants:
                        return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve:
                        return m_CurveMax != null ? m_CurveMax.Evaluate(time) * m_CurveMultiplier : 0f;
                    case ParticleSystemCurveMode.TwoCurves:
                        float min = m_CurveMin != null ? m_CurveMin.Evaluate(time) : 0f;
                        float max = m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f;
                        return Mathf.Lerp(min, max, lerpFactor) * m_CurveMultiplier;
                    default:
                        return m_ConstantMax;
                }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            private ParticleSystemGradientMode m_Mode;
            private Color m_ColorMin;
            private Color m_ColorMax;

            public MinMaxGradient(Color color)
            {
                m_Mode = ParticleSystemGradientMode.Color;
                m_ColorMin = Color.black;
                m_ColorMax = color;
            }

            public MinMaxGradient(Color min, Color max) : this(max)
            {
                m_Mode = ParticleSystemGradientMode.TwoColors;
                m_ColorMin = min;
            }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
            public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }

            /// <summary>The colour; lerpFactor picks between the two where there are two.</summary>
            public Color Evaluate(float time, float lerpFactor)
            {
                return m_Mode == ParticleSystemGradientMode.TwoColors ? Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor) : m_ColorMax;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Vector3 angularVelocity3D { get; set; }
            public Vector3 axisOfRotation { get; set; }
            public Vector3 rotation3D { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public Vector3 startSize3D { get; set; }
            public uint randomSeed { get; set; }

            public float angularVelocity
            {
                get { return angularVelocity3D.z; }
                set { angularVelocity3D = new Vector3(0f, 0f, value); }
            }

            public float rotation
            {
                get { return rotation3D.z; }
                set { rotation3D = new Vector3(0f, 0f, value); }
            }

            public float startSize
            {
                get { return startSize3D.x; }
                set { startSize3D = new Vector3(value, value, value); }
            }

            public float lifetime
            {
                get { return remainingLifetime; }
                set { remainingLifetime = value; }
            }
        }

        public struct MainModule
        {
            internal readonly ParticleSettings s;

            internal MainModule(ParticleSettings settings)
            {
                s = settings;
            }

            public float duration { get { return s.duration; } set { s.duration = value; } }
            public bool loop { get { return s.loop; } set { s.loop = value; } }
            public MinMaxCurve startDelay { get { return s.startDelay; } set { s.startDelay = value; } }
            public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
            public MinMaxCurve startSize { get { return s.startSize; } set { s.startSize = value; } }
            public MinMaxCurve startRotation { get { return s.startRotation; } set { s.startRotation = value; } }
            public MinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
            public float simulationSpeed { get { return s.simulationSpeed; } set { s.simulationSpeed = value; } }
            public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
            public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return s.simulationSpace; } set { s.simulationSpace = value; } }
            public bool useUnscaledTime { get { return s.useUnscaledTime; } set { s.useUnscaledTime = value; } }
        }

        public struct EmissionModule
        {
            internal readonly ParticleSettings s;

            internal EmissionModule(ParticleSettings settings)
            {
                s = settings;
            }

            public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value; } }
            /// <summary>
            /// This reads and writes the constant whatever the mode, so in Curve or TwoCurves mode
            /// it leaves alone the curve multiplier that Evaluate uses, unlike Unity, where this
            /// multiplier scales the curve.
            /// </summary>
            public float rateOverTimeMultiplier { get { return s.rateOverTime.constant; } set { s.rateOverTime.constant = value; } }
        }

        public struct TextureSheetAnimationModule
        {
            internal readonly ParticleSettings s;

            internal TextureSheetAnimationModule(ParticleSettings settings)
            {
                s = settings;
            }

            public bool enabled { get { return s.sheetEnabled; } set { s.sheetEnabled = value; } }
            public int numTilesX { get { return s.numTilesX; } set { s.numTilesX = value; } }
            public int numTilesY { get { return s.numTilesY; } set { s.numTilesY = value; } }
            public ParticleSystemAnimationType animation { get { return s.animation; } set { s.animation = value; } }
            public MinMaxCurve frameOverTime { get { return s.frameOverTime; } set { s.frameOverTime = value; } }
            public MinMaxCurve startFrame { get { return s.startFrame; } set { s.startFrame = value; } }
            public int cycleCount { get { return s.cycleCount; } set { s.cycleCount = value; } }
            public int rowIndex { get { return s.rowIndex; } set { s.rowIndex = value; } }
        }

        internal ParticleSettings m_Settings = new ParticleSettings();
        private List<Particle> m_Particles = new List<Particle>();
        private bool m_Playing;
        private bool m_Paused;
        private bool m_Emitting;
        private bool m_Touched;
        private float m_Time;
        private float m_EmitCarry;
        private float m_LastStep = -1f;
        private readonly System.Random m_Random = new System.Random();

        public MainModule main
        {
            get { return new MainModule(m_Settings); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(m_Settings); }
        }

        public TextureSheetAnimationModule textureSheetAnimation
        {
            get { return new TextureSheetAnimationModule(m_Settings); }
        }

        // The members Unity kept from before the modules.

        public float emissionRate
        {
            get { return m_Settings.rateOverTime.constant; }
            set { m_Settings.rateOverTime = value; }
        }

        public bool enableEmission
        {
            get { return m_Settings.emissionEnabled; }
            set { m_Settings.emissionEnabled = value; }
        }

        public Color startColor
        {
            get { return m_Settings.startColor.color; }
            set { m_Settings.startColor = value; }
        }

        public float startSize
        {
            get { return m_Settings.startSize.constant; }
            set { m_Settings.startSize = value; }
        }

        public float startLifetime
        {
            get { return m_Settings.startLifetime.constant; }
            set { m_Settings.startLifetime = value; }
        }

        public float startSpeed
        {
            get { return m_Settings.startSpeed.constant; }
            set { m_Settings.startSpeed = value; }
        }

        public float startDelay
        {
            get { return m_Settings.startDelay.constant; }
            set { m_Settings.startDelay = value; }
        }

        public float startRotation
        {
            get { return m_Settings.startRotation.constant; }
            set { m_Settings.startRotation = value; }
        }

        public bool loop
        {
            get { return m_Settings.loop; }
            set { m_Settings.loop = value; }
        }

        public bool playOnAwake
        {
            get { return m_Settings.playOnAwake; }
            set { m_Settings.playOnAwake = value; }
        }

        public float playbackSpeed
        {
            get { return m_Settings.simulationSpeed; }
            set { m_Settings.simulationSpeed = value; }
        }

        public float duration
        {
            get { return m_Settings.duration; }
        }

        public int maxParticles
        {
            get { return m_Settings.maxParticles; }
            set { m_Settings.maxParticles = value; }
        }

        public ParticleSystemSimulationSpace simulationSpace
        {
            get { return m_Settings.simulationSpace; }
            set { m_Settings.simulationSpace = value; }
        }

        /// <summary>
        /// The seed is stored but never read: m_Random comes from a parameterless System.Random, so
        /// emission differs from run to run, whereas Unity repeats the same emission for a fixed
        /// seed when the automatic seed is off.
        /// </summary>
        public uint randomSeed { get; set; }
        // State

        public bool isPlaying
        {
            get
            {
                Step();
                return m_Playing && !m_Paused;
            }
        }

        public bool isEmitting
        {
            get
            {
                Step();
                return m_Playing && m_Emitting && !m_Paused;
            }
        }

        public bool isStopped
        {
            get
            {
                Step();
                return !m_Playing;
            }
        }

        public bool isPaused
        {
            get { return m_Paused; }
        }

        public float time
        {
            get
            {
                Step();
                return m_Time;
            }
            set { m_Time = value; }
        }

        public int particleCount
        {
            get
            {
                Step();
                return m_Particles.Count;
            }
        }

        private float Now
        {
            get { return m_Settings.useUnscaledTime ? Time.unscaledTime : Time.time; }
        }

        /// <summary>
        /// Brings the system up to the clock: a system set to play on awake starts the first time it is
        /// seen active; while playing it emits at its rate until its duration ends (unless looping),
        /// and particles age and die.
        /// </summary>
        private void Step()
        {
            // Unity simulates every frame, but this system only advances when a state property,
            // Play, Stop, Pause, Emit or Simulate calls Step, and it then covers all the time
            // since the previous call in one go; the first call only records the time.
            float now = Now;
            if (!m_Touched && m_Settings.playOnAwake && gameObject != null && gameObject.activeInHierarchy)
            {
                m_Touched = true;
                Start(now);
            }
            if (m_LastStep < 0f || m_Paused)
            {
                m_LastStep = now;
                return;
            }
            float dt = (now - m_LastStep) * m_Settings.simulationSpeed;
            m_LastStep = now;
            if (dt <= 0f)
            {
                return;
            }
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f)
                {
                    m_Particles.RemoveAt(i);
                    continue;
                }
                // Particles only travel in a straight line at their start velocity; gravity, drag,
                // size or colour over lifetime and Unity's other modules are not simulated.
                p.position += p.velocity * dt;
                m_Particles[i] = p;
            }
            if (!m_Playing)
            {
                return;
            }
            // Only the constant of startDelay is read, so a two-constant delay always uses its
            // upper value and a curve delay uses zero, whereas Unity picks a delay between the two
            // constants.
            float delay = m_Settings.startDelay.constant;
            float before = m_Time;
            m_Time += dt;
            if (m_Emitting && m_Settings.emissionEnabled)
            {
                float from = Mathf.Max(before, delay);
                float to = m_Settings.loop ? m_Time : Mathf.Min(m_Time, delay + m_Settings.duration);
                if (to > from)
                {
                    float phase = m_Settings.duration > 0f ? ((from - delay) % m_Settings.duration) / m_Settings.duration : 0f;
                    // The rate is read once per step, at the phase where that step's emission
                    // starts, so a long gap between reads uses that one rate for the whole span.
                    float count = (to - from) * m_Settings.rateOverTime.Evaluate(phase) + m_EmitCarry;
                    int whole = (int)count;
                    m_EmitCarry = count - whole;
                    // Particles emitted earlier in the step have aged since.
                    for (int i = 0; i < whole; i++)
                    {
                        float age = m_Time - (from + (i + 0.5f) * (to - from) / whole);
                        int first = m_Particles.Count;
                        EmitCount(1);
                        if (m_Particles.Count > first)
                        {
                            Particle p = m_Particles[first];
                            p.remainingLifetime -= age;
                            p.position += p.velocity * age;
                            if (p.remainingLifetime > 0f)
                            {
                                m_Particles[first] = p;
                            }
                            else
                            {
                                m_Particles.RemoveAt(first);
                            }
                        }
                    }
                }
            }
            if (!m_Settings.loop && m_Time >= delay + m_Settings.duration)
            {
                m_Emitting = false;
                if (m_Particles.Count == 0)
                {
                    m_Playing = false;
                }
            }
            if (!m_Emitting && m_Particles.Count == 0)
            {
                m_Playing = false;
            }
        }

        private void Start(float now)
        {
            m_Playing = true;
            m_Emitting = true;
            m_Paused = false;
            m_Time = 0f;
            m_EmitCarry = 0f;
            m_LastStep = now;
        }

        private ParticleSystem[] Children(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Children(withChildren))
            {
                ps.Step();
                ps.m_Touched = true;
                if (ps.m_Paused)
                {
                    ps.m_Paused = false;
                    ps.m_LastStep = ps.Now;
                }
                else if (!ps.m_Playing || !ps.m_Emitting)
                {
                    ps.Start(ps.Now);
                }
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        /// <summary>Stops emitting; the particles left live out their lives unless cleared.</summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Children(withChildren))
            {
                ps.Step();
                ps.m_Touched = true;
                ps.m_Emitting = false;
                ps.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps.m_Particles.Clear();
                }
                if (ps.m_Particles.Count == 0)
                {
                    ps.m_Playing = false;
                }
                ps.m_Time = 0f;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Children(withChildren))
            {
                ps.Step();
                ps.m_Touched = true;
                if (ps.m_Playing)
                {
                    ps.m_Paused = true;
                }
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Children(withChildren))
            {
                ps.m_Particles.Clear();
                ps.m_EmitCarry = 0f;
            }
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        public bool IsAlive(bool withChildren)
        {
            return Children(withChildren).Any(ps => ps.isPlaying || ps.particleCount > 0);
        }

        /// <summary>Runs the system on by t seconds at once.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (ParticleSystem ps in Children(withChildren))
            {
                ps.m_Touched = true;
                if (restart)
                {
                    ps.m_Particles.Clear();
                    ps.Start(ps.Now);
                }
                // fixedTimeStep is ignored, and all of t runs as a single step, whereas Unity cuts
                // it into fixed steps when that flag is true.
                ps.m_LastStep = ps.Now - t / Mathf.Max(ps.m_Settings.simulationSpeed, 1e-6f);
                ps.Step();
                ps.m_Paused = true;
            }
        }

        public void Emit(int count)
        {
            Step();
            EmitCount(count);
        }

        private void EmitCount(int count)
        {
            for (int i = 0; i < count && m_Particles.Count < m_Settings.maxParticles; i++)
            {
                float r = (float)m_Random.NextDouble();
                Particle p = new Particle();
                // Start values in curve mode are read at time 0 for every particle, whereas Unity
                // reads them at the system's current point within its duration.
                p.startLifetime = m_Settings.startLifetime.Evaluate(0f, r);
                p.remainingLifetime = p.startLifetime;
                p.startSize = m_Settings.startSize.Evaluate(0f, r);
                p.rotation = m_Settings.startRotation.Evaluate(0f, r);
                p.startColor = m_Settings.startColor.Evaluate(0f, r);
                // Start positions ignore the shape module, the transform and simulationSpace: each
                // particle starts a random distance of up to one unit from the origin, along a
                // random direction, and moves outward along it, whereas Unity's default shape
                // emits from a cone.
                Vector3 dir = RandomDirection();
                p.position = dir * (float)m_Random.NextDouble();
                p.velocity = dir * m_Settings.startSpeed.Evaluate(0f, r);
                p.randomSeed = (uint)m_Random.Next();
                m_Particles.Add(p);
            }
        }

        private Vector3 RandomDirection()
        {
            float z = (float)m_Random.NextDouble() * 2f - 1f;
            float angle = (float)m_Random.NextDouble() * Mathf.PI * 2f;
            float r = Mathf.Sqrt(1f - z * z);
            return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
        }

        public void Emit(Particle particle)
        {
            Step();
            if (m_Particles.Count < m_Settings.maxParticles)
            {
                m_Particles.Add(particle);
            }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public Material trailMaterial { get; set; }
    }
}
