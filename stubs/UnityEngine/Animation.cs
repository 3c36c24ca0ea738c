// Stand-in for Unity's animation: clips with curves and lengths, the legacy Animation component and the Animator,
// which keep their states and times by the clock. Nothing moves on screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    public sealed class AnimationClip : Object
    {
        private readonly Dictionary<string, AnimationCurve> m_Curves = new Dictionary<string, AnimationCurve>();
        private float m_Length;

        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        /// <summary>The time of the last key of any curve.</summary>
        public float length
        {
            get { return m_Length; }
        }

        public bool isLooping
        {
            get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; }
        }

        public bool empty
        {
            get { return m_Curves.Count == 0; }
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string key = relativePath + "/" + type.Name + "." + propertyName;
            if (curve == null)
            {
                m_Curves.Remove(key);
            }
            else
            {
                m_Curves[key] = curve;
            }
            Measure();
        }

        public void ClearCurves()
        {
            m_Curves.Clear();
            Measure();
        }

        private void Measure()
        {
            float length = 0f;
            foreach (AnimationCurve curve in m_Curves.Values)
            {
                Keyframe[] keys = curve.keys;
                if (keys.Length > 0)
                {
                    length = Mathf.Max(length, keys[keys.Length - 1].time);
                }
            }
            m_Length = length;
        }
    }

    /// <summary>One clip of an Animation component, timed by the clock from when it was played.</summary>
    public sealed class AnimationState
    {
        private float m_Time;
        private float m_SyncedAt;
        private bool m_Enabled;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        private float m_Speed = 1f;

        public float speed
        {
            get { return m_Speed; }
            set
            {
                Sync();
                m_Speed = value;
            }
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                Sync();
                m_Enabled = value;
            }
        }

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public float time
        {
            get
            {
                Sync();
                return m_Time;
            }
            set
            {
                m_Time = value;
                m_SyncedAt = Time.time;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 1f; }
            set { time = value * length; }
        }

        internal bool Loops
        {
            get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever; }
        }

        /// <summary>Playing while enabled and (for a clip that does not loop) not past its end.</summary>
        internal bool Playing
        {
            get { return enabled && (Loops || time < length); }
        }

        private void Sync()
        {
            float now = Time.time;
            if (m_Enabled)
            {
                m_Time += (now - m_SyncedAt) * m_Speed;
            }
            m_SyncedAt = now;
        }

        internal void Start()
        {
            time = m_Speed < 0f ? length : 0f;
            enabled = true;
        }
    }

    public sealed class Animation : Behaviour
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();
        // the clips by name, which a copy (Instantiate) takes over and makes its own states of
        private List<string> m_ClipNames = new List<string>();
        private List<AnimationClip> m_Clips = new List<AnimationClip>();
        private AnimationClip m_Clip;

        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (value != null && GetState(value.name) == null)
                {
                    AddClip(value, value.name);
                }
            }
        }

        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public bool isPlaying
        {
            get { return States.Any(s => s.Playing); }
        }

        public AnimationState this[string name]
        {
            get { return GetState(name); }
        }

        private AnimationState GetState(string name)
        {
            return States.FirstOrDefault(s => s.name == name);
        }

        public int GetClipCount()
        {
            return States.Count;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = GetState(name);
            return state != null ? state.clip : null;
        }

        /// <summary>The states, one a clip (a copy's made as it is first used).</summary>
        private List<AnimationState> States
        {
            get
            {
                for (int i = m_States.Count; i < m_ClipNames.Count; i++)
                {
                    AddState(m_Clips[i], m_ClipNames[i]);
                }
                return m_States;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            States.RemoveAll(s => s.name == newName);
            int index = m_ClipNames.IndexOf(newName);
            if (index >= 0)
            {
                m_ClipNames.RemoveAt(index);
                m_Clips.RemoveAt(index);
            }
            m_ClipNames.Add(newName);
            m_Clips.Add(clip);
            AddState(clip, newName);
        }

        private void AddState(AnimationClip clip, string newName)
        {
            AnimationState state = new AnimationState(clip, newName);
            if (state.wrapMode == WrapMode.Default)
            {
                state.wrapMode = wrapMode;
            }
            m_States.Add(state);
        }

        public bool Play()
        {
            return m_Clip != null && Play(m_Clip.name);
        }

        public bool Play(PlayMode mode)
        {
            return Play();
        }

        /// <summary>Starts the state from its beginning and stops the others (of its layer).</summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState state = GetState(animation);
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in States)
            {
                if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer))
                {
                    other.enabled = false;
                }
            }
            state.Start();
            return true;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = GetState(name);
            return state != null && state.Playing;
        }

        public void Stop()
        {
            foreach (AnimationState state in States)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState state = GetState(name);
            if (state != null)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_ShortName;
        internal int m_Tag;
        internal float m_Length;
        internal float m_NormalizedTime;
        internal float m_Speed;
        internal bool m_Loop;

        public int fullPathHash
        {
            get { return m_FullPath; }
        }

        public int shortNameHash
        {
            get { return m_ShortName; }
        }

        public int nameHash
        {
            get { return m_FullPath; }
        }

        public int tagHash
        {
            get { return m_Tag; }
        }

        public float length
        {
            get { return m_Length; }
        }

        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public float speed
        {
            get { return m_Speed; }
        }

        public float speedMultiplier
        {
            get { return 1f; }
        }

        public bool loop
        {
            get { return m_Loop; }
        }

        /// <summary>Matches the state's name or its full path ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_ShortName;
        }

        public bool IsTag(string tag)
        {
            return Animator.StringToHash(tag) == m_Tag;
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;

        public AnimationClip clip
        {
            get { return m_Clip; }
        }

        public float weight
        {
            get { return m_Weight; }
        }
    }

    /// <summary>
    /// The states an Animator can be in: here, one state for each clip, named after it; the first is
    /// where the Animator starts. Its behaviours hear of every state change.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimationClip> m_Clips = new List<AnimationClip>();
        internal readonly List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();

        protected RuntimeAnimatorController()
        {
        }

        public RuntimeAnimatorController(params AnimationClip[] clips)
        {
            m_Clips.AddRange(clips.Where(c => c != null));
        }

        public AnimationClip[] animationClips
        {
            get { return m_Clips.ToArray(); }
        }

        public T AddStateMachineBehaviour<T>() where T : StateMachineBehaviour
        {
            T behaviour = ScriptableObject.CreateInstance<T>();
            m_Behaviours.Add(behaviour);
            return behaviour;
        }

        internal AnimationClip Find(int hash)
        {
            return m_Clips.FirstOrDefault(c => Animator.StringToHash(c.name) == hash || Animator.StringToHash("Base Layer." + c.name) == hash);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>
    /// Keeps the parameters and the current state of its controller. A trigger (or Play) naming a
    /// state moves into that state; a trigger naming none stays set until reset. State time runs by
    /// the clock at the animator's speed.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly HashSet<int> m_Triggers = new HashSet<int>();
        private RuntimeAnimatorController m_Controller;
        private AnimationClip m_State;
        private bool m_Entered;
        private float m_StateTime;
        private float m_SyncedAt;
        private float m_Speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_State = null;
                m_Entered = false;
            }
        }

        public float speed
        {
            get { return m_Speed; }
            set
            {
                Sync();
                m_Speed = value;
            }
        }

        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized
        {
            get { return m_Controller != null; }
        }

        public int layerCount
        {
            get { return m_Controller != null ? 1 : 0; }
        }

        /// <summary>Unity's name hash: the CRC-32 of the name's UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(name ?? "");
            return (int)(PngCodec.Crc(bytes, 0, bytes.Length, 0xFFFFFFFFu) ^ 0xFFFFFFFFu);
        }

        private void Sync()
        {
            float now = Time.time;
            if (enabled && m_State != null)
            {
                m_StateTime += (now - m_SyncedAt) * m_Speed;
            }
            m_SyncedAt = now;
        }

        /// <summary>Enters the controller's first state the first time the animator is looked at.</summary>
        private void EnsureEntered()
        {
            if (!m_Entered && m_Controller != null)
            {
                m_Entered = true;
                if (m_Controller.m_Clips.Count > 0)
                {
                    Enter(m_Controller.m_Clips[0], 0f);
                }
            }
        }

        private void Enter(AnimationClip state, float normalizedTime)
        {
            AnimationClip previous = m_State;
            if (previous != null)
            {
                AnimatorStateInfo exitInfo = Info(previous);
                foreach (StateMachineBehaviour b in m_Controller.m_Behaviours.ToArray())
                {
                    b.OnStateExit(this, exitInfo, 0);
                }
            }
            m_State = state;
            m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * state.length;
            m_SyncedAt = Time.time;
            AnimatorStateInfo enterInfo = Info(state);
            foreach (StateMachineBehaviour b in m_Controller.m_Behaviours.ToArray())
            {
                b.OnStateEnter(this, enterInfo, 0);
            }
        }

        private AnimatorStateInfo Info(AnimationClip state)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            if (state == null)
            {
                return info;
            }
            Sync();
            info.m_ShortName = StringToHash(state.name);
            info.m_FullPath = StringToHash("Base Layer." + state.name);
            info.m_Length = state.length;
            info.m_NormalizedTime = state.length > 0f ? m_StateTime / state.length : 1f;
            info.m_Speed = m_Speed;
            info.m_Loop = state.isLooping;
            return info;
        }

        private bool GoTo(int stateHash, float normalizedTime)
        {
            EnsureEntered();
            AnimationClip state = m_Controller != null ? m_Controller.Find(stateHash) : null;
            if (state == null)
            {
                return false;
            }
            Enter(state, normalizedTime);
            return true;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!GoTo(stateNameHash, normalizedTime))
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
            }
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateHashName, layer, normalizedTimeOffset);
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            if (!GoTo(id, 0f))
            {
                m_Triggers.Add(id);
            }
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            m_Triggers.Remove(id);
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[StringToHash(name)] = value;
        }

        public void SetBool(int id, bool value)
        {
            m_Bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool value;
            return m_Bools.TryGetValue(id, out value) && value;
        }

        public void SetInteger(string name, int value)
        {
            m_Ints[StringToHash(name)] = value;
        }

        public void SetInteger(int id, int value)
        {
            m_Ints[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            int value;
            return m_Ints.TryGetValue(id, out value) ? value : 0;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[StringToHash(name)] = value;
        }

        public void SetFloat(int id, float value)
        {
            m_Floats[id] = value;
        }

        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            SetFloat(name, value);
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float value;
            return m_Floats.TryGetValue(id, out value) ? value : 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureEntered();
            return Info(m_State);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            EnsureEntered();
            if (m_State == null)
            {
                return new AnimatorClipInfo[0];
            }
            return new[] { new AnimatorClipInfo { m_Clip = m_State, m_Weight = 1f } };
        }

        /// <summary>Moves the current state on by deltaTime (scaled by speed), as a manual update does.</summary>
        public void Update(float deltaTime)
        {
            EnsureEntered();
            Sync();
            if (m_State != null)
            {
                m_StateTime += deltaTime * m_Speed;
                AnimatorStateInfo info = Info(m_State);
                foreach (StateMachineBehaviour b in m_Controller.m_Behaviours.ToArray())
                {
                    b.OnStateUpdate(this, info, 0);
                }
            }
        }

        /// <summary>Starts again from the controller's first state, with the parameters cleared.</summary>
        public void Rebind()
        {
            m_Floats.Clear();
            m_Ints.Clear();
            m_Bools.Clear();
            m_Triggers.Clear();
            m_State = null;
            m_Entered = false;
        }
    }
}
