// Stand-in for Unity's coroutine types and scheduler: first step synchronous, nested IEnumerators, timed waits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal object waiting;
        internal float waitUntil;
        internal int stepFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// This is a plain class here, not an enumerator; Unity's derives from CustomYieldInstruction.
    /// So Step and Ready handle it by its type, and it is never pushed and stepped as a nested
    /// routine.
    /// </summary>
    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}

namespace StandIn
{
    internal static class Scheduler
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Reset() => running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null)
                co.finished = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running)
            {
                if (ReferenceEquals(co.owner, owner))
                    co.finished = true;
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.finished = true;
                    Engine.Report(e);
                    return;
                }
                if (co.finished)
                    return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                        co.finished = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waiting = y;
                co.stepFrame = Engine.FrameCount;
                if (y is WaitForSeconds w)
                    co.waitUntil = Time.time + w.seconds;
                else if (y is WaitForSecondsRealtime r)
                    co.waitUntil = Time.realtimeSinceStartup + r.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.stepFrame >= Engine.FrameCount)
                return false;
            switch (co.waiting)
            {
                case WaitForEndOfFrame _:
                    return false;
                case WaitForSeconds _:
                    return Time.time >= co.waitUntil;
                case WaitForSecondsRealtime _:
                    return Time.realtimeSinceStartup >= co.waitUntil;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine other:
                    return other.finished;
                default:
                    return true;
            }
        }

        /// <summary>Resumes every coroutine whose wait is over (after Update).</summary>
        internal static void Resume()
        {
            foreach (var co in running.ToArray())
            {
                if (!co.finished && !Object.Alive(co.owner))
                    co.finished = true;
                if (!co.finished && Ready(co))
                    Step(co);
            }
            running.RemoveAll(c => c.finished);
        }

        /// <summary>Resumes the coroutines waiting for the end of this frame.</summary>
        internal static void EndOfFrame()
        {
            foreach (var co in running.ToArray())
            {
                if (!co.finished && co.waiting is WaitForEndOfFrame && co.stepFrame <= Engine.FrameCount)
                {
                    if (!Object.Alive(co.owner))
                        co.finished = true;
                    else
                        Step(co);
                }
            }
            running.RemoveAll(c => c.finished);
        }
    }
}
