// Stand-in for Unity's animation module (UnityEngine.AnimationModule, UnityEngine.Animations): Animator keeps its parameters, layer weights and the state it was told to play (its full path under its layer's name), and tells the controller's StateMachineBehaviours; no pose is computed, IK calls do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Animator, legacy Animation and ParentConstraint with stored values. States
    /// and times are worked out from Time.time when they are read, nothing advances frame by frame,
    /// and no transition or pose is evaluated.
    /// </summary>
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum AvatarIKHint { LeftKnee, RightKnee, LeftElbow, RightElbow }
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw, UpperChest = 54, LastBone = 55
    }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_ShortHash, m_FullHash, m_TagHash;
        internal float m_Normalized, m_Length, m_Speed;
        internal bool m_Loop;
        public int fullPathHash => m_FullHash;
        public int nameHash => m_FullHash;
        public float normalizedTime => m_Normalized;
        public float length => m_Length;
        public float speed => m_Speed;
        public bool loop => m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_ShortHash || h == m_FullHash; }
        public bool IsTag(string tag) => m_TagHash != 0 && Animator.StringToHash(tag) == m_TagHash;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Motion : Object
    {
        public bool isLooping { get; set; }
    }

    public class AnimationClip : Motion
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class AnimationEvent
    {
        public float time { get; set; }
    }

    public class Avatar : Object
    {
        public bool isHuman { get; set; }
        /// <summary>
        /// Always true in this stub, while Unity reports whether the avatar was set up correctly.
        /// </summary>
        public bool isValid => true;
    }

    /// <summary>The controller's clips, parameters, layer names, states' layers, state tags and StateMachineBehaviours are set by the host that builds the object.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        public List<AnimatorControllerParameter> declaredParameters { get; } = new List<AnimatorControllerParameter>();
        public List<StateMachineBehaviour> behaviours { get; } = new List<StateMachineBehaviour>();
        /// <summary>The layers' names by index, which a state's full path starts with (unnamed: "Base Layer" for layer 0, else "Layer" and its index).</summary>
        public Dictionary<int, string> layerNames { get; } = new Dictionary<int, string>();
        public Dictionary<string, string> stateTags { get; } = new Dictionary<string, string>();
        /// <summary>The layer that holds each state, by its name (a state not listed is on layer 0).</summary>
        public Dictionary<string, int> stateLayers { get; } = new Dictionary<string, int>();
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public AnimatorOverrideController() { }
        /// <summary>
        /// Only the wrapped controller is stored, and this object's own clips, parameters and
        /// behaviours stay empty. An Animator given it therefore declares no parameters and
        /// notifies no behaviours, unlike Unity, where the override runs the wrapped controller's
        /// state machine.
        /// </summary>
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public partial class Animator
    {
        static readonly Dictionary<int, string> s_HashNames = new Dictionary<int, string>();
        sealed class State
        {
            public Dictionary<int, object> param = new Dictionary<int, object>();
            public List<int> order = new List<int>();
            public Dictionary<int, float> layerWeights = new Dictionary<int, float> { { 0, 1f } };
            public Dictionary<int, (string name, float start, float length)> states = new Dictionary<int, (string, float, float)>();
            public State Copy() => new State
            {
                param = param.ToDictionary(kv => kv.Key, kv => kv.Value is Trigger t ? new Trigger { set = t.set } : kv.Value),
                order = new List<int>(order), layerWeights = new Dictionary<int, float>(layerWeights), states = new Dictionary<int, (string, float, float)>(states),
            };
        }
        Owned<State> m_StateBox;
        State S => m_StateBox.Of(this, () => new State(), s => s.Copy());
        Dictionary<int, object> m_Params => S.param;
        List<int> m_ParamOrder => S.order;
        Dictionary<int, float> m_LayerWeights => S.layerWeights;
        Dictionary<int, (string name, float start, float length)> m_States => S.states;
        RuntimeAnimatorController m_Controller;

        /// <summary>The engine's hash of a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            int h = (int)~crc;
            if (!s_HashNames.ContainsKey(h)) s_HashNames[h] = name;
            return h;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                if (value != null)
                    foreach (var p in value.declaredParameters)
                        if (!m_Params.ContainsKey(p.nameHash))
                            Set(p.nameHash, p.type == AnimatorControllerParameterType.Float ? p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? p.defaultInt : (object)p.defaultBool);
            }
        }
        public Avatar avatar { get; set; }
        public bool isHuman => avatar != null && avatar.isHuman;
        public bool isInitialized => m_Controller != null;
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        /// <summary>
        /// Derived from the layers that have a weight, not from the controller as in Unity:
        /// SetLayerWeight(5, 0f) makes it 6 even with no such layer.
        /// </summary>
        public int layerCount => Math.Max(1, m_LayerWeights.Keys.Max() + 1);

        void Set(int id, object value) { if (!m_Params.ContainsKey(id)) m_ParamOrder.Add(id); m_Params[id] = value; }
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Set(id, value);
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Params.TryGetValue(id, out var v) && (v is bool b ? b : v is Trigger t && t.set);
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => Set(id, value);
        /// <summary>
        /// The damp and delta times are ignored and the value is set at once, whereas Unity moves
        /// it toward the target over time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Params.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => Set(id, value);
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Params.TryGetValue(id, out var v) && v is int i ? i : 0;
        // A trigger is a bool that stays set until a transition (or ResetTrigger) uses it up.
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>
        /// This stub has no transitions, so only ResetTrigger clears a trigger; Unity also consumes
        /// it when a transition fires.
        /// </summary>
        public void SetTrigger(int id) => Set(id, new Trigger { set = true });
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => Set(id, new Trigger { set = false });
        sealed class Trigger { public bool set; }

        public AnimatorControllerParameter[] parameters => m_ParamOrder.Select(ToParameter).ToArray();
        public AnimatorControllerParameter GetParameter(int index) => ToParameter(m_ParamOrder[index]);
        AnimatorControllerParameter ToParameter(int id)
        {
            object v = m_Params[id];
            return new AnimatorControllerParameter
            {
                name = s_HashNames.TryGetValue(id, out var n) ? n : id.ToString(),
                type = v is float ? AnimatorControllerParameterType.Float : v is int ? AnimatorControllerParameterType.Int : v is Trigger ? AnimatorControllerParameterType.Trigger : AnimatorControllerParameterType.Bool,
                defaultFloat = v is float f ? f : 0f, defaultInt = v is int i ? i : 0, defaultBool = v is bool b && b,
            };
        }

        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out var w) ? w : 0f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateName, layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Enter(s_HashNames.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString(), layer, normalizedTime);
        /// <summary>
        /// Jumps straight to the state and ignores the transition duration, unlike Unity, which
        /// blends over it.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateHashName, layer, normalizedTimeOffset);

        /// <summary>
        /// Any name is entered, with a length of 1 second when no clip shares its name; Unity
        /// instead warns and stays put when the state is not found. Every behaviour on the
        /// controller gets OnStateExit and OnStateEnter, not only those on the state, and
        /// OnStateUpdate is never called.
        /// </summary>
        void Enter(string stateName, int layer, float normalizedTime)
        {
            string shortName = stateName.Contains('.') ? stateName.Substring(stateName.LastIndexOf('.') + 1) : stateName;
            if (layer < 0) layer = m_Controller != null && m_Controller.stateLayers.TryGetValue(shortName, out var l) ? l : 0; // no layer: the one that holds the state
            AnimationClip clip = m_Controller?.animationClips.FirstOrDefault(c => c != null && c.name == shortName);
            float length = clip != null ? clip.length : 1f;
            bool had = m_States.ContainsKey(layer);
            AnimatorStateInfo old = GetCurrentAnimatorStateInfo(layer);
            if (had) foreach (var b in Behaviours()) b.OnStateExit(this, old, layer);
            float start = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * length / Mathf.Max(1e-6f, Mathf.Abs(speed)));
            m_States[layer] = (shortName, start, length);
            var info = GetCurrentAnimatorStateInfo(layer);
            foreach (var b in Behaviours()) b.OnStateEnter(this, info, layer);
        }
        IEnumerable<StateMachineBehaviour> Behaviours() => m_Controller != null ? m_Controller.behaviours.ToArray() : Enumerable.Empty<StateMachineBehaviour>();

        /// <summary>
        /// normalizedTime is recomputed from the start time on each read, so a speed change
        /// rescales all elapsed time. A 1 s state begun 2 s ago reads 2 at speed 1 and 4 after
        /// speed is set to 2, whereas Unity accumulates time frame by frame.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!m_States.TryGetValue(layerIndex, out var s)) return new AnimatorStateInfo { m_Speed = speed, m_Length = 0f };
            string tag = m_Controller != null && m_Controller.stateTags.TryGetValue(s.name, out var t) ? t : null;
            return new AnimatorStateInfo
            {
                m_ShortHash = StringToHash(s.name),
                m_FullHash = StringToHash((m_Controller != null && m_Controller.layerNames.TryGetValue(layerIndex, out var layer) ? layer : layerIndex == 0 ? "Base Layer" : "Layer" + layerIndex) + "." + s.name),
                m_TagHash = tag != null ? StringToHash(tag) : 0,
                m_Length = s.length, m_Speed = speed,
                m_Normalized = enabled ? (Time.time - s.start) * speed / Mathf.Max(1e-6f, s.length) : 0f,
            };
        }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (!m_States.TryGetValue(layerIndex, out var s)) return new AnimatorClipInfo[0];
            AnimationClip clip = m_Controller?.animationClips.FirstOrDefault(c => c != null && c.name == s.name);
            return clip != null ? new[] { new AnimatorClipInfo { clip = clip, weight = 1f } } : new AnimatorClipInfo[0];
        }
        public T GetBehaviour<T>() where T : StateMachineBehaviour => Behaviours().OfType<T>().FirstOrDefault();
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => Behaviours().OfType<T>().ToArray();

        public void Rebind() { m_States.Clear(); }
        /// <summary>
        /// Does nothing here; Unity evaluates the Animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
        public void StartPlayback() { }
        public void StopPlayback() { }
        /// <summary>
        /// Always null here, unlike Unity, which returns the bone's Transform on a humanoid.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => null;

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { }
        public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) { }
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        /// <summary>
        /// Never advances by itself in this stub; Unity moves it forward while the state plays.
        /// </summary>
        public float time { get; set; }
        public float normalizedTime { get => clip != null && clip.length > 0 ? time / clip.length : 0f; set => time = value * (clip != null ? clip.length : 0f); }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>The legacy Animation component: clips by name, the one playing and since when.</summary>
    public class Animation : Behaviour, IEnumerable<AnimationState>
    {
        Owned<List<AnimationState>> m_StatesBox;
        List<AnimationState> m_States => m_StatesBox.Of(this, () => new List<AnimationState>(), l =>
        {
            var copy = l.Select(s => new AnimationState { name = s.name, clip = s.clip, time = s.time, speed = s.speed, weight = s.weight, enabled = s.enabled, wrapMode = s.wrapMode }).ToList();
            m_Playing = m_Playing != null ? copy[l.IndexOf(m_Playing)] : null;
            return copy;
        });
        AnimationState m_Playing;
        float m_Started;
        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public void AddClip(AnimationClip clip, string newName) { RemoveClip(newName); m_States.Add(new AnimationState { name = newName, clip = clip }); }
        public void RemoveClip(string clipName) => m_States.RemoveAll(s => s.name == clipName);
        public bool isPlaying => m_Playing != null && IsPlaying(m_Playing.name);
        public bool IsPlaying(string name)
        {
            if (m_Playing == null || m_Playing.name != name) return false;
            var w = m_Playing.wrapMode != WrapMode.Default ? m_Playing.wrapMode : wrapMode;
            return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever || Time.time - m_Started < m_Playing.length / Mathf.Max(1e-6f, Mathf.Abs(m_Playing.speed));
        }
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null && clip != null && clip.name == animation) { AddClip(clip, animation); s = this[animation]; }
            if (s == null) return false;
            if (m_Playing != null) m_Playing.enabled = false;
            m_Playing = s; s.enabled = true; s.time = 0f; m_Started = Time.time;
            return true;
        }
        public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
        public void Stop() { if (m_Playing != null) m_Playing.enabled = false; m_Playing = null; }
        public void Stop(string name) { if (m_Playing != null && m_Playing.name == name) Stop(); }
        /// <summary>
        /// Applies no pose, unlike Unity, which samples the current states onto the transforms.
        /// </summary>
        public void Sample() { }
        public IEnumerator<AnimationState> GetEnumerator() => m_States.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    public interface IConstraint
    {
        bool constraintActive { get; set; }
        int sourceCount { get; }
        int AddSource(ConstraintSource source);
        void RemoveSource(int index);
    }

    /// <summary>Keeps its sources and offsets; the pose is not driven.</summary>
    public class ParentConstraint : Behaviour, IConstraint
    {
        Owned<List<ConstraintSource>> m_SourcesBox;
        Owned<List<Vector3>> m_TranslationBox, m_RotationBox;
        List<ConstraintSource> m_Sources => m_SourcesBox.Of(this, () => new List<ConstraintSource>(), l => new List<ConstraintSource>(l));
        List<Vector3> m_Translation => m_TranslationBox.Of(this, () => new List<Vector3>(), l => new List<Vector3>(l));
        List<Vector3> m_Rotation => m_RotationBox.Of(this, () => new List<Vector3>(), l => new List<Vector3>(l));
        public bool constraintActive { get; set; }
        public bool locked { get; set; }
        public float weight { get; set; } = 1f;
        public int sourceCount => m_Sources.Count;
        public int AddSource(ConstraintSource source) { m_Sources.Add(source); m_Translation.Add(Vector3.zero); m_Rotation.Add(Vector3.zero); return m_Sources.Count - 1; }
        public void RemoveSource(int index) { m_Sources.RemoveAt(index); m_Translation.RemoveAt(index); m_Rotation.RemoveAt(index); }
        public void SetTranslationOffset(int index, Vector3 value) => m_Translation[index] = value;
    }
}
