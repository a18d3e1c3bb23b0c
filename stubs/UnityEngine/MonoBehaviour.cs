// Stand-in for the Unity engine: scripts, the messages they get and their coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Routine> routines = new List<Routine>();

        [NonSerialized]
        internal bool started;

        internal bool Runs => enabled && !destroyed && gameObject.activeInHierarchy;

        // Runs the coroutine at once up to its first yield.
        public void StartCoroutine(string methodName)
        {
            var routine = new Routine { owner = this, name = methodName, body = (IEnumerator)Send(methodName) };
            routines.Add(routine);
            routine.Step();
        }

        // Ends every coroutine of that name on this script, the calling one too.
        public void StopCoroutine(string methodName)
        {
            foreach (Routine routine in routines)
            {
                if (ReferenceEquals(routine.owner, this) && routine.name == methodName)
                {
                    routine.stopped = true;
                }
            }
        }

        // Calls the method of that name at any visibility, if the script has one.
        internal object Send(string message, params object[] args)
        {
            Type type = GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                methods[(type, message)] = method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            return method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }
    }

    internal class Routine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator body;
        internal bool stopped;
        object wait;
        double resumeAt;

        // Ends the coroutine if it was stopped before or during this step.
        internal void Step()
        {
            if (stopped || !body.MoveNext() || stopped)
            {
                MonoBehaviour.routines.Remove(this);
                return;
            }
            wait = body.Current;
            if (wait is WaitForSeconds seconds)
            {
                resumeAt = Time.now + seconds.seconds;
            }
        }

        internal bool Due(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            return !endOfFrame && (!(wait is WaitForSeconds) || Time.now >= resumeAt - 1e-6);
        }
    }

    // Resumes once that many seconds of scaled time have passed.
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
