// Stand-in for the Unity engine's coroutines and yield instructions: a coroutine steps once a frame
// after Update and waits on null, WaitForSeconds (scaled), WaitForSecondsRealtime, WaitUntil,
// another coroutine or a nested enumerator. A nested enumerator runs to its first yield at once; the
// code after the yield that gave it runs on a later frame, even if it is already finished.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float m_seconds;
        public WaitForSeconds(float a_seconds) { m_seconds = a_seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction {
        private float m_until = -1f;
        private readonly float m_waitTime;
        public WaitForSecondsRealtime(float a_time) { m_waitTime = a_time; }
        public override bool keepWaiting {
            get {
                // Timed with Time.unscaledTime, which holds still within a frame; Unity's own
                // reads Time.realtimeSinceStartup.
                if (m_until < 0f) { m_until = Time.unscaledTime + m_waitTime; }
                if (Time.unscaledTime < m_until) { return true; }
                m_until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction {
        private readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> a_predicate) { m_predicate = a_predicate; }
        public override bool keepWaiting => !m_predicate();
    }

    public sealed class Coroutine : YieldInstruction {
        internal readonly MonoBehaviour m_owner;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private object m_waitingOn;
        private float m_waitUntil;
        internal bool m_done;

        internal Coroutine(MonoBehaviour a_owner, IEnumerator a_routine) {
            m_owner = a_owner;
            m_stack.Push(a_routine);
        }

        private bool StillWaiting() {
            switch (m_waitingOn) {
                case null: return false;
                case WaitForSeconds _: return Time.time < m_waitUntil;
                case Coroutine other: return !other.m_done;
                case CustomYieldInstruction custom: return custom.keepWaiting;
                // Any other yielded object resumes on the next frame, as null does; Unity, for
                // example, waits on an AsyncOperation until it is done.
                default: return false;
            }
        }

        /// <summary>Runs the routine to its next yield, unless it still waits.</summary>
        internal void Advance() {
            if (m_done) { return; }
            if (m_owner == null || !m_owner.gameObject.activeInHierarchy) { m_done = true; return; }
            if (StillWaiting()) { return; }
            m_waitingOn = null;
            IEnumerator pushed = null;
            while (m_stack.Count > 0) {
                IEnumerator top = m_stack.Peek();
                bool more;
                try {
                    more = top.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    m_done = true;
                    return;
                }
                if (m_done) { return; }
                if (!more) { m_stack.Pop(); if (top == pushed) { return; } continue; }
                object yielded = top.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction)) {
                    m_stack.Push(pushed = nested);
                    continue;
                }
                m_waitingOn = yielded;
                if (yielded is WaitForSeconds wait) { m_waitUntil = Time.time + wait.m_seconds; }
                if (yielded is CustomYieldInstruction custom && !custom.keepWaiting) { m_waitingOn = null; }
                return;
            }
            m_done = true;
        }
    }
}
