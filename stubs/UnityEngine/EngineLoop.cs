// Stand-in for Unity's player loop: the frame step (EngineLoop), Time, coroutines and what they can wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using Spine.Unity;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        // True from the start of this frame's coroutine pass until the next frame starts.
        internal static bool coroutinePass;

        // One frame: Time, Start then Update, coroutines, tweens, Spine animation states, deferred destroys.
        public static void Step(float deltaTime)
        {
            frame++;
            coroutinePass = false;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            // Unity's realtimeSinceStartup follows the wall clock. Here it only advances by each
            // step's deltaTime, just as time does.
            Time.realtimeSinceStartup += deltaTime;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in Scene.All())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b && b.m_Enabled)
                    {
                        behaviours.Add(b);
                    }
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.m_Enabled && !b.m_Started)
                {
                    b.m_Started = true;
                    Scene.Send(b, "Start", null);
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.m_Enabled)
                {
                    Scene.Send(b, "Update", null);
                }
            }
            coroutinePass = true;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Ready())
                {
                    c.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done);
            DOTween.Update(deltaTime);
            foreach (MonoBehaviour b in behaviours)
            {
                if (b is SkeletonGraphic graphic && graphic.m_Enabled)
                {
                    try
                    {
                        graphic.AnimationState.Update();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
            }
            Scene.DestroyPending();
        }

        // Destroys every scene object at once and drops all coroutines and tweens. Time goes on.
        public static void Reset()
        {
            while (Scene.roots.Count > 0)
            {
                Scene.DestroyNow(Scene.roots[0]);
            }
            Scene.DestroyPending();
            coroutines.Clear();
            DOTween.active.Clear();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Advance();
            return c;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour owner;
        // The routine and the nested IEnumerators it yielded, innermost on top.
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object wait;
        private int resumeFrame;
        private float resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            // Unity also stops a coroutine when its GameObject is deactivated. This stub ends one
            // only once the owner is destroyed.
            if (owner.m_Destroyed)
            {
                done = true;
            }
            if (done || EngineLoop.frame < resumeFrame)
            {
                return false;
            }
            switch (wait)
            {
                case WaitForSeconds _:
                    return Time.time >= resumeTime;
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine other:
                    return other.done;
                default:
                    return true;
            }
        }

        internal void Advance()
        {
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    // In Unity, WaitForEndOfFrame resumes after the current frame is rendered,
                    // even when yielded from a coroutine that is already running. Here one yielded
                    // during the coroutine pass waits for the next frame's pass.
                    wait = top.Current;
                    // WaitForEndOfFrame resumes in this frame's coroutine pass if that has not begun; all else waits a frame.
                    resumeFrame = EngineLoop.frame + (wait is WaitForEndOfFrame && !EngineLoop.coroutinePass ? 0 : 1);
                    if (wait is WaitForSeconds seconds)
                    {
                        resumeTime = Time.time + seconds.seconds;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            done = true;
        }
    }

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

    public class AsyncOperation
    {
        private readonly Task task;

        internal AsyncOperation(Task task)
        {
            this.task = task;
        }

        public bool isDone
        {
            get { return task.IsCompleted; }
        }
    }
}
