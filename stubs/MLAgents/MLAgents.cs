// Stand-in for Unity's ML-Agents package: the academy steps its agents once a frame; an agent that asked for a decision collects observations and is given actions by its Heuristic (no trained model runs).
using System;
using System.Collections.Generic;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using UnityEngine;

namespace Unity.MLAgents.Actuators
{
    /// <summary>A window onto an action array.</summary>
    public readonly struct ActionSegment<T> where T : struct
    {
        public readonly T[] Array;
        public readonly int Offset;
        public readonly int Length;
        public static ActionSegment<T> Empty => new ActionSegment<T>(System.Array.Empty<T>());

        public ActionSegment(T[] actionArray) : this(actionArray, 0, actionArray?.Length ?? 0) { }
        public ActionSegment(T[] actionArray, int offset, int length)
        {
            Array = actionArray ?? System.Array.Empty<T>();
            Offset = offset;
            Length = length;
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Length) throw new IndexOutOfRangeException($"Index out of bounds, expected a number between 0 and {Length}");
                return Array[Offset + index];
            }
            set
            {
                if (index < 0 || index >= Length) throw new IndexOutOfRangeException($"Index out of bounds, expected a number between 0 and {Length}");
                Array[Offset + index] = value;
            }
        }

        public void Clear() => System.Array.Clear(Array, Offset, Length);
    }

    /// <summary>The continuous and discrete actions given to an agent.</summary>
    public readonly struct ActionBuffers
    {
        public ActionSegment<float> ContinuousActions { get; }
        public ActionSegment<int> DiscreteActions { get; }
        public static ActionBuffers Empty => new ActionBuffers(ActionSegment<float>.Empty, ActionSegment<int>.Empty);

        public ActionBuffers(float[] continuousActions, int[] discreteActions)
            : this(new ActionSegment<float>(continuousActions), new ActionSegment<int>(discreteActions)) { }
        public ActionBuffers(ActionSegment<float> continuousActions, ActionSegment<int> discreteActions)
        {
            ContinuousActions = continuousActions;
            DiscreteActions = discreteActions;
        }

        public void Clear() { ContinuousActions.Clear(); DiscreteActions.Clear(); }
    }

    /// <summary>How many continuous actions an agent takes, and the size of each discrete branch.</summary>
    public struct ActionSpec
    {
        public int NumContinuousActions;
        public int[] BranchSizes;
        public int NumDiscreteActions => BranchSizes?.Length ?? 0;

        public ActionSpec(int numContinuousActions, int[] discreteBranchSizes)
        {
            NumContinuousActions = numContinuousActions;
            BranchSizes = discreteBranchSizes ?? Array.Empty<int>();
        }

        public static ActionSpec MakeDiscrete(params int[] branchSizes) => new ActionSpec(0, branchSizes);
    }
}

namespace Unity.MLAgents.Sensors
{
    /// <summary>Collects the float observations an agent adds.</summary>
    public class VectorSensor
    {
        readonly List<float> m_Observations = new List<float>();
        public string Name { get; }
        public int ObservationSize { get; }

        public VectorSensor(int observationSize, string name = null)
        {
            ObservationSize = observationSize;
            Name = name ?? "VectorSensor_size" + observationSize;
        }

        public void Reset() => m_Observations.Clear();
        public void AddObservation(float observation) => m_Observations.Add(observation);
        public void AddObservation(int observation) => m_Observations.Add(observation);
        public void AddObservation(bool observation) => m_Observations.Add(observation ? 1f : 0f);
        public void AddObservation(Vector2 observation) { m_Observations.Add(observation.x); m_Observations.Add(observation.y); }
        public void AddObservation(Vector3 observation) { m_Observations.Add(observation.x); m_Observations.Add(observation.y); m_Observations.Add(observation.z); }
        public void AddObservation(Quaternion observation) { m_Observations.Add(observation.x); m_Observations.Add(observation.y); m_Observations.Add(observation.z); m_Observations.Add(observation.w); }
        public void AddObservation(IList<float> observation) { foreach (float f in observation) m_Observations.Add(f); }
    }
}

namespace Unity.MLAgents
{
    /// <summary>
    /// The environment's stepper, made on first read of Instance. Each frame (EngineHost.Tick) it raises
    /// AgentPreStep with the step count, then the agents that asked decide and act.
    /// </summary>
    public class Academy : IDisposable
    {
        static Academy s_Instance;
        public static bool IsInitialized => s_Instance != null;
        // Hooked anew on each read: EngineHost.Reset() clears Tick at the end of a run.
        public static Academy Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = new Academy();
                EngineHost.Tick -= s_Instance.OnTick;
                EngineHost.Tick += s_Instance.OnTick;
                return s_Instance;
            }
        }

        public int StepCount { get; private set; }
        public int EpisodeCount { get; internal set; }
        public bool AutomaticSteppingEnabled { get; set; } = true;

        public event Action<int> AgentPreStep;
        internal readonly List<Agent> m_Agents = new List<Agent>();

        // The step runs from the player loop: an exception from an agent is logged, as the engine logs a behaviour's, and the frame goes on.
        void OnTick()
        {
            if (!AutomaticSteppingEnabled) return;
            try { EnvironmentStep(); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>One step: pre-step listeners, decisions for agents that requested them, then actions.</summary>
        public void EnvironmentStep()
        {
            AgentPreStep?.Invoke(StepCount);
            foreach (Agent a in m_Agents.ToArray()) if (a != null) a.DecideIfRequested();
            foreach (Agent a in m_Agents.ToArray()) if (a != null) a.ActIfRequested();
            StepCount++;
        }

        public void Dispose()
        {
            EngineHost.Tick -= OnTick;
            if (s_Instance == this) s_Instance = null;
        }
    }

    /// <summary>
    /// An agent. While enabled it is stepped by the academy: RequestDecision makes it collect observations and
    /// take new actions from Heuristic; RequestAction repeats the last actions. EndEpisode (or MaxStep) starts a
    /// new episode with OnEpisodeBegin.
    /// </summary>
    public class Agent : MonoBehaviour
    {
        public int MaxStep;
        /// <summary>The actions the agent takes (its behaviour parameters' action spec).</summary>
        public ActionSpec actionSpec = ActionSpec.MakeDiscrete();

        public int StepCount { get; private set; }
        public int CompletedEpisodes { get; private set; }
        float m_Reward, m_CumulativeReward;
        bool m_Initialized, m_DecisionRequested, m_ActionRequested;
        ActionBuffers m_LastActions = ActionBuffers.Empty;
        readonly VectorSensor m_Sensor = new VectorSensor(0);

        protected virtual void OnEnable()
        {
            Academy.Instance.m_Agents.Add(this);
            if (!m_Initialized)
            {
                m_Initialized = true;
                Initialize();
                OnEpisodeBegin();
            }
        }

        protected virtual void OnDisable()
        {
            if (Academy.IsInitialized) Academy.Instance.m_Agents.Remove(this);
        }

        public virtual void Initialize() { }
        public virtual void OnEpisodeBegin() { }
        public virtual void CollectObservations(VectorSensor sensor) { }
        public virtual void OnActionReceived(ActionBuffers actions) { }
        public virtual void Heuristic(in ActionBuffers actionsOut) { }

        public void RequestDecision() { m_DecisionRequested = true; m_ActionRequested = true; }
        public void RequestAction() => m_ActionRequested = true;

        public void AddReward(float increment) { m_Reward += increment; m_CumulativeReward += increment; }

        public void EndEpisode()
        {
            CompletedEpisodes++;
            Academy.Instance.EpisodeCount++;
            StepCount = 0;
            m_Reward = m_CumulativeReward = 0f;
            m_DecisionRequested = m_ActionRequested = false;
            OnEpisodeBegin();
        }

        internal void DecideIfRequested()
        {
            if (!m_DecisionRequested) return;
            m_DecisionRequested = false;
            m_Sensor.Reset();
            CollectObservations(m_Sensor);
            var actions = new ActionBuffers(new float[actionSpec.NumContinuousActions], new int[actionSpec.NumDiscreteActions]);
            Heuristic(in actions);
            m_LastActions = actions;
            m_Reward = 0f;
        }

        internal void ActIfRequested()
        {
            if (!m_ActionRequested) return;
            m_ActionRequested = false;
            OnActionReceived(m_LastActions);
            StepCount++;
            if (MaxStep > 0 && StepCount >= MaxStep) EndEpisode();
        }
    }
}
