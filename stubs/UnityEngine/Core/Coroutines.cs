// Stand-in for UnityEngine's coroutine plumbing: YieldInstruction, Coroutine, WaitForSeconds, AsyncOperation (stepped by Engine).
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int waitFrame;
        internal double waitUntil;
        internal bool done;

        internal Coroutine() { }
    }

    /// <summary>Waits for the given seconds of Time.time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        private volatile bool done;

        internal AsyncOperation(bool isDone = false) { done = isDone; }

        /// <summary>
        /// Turns true only once Complete is called; unlike Unity's AsyncOperation, no progress
        /// value is kept.
        /// </summary>
        public bool isDone { get { return done; } }

        internal void Complete() { done = true; }
    }
}
