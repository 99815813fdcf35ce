// Stand-in for the Unity engine (UnityEngine), written for this build: MonoBehaviour with its
// coroutines and Invoke calls, run by the frame loop of Runtime.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_onEnabled;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Runtime.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = Runtime.FindMethod(GetType(), methodName);
            // The method is looked up with no parameters, from the script's own type up to but not
            // including MonoBehaviour. If no method has that name, this stub throws on the null
            // result, unlike Unity, which does not throw.
            return Runtime.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Runtime.StopCoroutines(this, c => c.m_name == methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Runtime.StopCoroutines(this, c => c.m_routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Runtime.StopCoroutines(this, c => c == routine);
        }

        public void StopAllCoroutines()
        {
            Runtime.StopCoroutines(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            Runtime.Invokes.Add(new Runtime.InvokeCall { Owner = this, Method = methodName, Next = Time.time + time });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Runtime.Invokes.Add(new Runtime.InvokeCall { Owner = this, Method = methodName, Next = Time.time + time, Rate = repeatRate });
        }

        public void CancelInvoke()
        {
            Runtime.Invokes.RemoveAll(i => i.Owner == this);
        }

        public void CancelInvoke(string methodName)
        {
            Runtime.Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Runtime.Invokes.Any(i => i.Owner == this && i.Method == methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_name;
        internal bool m_done;
        internal object m_wait;
        internal float m_resumeAt;
        internal int m_lastFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    /// <summary>The host's clock is both game time and real time, so this waits as WaitForSeconds.</summary>
    public class WaitForSecondsRealtime
    {
        /// <summary>
        /// Unity derives this class from CustomYieldInstruction. Here it derives from nothing, and
        /// the runtime recognizes it as a wait by checking its type directly.
        /// </summary>
        internal readonly float m_seconds;

        public WaitForSecondsRealtime(float time)
        {
            m_seconds = time;
        }
    }
}
