// Part of the Unity engine stand-in: coroutines, yield instructions and Invoke, resumed by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0)
                    until = Time.unscaledClock + waitTime;
                if (Time.unscaledClock < until)
                    return true;
                until = -1;
                return false;
            }
        }

        public override void Reset() => until = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitingFor;
        internal int yieldFrame, endOfFrame;
        internal double resumeAt;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    // Runs every coroutine and pending Invoke; the frame loop resumes them.
    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public double due;
            public float rate;
        }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }
            if (!owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(c);
            Step(c);
            return c;
        }

        // Runs the routine up to its next yield and notes what it waits for.
        static void Step(Coroutine c)
        {
            while (true)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    more = false;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object current = c.routine.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                    current = Start(c.owner, nested, null);
                if (current is Coroutine child && child.done)
                    continue;
                c.waitingFor = current;
                c.yieldFrame = Time.frameCount;
                if (current is Coroutine waited)
                    waited.waiters.Add(c);
                else if (current is WaitForSeconds wait)
                    c.resumeAt = Time.clock + wait.seconds;
                else if (current is WaitForEndOfFrame)
                    c.endOfFrame = Player.inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                else if (current is CustomYieldInstruction custom)
                    _ = custom.keepWaiting;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
            foreach (var waiter in c.waiters.ToArray())
                if (!waiter.done && waiter.waitingFor == c)
                    Step(waiter);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.waitingFor is WaitForEndOfFrame)
                return endOfFrame && Time.frameCount >= c.endOfFrame;
            if (endOfFrame || Time.frameCount <= c.yieldFrame)
                return false;
            switch (c.waitingFor)
            {
                case Coroutine child: return child.done;
                case WaitForSeconds _: return Time.clock >= c.resumeAt;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                // Any other yield value, WaitForFixedUpdate included, resumes on the next frame
                // after Update in this stub, unlike Unity, which resumes WaitForFixedUpdate after
                // the physics step.
                default: return true;
            }
        }

        // Resumes the coroutines whose wait is over: after Update, or at the end of the frame.
        public static void Resume(bool endOfFrame)
        {
            foreach (var c in running.ToArray())
                if (!c.done && Ready(c, endOfFrame))
                    Step(c);
        }

        public static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in running.ToArray())
            {
                if (c.owner == (object)owner && which(c))
                {
                    c.done = true;
                    running.Remove(c);
                }
            }
        }

        public static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);

        public static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            invokes.Add(new Invocation { owner = owner, name = name, due = Time.clock + time, rate = rate });
        }

        public static void CancelInvokes(MonoBehaviour owner, string name)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
        }

        public static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return invokes.Exists(i => i.owner == (object)owner && (name == null || i.name == name));
        }

        // Calls every Invoke whose time has come; repeating ones are due again rate seconds later.
        public static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.clock < i.due)
                    continue;
                if (i.rate > 0)
                    i.due += i.rate;
                else
                    invokes.Remove(i);
                var method = Messages.Find(i.owner.GetType(), i.name);
                if (method == null)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
                else
                    Messages.Call(i.owner, method);
            }
        }

        public static void Clear()
        {
            foreach (var c in running)
                c.done = true;
            running.Clear();
            invokes.Clear();
        }
    }
}
