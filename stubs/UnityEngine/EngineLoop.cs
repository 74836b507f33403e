// Stand-in for the Unity engine's player loop, Time, coroutines and yield instructions. EngineLoop is
// the stand-in's own API: the host calls Step (or Run) the way the engine ticks frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        private static readonly List<(Object obj, float time)> _destroyQueue = new List<(Object, float)>();
        private static volatile bool _quitRequested;

        /// <summary>Runs each frame after the scripts' Update (stand-ins that tick with the engine hook in here).</summary>
        public static event Action Ticked;

        /// <summary>Runs each frame after LateUpdate.</summary>
        public static event Action LateTicked;

        /// <summary>Queues an action to run on the loop's thread at the start of the next frame.</summary>
        public static void Post(Action action) => _posted.Enqueue(action);

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay <= 0f)
                obj._destroyPending = true;
            _destroyQueue.Add((obj, Time.time + Math.Max(0f, delay)));
        }

        /// <summary>One frame: posted actions, scene loads, Start, Update, coroutines and invokes, LateUpdate, end of frame, destruction.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            while (_posted.TryDequeue(out Action action))
                Guard(action);
            SceneManager.ProcessPendingLoads();

            List<Component> components = World.AllComponents();
            foreach (Component c in components)
            {
                if (c is MonoBehaviour mb && mb._awoken && !mb._started && !mb._destroyed && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    if (Lifecycle.Call(mb, "Start") is IEnumerator routine && !mb._destroyed && mb.gameObject.activeInHierarchy)
                        Coroutines.Start(mb, routine);
                }
            }
            Physics2D.Step();
            RunMessage(components, "Update");
            Coroutines.Tick(false);
            Ticked?.Invoke();
            RunMessage(components, "LateUpdate");
            LateTicked?.Invoke();
            Coroutines.Tick(true);
            ProcessDestroys();
        }

        private static void RunMessage(List<Component> components, string message)
        {
            foreach (Component c in components)
            {
                if (c is MonoBehaviour mb && mb._started && !mb._destroyed && mb.isActiveAndEnabled && Lifecycle.Find(mb.GetType(), message) != null)
                    Lifecycle.Call(mb, message);
            }
        }

        private static void ProcessDestroys()
        {
            float now = Time.time;
            List<(Object obj, float time)> due = _destroyQueue.Where(d => d.time <= now).ToList();
            _destroyQueue.RemoveAll(d => d.time <= now);
            foreach ((Object obj, float _) in due)
                World.DestroyNow(obj);
        }

        /// <summary>Runs frames in real time at Application.targetFrameRate (60 when unset) until Quit or until keepRunning says no.</summary>
        public static void Run(Func<bool> keepRunning = null)
        {
            var clock = Stopwatch.StartNew();
            double last = clock.Elapsed.TotalSeconds;
            while (!_quitRequested && (keepRunning == null || keepRunning()))
            {
                double now = clock.Elapsed.TotalSeconds;
                Step((float)(now - last));
                last = now;
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double wait = 1.0 / fps - (clock.Elapsed.TotalSeconds - now);
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            if (_quitRequested)
                Lifecycle.SendToAll("OnApplicationQuit", null);
        }

        /// <summary>Runs frames of the given length until the condition holds or the timeout (in game seconds) passes.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float frame = 1f / 30f)
        {
            float end = Time.time + timeoutSeconds;
            while (!condition())
            {
                if (Time.time >= end)
                    return false;
                Step(frame);
            }
            return true;
        }

        internal static void RequestQuit() => _quitRequested = true;

        /// <summary>Destroys every object, forgets the registered assets and the PlayerPrefs read, resets the clock: a fresh engine for the next run in the same process.</summary>
        public static void Reset()
        {
            Coroutines.Clear();
            _destroyQueue.Clear();
            while (_posted.TryDequeue(out _)) { }
            World.Clear();
            Resources.Clear();
            PlayerPrefs.Unload();
            SceneManager.Reset();
            Time.Reset();
            Ticked = null;
            LateTicked = null;
            _quitRequested = false;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Nothing caps the step in this stub, whereas Unity clamps deltaTime to
            // Time.maximumDeltaTime (a third of a second by default), so one long host frame moves
            // time further here.
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float ResumeAt;
        internal int YieldFrame;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public bool isDone => _isDone;

        internal float Progress;

        public virtual float progress => _isDone ? 1f : Progress;

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Marks the operation done (stand-in API for whatever runs it).</summary>
        public void Complete() => _isDone = true;
    }

    /// <summary>Runs coroutines the way Unity's scheduler does.</summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            var co = new Coroutine { Owner = owner, Root = routine };
            co.Stack.Push(routine);
            _running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co == null)
                return;
            Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in _running.Where(c => c.Owner == (object)owner && ReferenceEquals(c.Root, routine)).ToList())
                Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in _running.Where(c => ReferenceEquals(c.Owner, owner)).ToList())
                Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.Done = true;
            co.Stack.Clear();
            _running.Remove(co);
        }

        internal static void Clear() => _running.Clear();

        /// <summary>Resumes what waits on this frame: after Update (endOfFrame false) or at the frame's end (true).</summary>
        internal static void Tick(bool endOfFrame)
        {
            foreach (Coroutine co in _running.ToList())
            {
                if (co.Done)
                    continue;
                if (co.Owner._destroyed || !co.Owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, endOfFrame))
                {
                    co.Waiting = null;
                    Advance(co);
                }
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.Waiting)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= co.ResumeAt;
                case Coroutine nested:
                    return !endOfFrame && nested.Done;
                case CustomYieldInstruction custom:
                    return !endOfFrame && !custom.keepWaiting;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                default:
                    return !endOfFrame && Time.frameCount > co.YieldFrame;
            }
        }

        private static void Advance(Coroutine co)
        {
            while (co.Stack.Count > 0)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.Done)
                    return;
                if (!moved)
                {
                    co.Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Waiting = current ?? NextFrame.Instance;
                co.YieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait)
                    co.ResumeAt = Time.time + wait.Seconds;
                return;
            }
            Finish(co);
            foreach (Coroutine waiter in _running.Where(w => ReferenceEquals(w.Waiting, co)).ToList())
            {
                waiter.Waiting = null;
                Advance(waiter);
            }
        }

        private sealed class NextFrame
        {
            public static readonly NextFrame Instance = new NextFrame();
        }
    }
}
