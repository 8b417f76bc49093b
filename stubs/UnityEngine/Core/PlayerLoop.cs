// Stand-in for the Unity engine: the player loop (Start/Update/LateUpdate/OnGUI, coroutines, Invoke, end-of-frame destroys) and the Host entry that drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static bool ThrowExceptions { get; set; }

        public static bool PaceInRealTime { get; set; }

        // The time of the world the game runs in (Unix seconds): a server that shares this world reads its clock here.
        public static double Clock
        {
            get { return Time.Clock; }
        }

        public static void RunFrames(int frames, float frameTime)
        {
            for (int i = 0; i < frames; i++)
            {
                PlayerLoop.Frame(frameTime);
            }
        }

        public static bool RunUntil(Func<bool> done, int maxFrames, float frameTime)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                {
                    return true;
                }
                PlayerLoop.Frame(frameTime);
            }
            return done();
        }

        public static void Reset()
        {
            PlayerLoop.Reset();
        }

        public static void SendApplicationPause(bool paused)
        {
            PlayerLoop.Broadcast("OnApplicationPause", paused);
        }

        public static void SendApplicationQuit()
        {
            PlayerLoop.Broadcast("OnApplicationQuit", null);
        }
    }

    internal static class PlayerLoop
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
            public float Repeat;
        }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> registered = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float due)> delayedDestroys = new List<(Object, float)>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static bool InFrame;

        internal static void Register(MonoBehaviour mb)
        {
            if (registered.Add(mb))
            {
                behaviours.Add(mb);
            }
        }

        internal static void ForgetOwner(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (registered.Remove(mb))
                {
                    behaviours.Remove(mb);
                }
                started.Remove(mb);
                Stop(mb, r => true);
                invokes.RemoveAll(e => e.Target == mb);
            }
        }

        internal static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (Runs(mb))
                {
                    Lifecycle.CallMessage(mb, message, value);
                }
            }
        }

        internal static void Track(AsyncOperation op)
        {
            operations.Add(op);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                delayedDestroys.Add((obj, Time.time + delay));
            }
            else if (!obj.destroyPending)
            {
                obj.destroyPending = true;
                pendingDestroys.Add(obj);
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabledCalled && mb.gameObject != null && mb.gameObject.activeInHierarchy;
        }

        internal static void Frame(float frameTime)
        {
            if (Host.PaceInRealTime && frameTime > 0f)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(frameTime));
            }
            InFrame = true;
            try
            {
                Time.Advance(frameTime);
                Input.BeginFrame();
                SceneManager.ProcessPending();
                RunStarts();
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (Runs(mb) && started.Contains(mb))
                    {
                        Lifecycle.Call(mb, "Update");
                    }
                }
                RunInvokes();
                ResumeCoroutines(false);
                foreach (AsyncOperation op in operations.ToArray())
                {
                    if (op.Tick())
                    {
                        operations.Remove(op);
                    }
                }
                RunStarts();
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (Runs(mb) && started.Contains(mb))
                    {
                        Lifecycle.Call(mb, "LateUpdate");
                    }
                }
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (Runs(mb) && started.Contains(mb))
                    {
                        Lifecycle.Call(mb, "OnGUI");
                    }
                }
                GUI.Press(null);
                ResumeCoroutines(true);
                ProcessDestroys();
                SceneManager.ProcessPending();
            }
            finally
            {
                InFrame = false;
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (Runs(mb) && !started.Contains(mb))
                {
                    started.Add(mb);
                    Lifecycle.Call(mb, "Start");
                }
            }
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.OrderBy(e => e.Due).ToArray())
            {
                if (!invokes.Contains(e) || e.Due > Time.time)
                {
                    continue;
                }
                if (e.Target.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (e.Repeat > 0f)
                {
                    e.Due += e.Repeat;
                }
                else
                {
                    invokes.Remove(e);
                }
                if (e.Target.isActiveAndEnabled || e.Repeat <= 0f)
                {
                    Lifecycle.Call(e.Target, e.Method);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            if (Lifecycle.FindMethod(target.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { Target = target, Method = method, Due = Time.time + Math.Max(0f, time), Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(e => e.Target == target && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(e => e.Target == target && (method == null || e.Method == method));
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines.Where(c => c.Owner == owner && match(c)).ToArray())
            {
                co.Finish();
                coroutines.Remove(co);
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.IsDone || !coroutines.Contains(co))
                {
                    continue;
                }
                if (co.Owner.destroyed || co.Owner.gameObject == null || !co.Owner.gameObject.activeInHierarchy)
                {
                    co.Finish();
                    coroutines.Remove(co);
                    continue;
                }
                if (co.Ready(endOfFrame))
                {
                    Step(co);
                }
            }
        }

        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.Routine.MoveNext();
            }
            catch (Exception e)
            {
                co.Finish();
                coroutines.Remove(co);
                Lifecycle.Report(e);
                return;
            }
            if (!more)
            {
                co.Finish();
                coroutines.Remove(co);
                return;
            }
            object current = co.Routine.Current;
            if (current is IEnumerator nested && !(current is CustomYieldInstruction))
            {
                current = Start(co.Owner, nested, null);
            }
            co.Wait(current);
        }

        static void ProcessDestroys()
        {
            foreach (var d in delayedDestroys.ToArray())
            {
                if (d.due <= Time.time)
                {
                    delayedDestroys.Remove(d);
                    ScheduleDestroy(d.obj, 0f);
                }
            }
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in batch)
                {
                    o.destroyPending = false;
                    Object.DestroyNow(o);
                }
            }
        }

        internal static void Reset()
        {
            // What is torn down may make objects as it goes (an OnDisable that reaches a singleton): those go too.
            for (int pass = 0; pass < 10 && GameObject.LiveObjects().Any(go => go.transform.parent == null); pass++)
            {
                foreach (GameObject go in GameObject.LiveObjects())
                {
                    if (go.transform.parent == null)
                    {
                        Object.DestroyNow(go);
                    }
                }
            }
            GameObject.ClearLive();
            behaviours.Clear();
            registered.Clear();
            started.Clear();
            coroutines.Clear();
            invokes.Clear();
            delayedDestroys.Clear();
            pendingDestroys.Clear();
            operations.Clear();
            Time.Reset();
            Input.ResetState();
            SceneManager.ResetState();
            Resources.ClearCache();
            PlayerPrefs.ClearCache();
            Application.ResetState();
        }
    }

    public class YieldInstruction
    {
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

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < until; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal bool IsDone;
        object waitingFor;
        int waitFrame;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Routine = routine;
            MethodName = methodName;
        }

        internal void Finish()
        {
            IsDone = true;
        }

        internal void Wait(object instruction)
        {
            waitingFor = instruction;
            waitFrame = Time.frameCount;
            if (instruction is WaitForSeconds w)
            {
                waitUntil = Time.time + w.Seconds;
            }
        }

        internal bool Ready(bool endOfFrame)
        {
            switch (waitingFor)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= waitUntil;
                case Coroutine inner:
                    return !endOfFrame && inner.IsDone;
                case CustomYieldInstruction custom:
                    return !endOfFrame && !custom.keepWaiting;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                default:
                    return !endOfFrame && Time.frameCount > waitFrame;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        readonly Action activate;
        readonly int framesToLoad;
        int frames;
        bool done;
        Action<AsyncOperation> completedHandlers;

        internal AsyncOperation(Action activate, int framesToLoad)
        {
            this.activate = activate;
            this.framesToLoad = framesToLoad;
            if (framesToLoad <= 0 && activate == null)
            {
                done = true;
            }
            else
            {
                PlayerLoop.Track(this);
            }
        }

        public bool isDone
        {
            get { return done; }
        }

        public float progress { get; private set; }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done)
                {
                    value(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove { completedHandlers -= value; }
        }

        internal bool Tick()
        {
            if (done)
            {
                return true;
            }
            frames++;
            progress = Math.Min(0.9f, 0.9f * frames / Math.Max(1, framesToLoad));
            if (frames < framesToLoad || !allowSceneActivation)
            {
                return false;
            }
            activate?.Invoke();
            progress = 1f;
            done = true;
            completedHandlers?.Invoke(this);
            return true;
        }
    }
}
