// Stand-in for UnityEngine.Animator, AnimatorStateInfo, StateMachineBehaviour and AnimationEvent (Unity engine): runs a RuntimeAnimatorController's layer 0 on simulated time (Host.Updated), with parameters, transitions, behaviour callbacks, events and root motion.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }

    public partial struct AnimatorStateInfo
    {
        internal AnimatorState state;
        internal float time;
        public int fullPathHash => state?.fullPathHash ?? 0;
        public int shortNameHash => state?.nameHash ?? 0;
        public float length => state?.length ?? 0f;
        public float normalizedTime => state == null ? 0f : state.length > 0f ? time / state.length : 1f;
        public bool IsName(string name) { var h = Animator.StringToHash(name); return state != null && (h == fullPathHash || h == shortNameHash); }
        public bool IsTag(string tag) => state != null && (state.tag ?? "") == tag;
    }

    public abstract partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        // Like Unity, a behaviour that overrides OnStateMove takes over the state's root motion.
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        /// <summary>
        /// This stub never calls it; Unity calls it when a sub-state machine is left.
        /// </summary>
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }

        static readonly Dictionary<Type, bool> movers = new Dictionary<Type, bool>();
        internal bool OverridesMove
        {
            get
            {
                var t = GetType();
                if (!movers.TryGetValue(t, out var m))
                    movers[t] = m = t.GetMethod(nameof(OnStateMove), new[] { typeof(Animator), typeof(AnimatorStateInfo), typeof(int) }).DeclaringType != typeof(StateMachineBehaviour);
                return m;
            }
        }
    }

    public partial class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1f;
        [NonSerialized] Run m_Run;

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set { m_Controller = value; m_Run = null; } }
        public float speed { get => m_Speed; set => m_Speed = value; }
        public AnimatorControllerParameter[] parameters => m_Controller != null ? m_Controller.parameters.ToArray() : new AnimatorControllerParameter[0];

        public Animator() { ModuleRegistry.Add(this); }

        static uint[] crcTable;
        static readonly Dictionary<string, int> hashes = new Dictionary<string, int>();
        public static int StringToHash(string name)
        {
            name ??= "";
            if (hashes.TryGetValue(name, out var h)) return h;
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint i = 0; i < 256; i++) { var c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(name)) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return hashes[name] = unchecked((int)(crc ^ 0xFFFFFFFFu));
        }

        // Runtime state (not copied by Instantiate), rebuilt for a new controller and on Rebind.
        sealed class Run
        {
            public RuntimeAnimatorController controller;
            public Dictionary<int, AnimatorControllerParameter> parameters = new Dictionary<int, AnimatorControllerParameter>();
            public Dictionary<int, double> values = new Dictionary<int, double>();
            public Dictionary<AnimatorState, StateMachineBehaviour[]> behaviours = new Dictionary<AnimatorState, StateMachineBehaviour[]>();
            public AnimatorState current, pending;
            public float time, pendingTime;
            public bool entered;
        }

        Run R
        {
            get
            {
                if (m_Controller == null) return null;
                if (m_Run == null || m_Run.controller != m_Controller) m_Run = Build();
                return m_Run;
            }
        }

        Run Build()
        {
            var r = new Run { controller = m_Controller, current = m_Controller.defaultState };
            foreach (var p in m_Controller.parameters)
            {
                r.parameters[p.nameHash] = p;
                r.values[p.nameHash] = p.type == AnimatorControllerParameterType.Float ? p.defaultFloat
                    : p.type == AnimatorControllerParameterType.Int ? p.defaultInt : p.defaultBool ? 1 : 0;
            }
            foreach (var s in m_Controller.states) r.behaviours[s] = s.behaviours.Where(b => !ReferenceEquals(b, null)).Select(CopyBehaviour).ToArray();
            return r;
        }

        // A per-animator instance of a controller's behaviour: fresh object, serialized fields copied, as Unity does.
        static StateMachineBehaviour CopyBehaviour(StateMachineBehaviour template)
        {
            var copy = (StateMachineBehaviour)ScriptableObject.CreateInstance(template.GetType());
            for (var t = template.GetType(); t != null && t != typeof(StateMachineBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        f.SetValue(copy, f.GetValue(template));
            copy.name = template.name;
            return copy;
        }

        // Parameters
        bool Has(int id, string name)
        {
            var r = R;
            if (r == null) return false;
            if (r.values.ContainsKey(id)) return true;
            Debug.LogWarning("Parameter '" + (name ?? id.ToString()) + "' does not exist.", this);
            return false;
        }
        double Get(int id, string name = null) => Has(id, name) ? R.values[id] : 0;
        void Set(int id, double v, string name = null) { if (Has(id, name)) R.values[id] = v; }

        public void SetTrigger(int id) => Set(id, 1);
        public void SetTrigger(string name) => Set(StringToHash(name), 1, name);
        public void ResetTrigger(int id) => Set(id, 0);
        public void ResetTrigger(string name) => Set(StringToHash(name), 0, name);
        public void SetBool(int id, bool value) => Set(id, value ? 1 : 0);
        public void SetBool(string name, bool value) => Set(StringToHash(name), value ? 1 : 0, name);
        public bool GetBool(int id) => Get(id) != 0;
        public bool GetBool(string name) => Get(StringToHash(name), name) != 0;
        public void SetInteger(int id, int value) => Set(id, value);
        public void SetInteger(string name, int value) => Set(StringToHash(name), value, name);
        public int GetInteger(int id) => (int)Get(id);
        public int GetInteger(string name) => (int)Get(StringToHash(name), name);
        public void SetFloat(int id, float value) => Set(id, value);
        public void SetFloat(string name, float value) => Set(StringToHash(name), value, name);
        public float GetFloat(int id) => (float)Get(id);
        public float GetFloat(string name) => (float)Get(StringToHash(name), name);

        // States
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var r = R;
            // The layer index is ignored and every index gives the single layer's state, where
            // Unity reads the layer asked for.
            return r == null ? default : new AnimatorStateInfo { state = r.current, time = r.time };
        }

        // Like Unity, Play takes effect at the animator's next update. Without a normalized time the state starts over
        // unless it is already the current one.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var r = R;
            if (r == null) return;
            // The layer argument is ignored here, unlike Unity, where it picks the layer whose
            // state changes.
            var s = m_Controller.states.FirstOrDefault(x => x.nameHash == stateNameHash || x.fullPathHash == stateNameHash || (x.aliasHash != 0 && x.aliasHash == stateNameHash));
            if (s == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
            if (float.IsNegativeInfinity(normalizedTime) && s == (r.pending ?? r.current) && r.entered) return;
            r.pending = s;
            r.pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * s.length;
        }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

        // Back to the default state with default parameters and new behaviour instances (entered at the next update).
        public void Rebind() { if (m_Controller != null) m_Run = Build(); }

        public T GetBehaviour<T>() where T : StateMachineBehaviour => GetBehaviours<T>().FirstOrDefault();
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var r = R;
            if (r == null) return new T[0];
            return m_Controller.states.Where(r.behaviours.ContainsKey).SelectMany(s => r.behaviours[s]).OfType<T>().ToArray();
        }

        // The frame step
        internal void Step(float deltaTime)
        {
            var r = R;
            if (r == null || r.current == null) return;
            if (r.pending != null)
            {
                var s = r.pending; r.pending = null;
                if (r.entered) Call(r, x => x.OnStateExit);
                Enter(r, s, r.pendingTime);
            }
            else if (!r.entered) Enter(r, r.current, 0f);
            if (m_Run != r) return;
            Evaluate(r);
            Advance(r, deltaTime * m_Speed);
            Evaluate(r);
        }

        StateMachineBehaviour[] Behaviours(Run r, AnimatorState s) => r.behaviours.TryGetValue(s, out var b) ? b : new StateMachineBehaviour[0];

        void Call(Run r, Func<StateMachineBehaviour, Action<Animator, AnimatorStateInfo, int>> callback)
        {
            var s = r.current;
            foreach (var b in Behaviours(r, s))
            {
                if (m_Run != r || r.current != s) return; // a callback rebound the animator or changed its state
                callback(b)(this, new AnimatorStateInfo { state = s, time = r.time }, 0);
            }
        }

        void Enter(Run r, AnimatorState s, float time)
        {
            r.current = s; r.time = time; r.entered = true;
            Call(r, b => b.OnStateEnter);
        }

        void Advance(Run r, float dt)
        {
            var s = r.current;
            float t0 = r.time, t1 = t0 + dt * s.speed;
            r.time = t1;
            var movers = Behaviours(r, s).Where(b => b.OverridesMove).ToArray();
            if (movers.Length > 0) Call(r, b => b.OnStateMove);
            else if (s.move != Vector3.zero || s.turn != 0f)
            {
                float d = Fraction(s, t1) - Fraction(s, t0);
                var tr = transform;
                tr.position += tr.rotation * (s.move * d);
                tr.rotation = tr.rotation * Quaternion.Euler(0f, s.turn * d, 0f);
            }
            if (m_Run != r || r.current != s) return;
            FireEvents(s, t0, t1);
            if (m_Run != r || r.current != s) return;
            Call(r, b => b.OnStateUpdate);
        }

        static float Fraction(AnimatorState s, float t) => s.length <= 0f ? 1f : s.loop ? t / s.length : Mathf.Clamp01(t / s.length);

        void FireEvents(AnimatorState s, float t0, float t1)
        {
            if (s.events.Count == 0 || t1 <= t0) return;
            foreach (var e in s.events.ToArray())
            {
                if (!s.loop || s.length <= 0f)
                {
                    var et = Mathf.Min(e.time, s.length);
                    // Only the string parameter is sent and a missing receiver stays silent; Unity
                    // picks the float, int, string, object or AnimationEvent argument by the
                    // receiving method's signature and logs an error when no receiver exists.
                    if (t0 <= et && et < t1) gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
                    continue;
                }
                for (var b = Mathf.Floor(t0 / s.length) * s.length; b < t1; b += s.length)
                {
                    var et = b + Mathf.Min(e.time, s.length);
                    if (t0 <= et && et < t1) gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // One transition at most: any-state transitions first, then the current state's, in order.
        void Evaluate(Run r)
        {
            if (m_Run != r) return;
            var s = r.current;
            var t = m_Controller.anyStateTransitions.FirstOrDefault(x => x.destinationState != s && Passes(r, x))
                    ?? s.transitions.FirstOrDefault(x => Passes(r, x));
            if (t == null) return;
            foreach (var c in t.conditions)
                if (r.parameters.TryGetValue(StringToHash(c.parameter), out var p) && p.type == AnimatorControllerParameterType.Trigger)
                    r.values[p.nameHash] = 0;
            Call(r, b => b.OnStateExit);
            if (m_Run != r || r.current != s) return;
            // The state changes at once, with OnStateExit and then OnStateEnter in the same step;
            // this stub has no transition duration, whereas Unity blends over it with both states
            // updating until it ends.
            Enter(r, t.destinationState, 0f);
        }

        bool Passes(Run r, AnimatorStateTransition t)
        {
            if (t.destinationState == null) return false;
            // Once normalized time reaches exitTime, an exit-time transition passes at every later
            // step too; Unity tests it only as the state crosses its exit time, each loop for an
            // exitTime below one.
            if (t.hasExitTime && new AnimatorStateInfo { state = r.current, time = r.time }.normalizedTime < t.exitTime) return false;
            if (!t.hasExitTime && t.conditions.Count == 0) return false;
            foreach (var c in t.conditions)
            {
                if (!r.values.TryGetValue(StringToHash(c.parameter), out var v)) return false;
                bool ok;
                switch (c.mode)
                {
                    case AnimatorConditionMode.If: ok = v != 0; break;
                    case AnimatorConditionMode.IfNot: ok = v == 0; break;
                    case AnimatorConditionMode.Greater: ok = v > c.threshold; break;
                    case AnimatorConditionMode.Less: ok = v < c.threshold; break;
                    case AnimatorConditionMode.Equals: ok = v == c.threshold; break;
                    case AnimatorConditionMode.NotEqual: ok = v != c.threshold; break;
                    default: ok = false; break;
                }
                if (!ok) return false;
            }
            return true;
        }
    }
}
