// Stand-in for Unity's coroutine types and scheduler (Unity engine): Coroutine, YieldInstruction, WaitFor*, CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal bool m_Done;
        internal List<Coroutine> m_Waiters;
        internal Coroutine() { }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    internal static class Coroutines
    {
        internal enum Phase { Fixed, Update, EndOfFrame }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Owner.m_Destroyed) { Finish(co); return; }
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is Coroutine child)
                {
                    if (child.m_Done) continue;
                    (child.m_Waiters ??= new List<Coroutine>()).Add(co);
                    co.m_Wait = child;
                    return;
                }
                if (cur is IEnumerator nested && !(cur is Coroutine)) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = cur;
                co.m_WaitFrame = Time.s_FrameCount;
                if (cur is WaitForSeconds w) co.m_WaitUntil = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Wait = null;
            s_Running.Remove(co);
            if (co.m_Waiters == null) return;
            var waiters = co.m_Waiters.ToArray();
            co.m_Waiters = null;
            foreach (var w in waiters)
                if (!w.m_Done && ReferenceEquals(w.m_Wait, co)) { w.m_Wait = null; Advance(w); }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.m_Wait;
            switch (phase)
            {
                case Phase.Fixed: return w is WaitForFixedUpdate;
                case Phase.EndOfFrame: return w is WaitForEndOfFrame;
            }
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame || w is Coroutine) return false;
            if (co.m_WaitFrame >= Time.s_FrameCount) return false;
            if (w is WaitForSeconds) return Time.s_Time + 1e-5 >= co.m_WaitUntil;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        internal static void Resume(Phase phase)
        {
            foreach (var co in s_Running.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed) { Finish(co); continue; }
                if (Ready(co, phase)) { co.m_Wait = null; Advance(co); }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_Running.Where(c => c.m_Owner == owner).ToArray()) Finish(c);
        }

        internal static void Reset() { s_Running.Clear(); }
    }
}
