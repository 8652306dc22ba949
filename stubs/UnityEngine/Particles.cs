// Stand-in for Unity's particle module (UnityEngine.ParticleSystemModule): a particle system keeps its module values and whether it plays; no particle is simulated or drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each system keeps its module values in one shared Data object, and the module structs are
    /// views that read and write it. Play, Pause, Stop and Simulate only move a start time taken
    /// from Time.time and a paused flag, so isPlaying, time and IsAlive come from that clock and no
    /// particle ever exists.
    /// </summary>
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, ConeVolume = 8, Circle = 10, SingleSidedEdge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14, BoxShell = 15, BoxEdge = 16, Donut = 17, Rectangle = 18, Sprite = 19, SpriteRenderer = 20 }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

    public class ParticleSystem : Component
    {
        // The values of every module, kept here; the module structs read and write them, as the engine's do.
        internal sealed class Data
        {
            public float duration = 5f, simulationSpeed = 1f, gravityModifierValue, rateOverTimeValue = 10f, rateOverDistanceValue;
            public bool loop = true, playOnAwake = true, emissionEnabled = true, shapeEnabled = true, noiseEnabled;
            public int maxParticles = 1000;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, startDelay = 0f, gravityModifier = 0f, rateOverTime = 10f, rateOverDistance = 0f, noiseStrength = 1f;
            public MinMaxGradient startColor = Color.white;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public ParticleSystemStopAction stopAction;
            public Transform customSimulationSpace;
            public List<Burst> bursts = new List<Burst>();
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f, angle = 25f, arc = 360f;
            public Vector3 shapePosition, shapeRotation, shapeScale = Vector3.one;
            public Mesh mesh;
            public MeshRenderer meshRenderer;
            public SkinnedMeshRenderer skinnedMeshRenderer;
            public Data Copy() { var d = (Data)MemberwiseClone(); d.bursts = new List<Burst>(bursts); return d; }
        }
        Owned<Data> m_DataBox;
        internal Data m_Data => m_DataBox.Of(this, () => new Data(), d => d.Copy());
        float m_Start = -1f;
        bool m_Paused, m_Emitting;

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; constant = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.Curve && curve != null ? curve.Evaluate(time) * curveMultiplier
                : mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, 0.5f) : constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; color = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; this.gradient = gradient; }
            public Color Evaluate(float time) => mode == ParticleSystemGradientMode.Gradient && gradient != null ? gradient.Evaluate(time) : color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
        public struct Burst
        {
            public float time { get; set; }
            public MinMaxCurve count { get; set; }
            public short minCount { get => (short)count.constantMin; set => count = new MinMaxCurve(value, maxCount); }
            public short maxCount { get => (short)count.constantMax; set => count = new MinMaxCurve(minCount, value); }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }
            public float probability { get; set; }
            public Burst(float time, short count) : this() { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; probability = 1f; }
            public Burst(float time, short minCount, short maxCount) : this() { this.time = time; count = new MinMaxCurve(minCount, maxCount); cycleCount = 1; repeatInterval = 0.01f; probability = 1f; }
            public Burst(float time, MinMaxCurve count) : this() { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; probability = 1f; }
        }
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float rotation { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float startLifetime { get; set; }
            public uint randomSeed { get; set; }
        }

        public struct MainModule
        {
            readonly Data d;
            internal MainModule(Data d) { this.d = d; }
            public float duration { get => d.duration; set => d.duration = value; }
            public bool loop { get => d.loop; set => d.loop = value; }
            public bool playOnAwake { get => d.playOnAwake; set => d.playOnAwake = value; }
            public MinMaxCurve startDelay { get => d.startDelay; set => d.startDelay = value; }
            public MinMaxCurve startLifetime { get => d.startLifetime; set => d.startLifetime = value; }
            public MinMaxCurve startSpeed { get => d.startSpeed; set => d.startSpeed = value; }
            public MinMaxCurve startSize { get => d.startSize; set => d.startSize = value; }
            public MinMaxCurve startRotation { get => d.startRotation; set => d.startRotation = value; }
            public MinMaxGradient startColor { get => d.startColor; set => d.startColor = value; }
            public MinMaxCurve gravityModifier { get => d.gravityModifier; set => d.gravityModifier = value; }
            public float simulationSpeed { get => d.simulationSpeed; set => d.simulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => d.simulationSpace; set => d.simulationSpace = value; }
            public Transform customSimulationSpace { get => d.customSimulationSpace; set => d.customSimulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => d.scalingMode; set => d.scalingMode = value; }
            public ParticleSystemStopAction stopAction { get => d.stopAction; set => d.stopAction = value; }
            public int maxParticles { get => d.maxParticles; set => d.maxParticles = value; }
        }
        public struct EmissionModule
        {
            readonly Data d;
            internal EmissionModule(Data d) { this.d = d; }
            public bool enabled { get => d != null && d.emissionEnabled; set { if (d != null) d.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get => d?.rateOverTime ?? default; set { if (d != null) d.rateOverTime = value; } }
            public MinMaxCurve rateOverDistance { get => d?.rateOverDistance ?? default; set { if (d != null) d.rateOverDistance = value; } }
            public int burstCount { get => d?.bursts.Count ?? 0; set { if (d == null) return; while (d.bursts.Count < value) d.bursts.Add(new Burst(0f, 30)); if (d.bursts.Count > value) d.bursts.RemoveRange(value, d.bursts.Count - value); } }
            public Burst GetBurst(int index) => d.bursts[index];
            public void SetBurst(int index, Burst burst) { if (index >= d.bursts.Count) burstCount = index + 1; d.bursts[index] = burst; }
        }
        public struct ShapeModule
        {
            readonly Data d;
            internal ShapeModule(Data d) { this.d = d; }
            public bool enabled { get => d.shapeEnabled; set => d.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => d.shapeType; set => d.shapeType = value; }
            public float radius { get => d.radius; set => d.radius = value; }
            public float angle { get => d.angle; set => d.angle = value; }
            public float arc { get => d.arc; set => d.arc = value; }
            public Vector3 position { get => d.shapePosition; set => d.shapePosition = value; }
            public Vector3 rotation { get => d.shapeRotation; set => d.shapeRotation = value; }
            public Vector3 scale { get => d.shapeScale; set => d.shapeScale = value; }
            public Mesh mesh { get => d.mesh; set => d.mesh = value; }
            public MeshRenderer meshRenderer { get => d.meshRenderer; set => d.meshRenderer = value; }
            public SkinnedMeshRenderer skinnedMeshRenderer { get => d.skinnedMeshRenderer; set => d.skinnedMeshRenderer = value; }
        }
        public struct NoiseModule
        {
            readonly Data d;
            internal NoiseModule(Data d) { this.d = d; }
            public bool enabled { get => d.noiseEnabled; set => d.noiseEnabled = value; }
            public MinMaxCurve strength { get => d.noiseStrength; set => d.noiseStrength = value; }
        }

        public MainModule main => new MainModule(m_Data);
        public EmissionModule emission => new EmissionModule(m_Data);
        public ShapeModule shape => new ShapeModule(m_Data);
        public NoiseModule noise => new NoiseModule(m_Data);

        // The old direct properties, kept on the same values as the modules.
        public float emissionRate { get => m_Data.rateOverTime.constant; set => m_Data.rateOverTime = value; }
        public float startSize { get => m_Data.startSize.constant; set => m_Data.startSize = value; }
        public float startLifetime { get => m_Data.startLifetime.constant; set => m_Data.startLifetime = value; }
        public float startSpeed { get => m_Data.startSpeed.constant; set => m_Data.startSpeed = value; }
        public Color startColor { get => m_Data.startColor.color; set => m_Data.startColor = value; }
        public float playbackSpeed { get => m_Data.simulationSpeed; set => m_Data.simulationSpeed = value; }
        public bool loop { get => m_Data.loop; set => m_Data.loop = value; }
        public float duration => m_Data.duration;
        public int maxParticles { get => m_Data.maxParticles; set => m_Data.maxParticles = value; }

        float Lifetime => Mathf.Max(m_Data.startLifetime.constant, m_Data.startLifetime.constantMax);
        /// <summary>Playing from Play until Stop, or for a one-shot system until its duration and the particles' lifetime have passed.</summary>
        public bool isPlaying => m_Start >= 0f && !m_Paused && (m_Data.loop || (Time.time - m_Start) * m_Data.simulationSpeed < m_Data.duration + Lifetime);
        public bool isStopped => m_Start < 0f || !isPlaying && !m_Paused;
        public float time { get => m_Start < 0f ? 0f : (Time.time - m_Start) * m_Data.simulationSpeed; set => m_Start = Time.time - value / Mathf.Max(1e-6f, m_Data.simulationSpeed); }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (ps.m_Paused) { ps.m_Paused = false; continue; }
                if (!ps.isPlaying) ps.m_Start = Time.time;
                ps.m_Emitting = true;
            }
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        /// <summary>
        /// stopBehavior is ignored, so both behaviors end playback at once and IsAlive turns false
        /// immediately; in Unity, StopEmitting lets live particles finish and keeps the system
        /// alive until then.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Systems(withChildren)) { ps.m_Start = -1f; ps.m_Paused = false; ps.m_Emitting = false; }
        }
        public void Pause(bool withChildren = true) { foreach (var ps in Systems(withChildren)) if (ps.m_Start >= 0f) ps.m_Paused = true; }
        /// <summary>
        /// Empty body: nothing is removed, unlike Unity, which removes every live particle.
        /// </summary>
        public void Clear(bool withChildren = true) { }
        /// <summary>
        /// restart and fixedTimeStep are ignored, so the clock is always set to t from now and
        /// paused; Unity, with restart false, advances from the current time instead.
        /// </summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var ps in Systems(withChildren)) { ps.m_Start = Time.time - t; ps.m_Paused = true; }
        }
        /// <summary>
        /// Empty body: no particle is made, unlike Unity, which emits count particles at once.
        /// </summary>
        public void Emit(int count) { }
        public void Emit(EmitParams emitParams, int count) { }
        public bool IsAlive(bool withChildren = true) => Systems(withChildren).Any(ps => ps.isPlaying);
        /// <summary>
        /// Always returns 0 and leaves the array unchanged; Unity copies the live particles into it
        /// and returns how many there are.
        /// </summary>
        public int GetParticles(Particle[] particles) => 0;
        public int GetParticles(Particle[] particles, int size) => 0;
        public void SetParticles(Particle[] particles, int size) { }
        public void SetParticles(Particle[] particles) { }
        /// <summary>No particle touches anything: there are no collision events.</summary>
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents) { collisionEvents.Clear(); return 0; }
        public int GetCollisionEvents(GameObject go, ParticleCollisionEvent[] collisionEvents) => 0;

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
        }
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 velocity { get; internal set; }
        public Component colliderComponent { get; internal set; }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
    }
}
