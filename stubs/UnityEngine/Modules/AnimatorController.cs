// Stand-in for UnityEngine.RuntimeAnimatorController and the controller asset's data (Unity engine): one layer of states (length, loop, tag, root motion, behaviours, events), transitions on parameter conditions and exit time, parameters with defaults; a fluent builder for assets written as code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public partial class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        public int nameHash => Animator.StringToHash(name);
    }

    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

    public partial class AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }

    public partial class AnimatorStateTransition
    {
        public AnimatorState destinationState;
        public List<AnimatorCondition> conditions = new List<AnimatorCondition>();
        public bool hasExitTime;
        public float exitTime = 1f;
    }

    public partial class AnimatorState
    {
        public string name;
        public string tag = "";
        public float length = 1f;          // seconds at speed 1
        public bool loop;
        public float speed = 1f;
        public Vector3 move;               // root motion: local move over one length
        public float turn;                 // root motion: degrees about Y over one length
        public int aliasHash;              // another hash Play() answers to (a state known only by its hash), 0 = none
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();
        public int nameHash => Animator.StringToHash(name);
        public int fullPathHash => Animator.StringToHash("Base Layer." + name);
    }

    public partial class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Unity's RuntimeAnimatorController exposes only its animation clips at runtime; the
        /// parameters, states with their own length, and transitions held here belong in Unity to
        /// the editor's AnimatorController asset, where a state's length comes from its motion.
        /// </summary>
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        public List<AnimatorState> states = new List<AnimatorState>();
        public List<AnimatorStateTransition> anyStateTransitions = new List<AnimatorStateTransition>();
        public AnimatorState defaultState;

        public RuntimeAnimatorController() { }
        public RuntimeAnimatorController(string name) { this.name = name; }

        public AnimatorState FindState(string stateName) =>
            states.FirstOrDefault(s => s.name == stateName) ?? throw new ArgumentException("No state " + stateName + " in " + name);

        // Builder: parameters
        public RuntimeAnimatorController Param(string name, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            parameters.Add(new AnimatorControllerParameter { name = name, type = type, defaultFloat = defaultValue, defaultInt = (int)defaultValue, defaultBool = defaultValue != 0 });
            return this;
        }
        public RuntimeAnimatorController Float(string name, float defaultValue = 0f) => Param(name, AnimatorControllerParameterType.Float, defaultValue);
        public RuntimeAnimatorController Int(string name, int defaultValue = 0) => Param(name, AnimatorControllerParameterType.Int, defaultValue);
        public RuntimeAnimatorController Bool(string name, bool defaultValue = false) => Param(name, AnimatorControllerParameterType.Bool, defaultValue ? 1 : 0);
        public RuntimeAnimatorController Trigger(string name) => Param(name, AnimatorControllerParameterType.Trigger);

        // Builder: states; the first state added is the default one.
        public RuntimeAnimatorController State(string name, float length = 1f, bool loop = false, string tag = "", Vector3 move = default,
            float turn = 0f, float speed = 1f, params StateMachineBehaviour[] behaviours)
        {
            var s = new AnimatorState { name = name, length = length, loop = loop, tag = tag ?? "", move = move, turn = turn, speed = speed };
            s.behaviours.AddRange(behaviours);
            states.Add(s);
            if (defaultState == null) defaultState = s;
            return this;
        }
        public RuntimeAnimatorController Default(string state) { defaultState = FindState(state); return this; }
        public RuntimeAnimatorController Alias(string state, int hash) { FindState(state).aliasHash = hash; return this; }
        public RuntimeAnimatorController AddBehaviour(string state, StateMachineBehaviour behaviour) { FindState(state).behaviours.Add(behaviour); return this; }
        public RuntimeAnimatorController Event(string state, float time, string functionName, string stringParameter = null)
        {
            FindState(state).events.Add(new AnimationEvent { time = time, functionName = functionName, stringParameter = stringParameter });
            return this;
        }

        // Builder: transitions. Conditions are strings: "p" (bool true / trigger set), "!p", "p==1", "p!=1", "p>0.5", "p<0.5".
        public RuntimeAnimatorController Transition(string from, string to, params string[] when) =>
            Add(FindState(from).transitions, to, false, 1f, when);
        public RuntimeAnimatorController ExitTransition(string from, string to, float exitTime = 1f, params string[] when) =>
            Add(FindState(from).transitions, to, true, exitTime, when);
        public RuntimeAnimatorController AnyTransition(string to, params string[] when) =>
            Add(anyStateTransitions, to, false, 1f, when);

        RuntimeAnimatorController Add(List<AnimatorStateTransition> list, string to, bool hasExitTime, float exitTime, string[] when)
        {
            var t = new AnimatorStateTransition { destinationState = FindState(to), hasExitTime = hasExitTime, exitTime = exitTime };
            foreach (var w in when) t.conditions.Add(Parse(w));
            list.Add(t);
            return this;
        }

        static AnimatorCondition Parse(string w)
        {
            w = w.Replace(" ", "");
            foreach (var (op, mode) in new[] { ("==", AnimatorConditionMode.Equals), ("!=", AnimatorConditionMode.NotEqual), (">", AnimatorConditionMode.Greater), ("<", AnimatorConditionMode.Less) })
            {
                var i = w.IndexOf(op, StringComparison.Ordinal);
                if (i > 0) return new AnimatorCondition { parameter = w.Substring(0, i), mode = mode, threshold = float.Parse(w.Substring(i + op.Length), CultureInfo.InvariantCulture) };
            }
            return w.StartsWith("!") ? new AnimatorCondition { parameter = w.Substring(1), mode = AnimatorConditionMode.IfNot }
                                     : new AnimatorCondition { parameter = w, mode = AnimatorConditionMode.If };
        }
    }
}
