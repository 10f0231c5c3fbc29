/*
 * Stand-in for the Unity engine's coroutines and yield instructions (plain, no rendering). A
 * coroutine runs at once up to its first yield; EngineLoop resumes it after Update (null,
 * CustomYieldInstruction such as WaitUntil/WaitForSecondsRealtime, AsyncOperation) or at the end
 * of the frame (WaitForEndOfFrame). A yielded IEnumerator runs nested, to completion, before its
 * parent goes on.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// This handle is internal and sealed here, and nothing hands it to project code; in Unity,
    /// Coroutine is a public class returned by StartCoroutine and accepted by StopCoroutine.
    /// </summary>
    internal sealed class Coroutine
    {
        internal enum Wait
        {
            None,
            NextFrame,
            Custom,
            Async,
            EndOfFrame
        }

        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal Wait wait;
        internal object waitObject;
        internal int waitFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// Only isDone exists here, and it is internal; Unity's AsyncOperation exposes a public isDone
    /// along with progress, priority, allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation
    {
        internal bool isDone { get; set; }
    }

    public abstract class CustomYieldInstruction
    {
        /// <summary>
        /// keepWaiting is internal here and the class does not implement IEnumerator; in Unity
        /// keepWaiting is public and CustomYieldInstruction is an IEnumerator whose MoveNext
        /// returns keepWaiting.
        /// </summary>
        internal abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        internal override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    /// <summary>Waits on the loop's time too (not the wall clock), so runs stay deterministic.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double until;

        public WaitForSecondsRealtime(float time)
        {
            until = EngineLoop.time + time;
        }

        internal override bool keepWaiting
        {
            get { return EngineLoop.time < until - 1e-6; }
        }
    }

    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            step(coroutine);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in running)
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.finished = true;
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine coroutine in running)
            {
                coroutine.finished = true;
            }
            running.Clear();
        }

        internal static void ResumeAfterUpdate()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (coroutine.finished)
                {
                    continue;
                }
                if (!ownerAlive(coroutine))
                {
                    coroutine.finished = true;
                    continue;
                }
                if (isReady(coroutine))
                {
                    step(coroutine);
                }
            }
            running.RemoveAll(c => c.finished);
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (coroutine.finished || coroutine.wait != Coroutine.Wait.EndOfFrame || coroutine.waitFrame > EngineLoop.frameCount)
                {
                    continue;
                }
                if (!ownerAlive(coroutine))
                {
                    coroutine.finished = true;
                    continue;
                }
                step(coroutine);
            }
            running.RemoveAll(c => c.finished);
        }

        private static bool ownerAlive(Coroutine coroutine)
        {
            MonoBehaviour owner = coroutine.owner;
            return !owner.destroyed && !ReferenceEquals(owner.gameObject, null) && owner.gameObject.activeInHierarchy;
        }

        private static bool isReady(Coroutine coroutine)
        {
            int frame = EngineLoop.frameCount;
            try
            {
                switch (coroutine.wait)
                {
                    case Coroutine.Wait.NextFrame:
                        return frame > coroutine.waitFrame;
                    case Coroutine.Wait.Custom:
                        return frame > coroutine.waitFrame && !((CustomYieldInstruction)coroutine.waitObject).keepWaiting;
                    case Coroutine.Wait.Async:
                        return ((AsyncOperation)coroutine.waitObject).isDone;
                    default:
                        return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                coroutine.finished = true;
                return false;
            }
        }

        private static void step(Coroutine coroutine)
        {
            coroutine.wait = Coroutine.Wait.None;
            coroutine.waitObject = null;
            try
            {
                while (!coroutine.finished)
                {
                    if (coroutine.stack.Count == 0)
                    {
                        coroutine.finished = true;
                        return;
                    }
                    IEnumerator top = coroutine.stack.Peek();
                    bool moved = top.MoveNext();
                    if (coroutine.finished)
                    {
                        return;
                    }
                    if (!moved)
                    {
                        coroutine.stack.Pop();
                        continue;
                    }
                    if (suspend(coroutine, top.Current))
                    {
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                coroutine.finished = true;
            }
        }

        /// <summary>Records what the coroutine waits for; false when it can go on at once.</summary>
        private static bool suspend(Coroutine coroutine, object yielded)
        {
            int frame = EngineLoop.frameCount;
            if (yielded is CustomYieldInstruction custom)
            {
                if (!custom.keepWaiting)
                {
                    return false;
                }
                coroutine.wait = Coroutine.Wait.Custom;
                coroutine.waitObject = custom;
                coroutine.waitFrame = frame;
                return true;
            }
            if (yielded is IEnumerator nested)
            {
                coroutine.stack.Push(nested);
                return false;
            }
            if (yielded is AsyncOperation operation)
            {
                if (operation.isDone)
                {
                    return false;
                }
                coroutine.wait = Coroutine.Wait.Async;
                coroutine.waitObject = operation;
                return true;
            }
            if (yielded is WaitForEndOfFrame)
            {
                coroutine.wait = Coroutine.Wait.EndOfFrame;
                bool beforeEndOfFrame = EngineLoop.inFrame && EngineLoop.phase < EngineLoop.Phase.EndOfFrame;
                coroutine.waitFrame = beforeEndOfFrame ? frame : frame + 1;
                return true;
            }
            // null and anything else: the next frame
            coroutine.wait = Coroutine.Wait.NextFrame;
            coroutine.waitFrame = frame;
            return true;
        }
    }
}
