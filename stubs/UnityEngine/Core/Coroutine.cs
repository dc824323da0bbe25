// Stand-in for Unity's coroutines and yield instructions, stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Until;
        public WaitForSecondsRealtime(float time) => m_Until = Time.realtimeSinceStartup + time;
        public override bool keepWaiting => Time.realtimeSinceStartup < m_Until;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private Action<AsyncOperation> m_Completed;

        public bool isDone => m_IsDone;

        public event Action<AsyncOperation> completed
        {
            add { if (m_IsDone) value(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }

        internal void Complete()
        {
            m_IsDone = true;
            m_Completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private float m_WaitUntil;

        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
            EngineLoop.Register(this);
        }

        internal void Stop()
        {
            Done = true;
            EngineLoop.Unregister(this);
        }

        private bool Waiting(bool fixedStep, bool endOfFrame)
        {
            switch (m_Wait)
            {
                case null: return false;
                case WaitForSeconds _: return Time.time < m_WaitUntil;
                case WaitForFixedUpdate _: return !fixedStep;
                case WaitForEndOfFrame _: return !endOfFrame;
                case Coroutine c: return !c.Done;
                case AsyncOperation op: return !op.isDone;
                default: return false;
            }
        }

        /// <summary>Resumes the routine when what it waits for has come; called from the frame loop.</summary>
        internal void Tick(bool fixedStep, bool endOfFrame)
        {
            if (Done) return;
            if (!m_Owner || !m_Owner.isActiveAndEnabled) { Stop(); return; }
            if (m_Wait is WaitForFixedUpdate != fixedStep || m_Wait is WaitForEndOfFrame != endOfFrame) return;
            if (Waiting(fixedStep, endOfFrame)) return;
            Step();
        }

        internal void Step()
        {
            m_Wait = null;
            while (m_Stack.Count > 0)
            {
                var top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, m_Owner);
                    Stop();
                    return;
                }
                if (!moved) { m_Stack.Pop(); continue; }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { m_Stack.Push(nested); continue; }
                if (current is CustomYieldInstruction custom) { m_Stack.Push(custom); return; }
                m_Wait = current;
                if (current is WaitForSeconds w) m_WaitUntil = Time.time + w.Seconds;
                return;
            }
            Stop();
        }
    }
}
