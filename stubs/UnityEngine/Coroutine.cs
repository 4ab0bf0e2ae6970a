// Stand-in for the engine's coroutine types: Coroutine (a stack of nested IEnumerators), the yield
// instructions, and AsyncOperation with the bundle and resource requests.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        private object m_wait;
        private int m_waitFrame;
        private float m_waitStart;
        private bool m_waitInEnd;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Wait(object yielded, bool inEndOfFrame)
        {
            m_wait = yielded;
            m_waitFrame = Time.frameCount;
            m_waitStart = Time.time;
            m_waitInEnd = inEndOfFrame;
        }

        /// <summary>Whether what the coroutine waits for is over; nothing resumes in the phase it yielded in.</summary>
        internal bool Ready(bool inEndOfFrame)
        {
            if (m_wait is WaitForEndOfFrame)
            {
                return inEndOfFrame && (Time.frameCount > m_waitFrame || !m_waitInEnd);
            }
            if (inEndOfFrame || Time.frameCount <= m_waitFrame) return false;
            Coroutine other = m_wait as Coroutine;
            if (other != null) return other.done;
            WaitForSeconds seconds = m_wait as WaitForSeconds;
            if (seconds != null) return Time.time - m_waitStart >= seconds.seconds;
            CustomYieldInstruction custom = m_wait as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            AsyncOperation op = m_wait as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        object IEnumerator.Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
