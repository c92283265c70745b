// Stand-in for the Unity player's frame loop (Start/Update, coroutines, main-thread work, deferred Destroy) and for the scene loader's field setting.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> magic = new ConcurrentDictionary<(Type, string), MethodInfo>();
        private static int frame;

        public static void Post(Action action) => queue.Enqueue(action);

        public static void Step(float deltaTime)
        {
            frame++;
            // The step is used as given, with no cap; Unity limits Time.deltaTime to
            // Time.maximumDeltaTime.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var action); n--)
            {
                try { action(); }
                catch (Exception e) { Report(e); }
            }
            var list = behaviours.ToArray();
            foreach (var b in list)
                StartOnce(b);
            foreach (var b in list)
            {
                StartOnce(b);
                if (b.live)
                    Call(b, "Update");
            }
            foreach (var c in coroutines.ToArray())
                if (c.frame != frame && !Tick(c))
                    coroutines.Remove(c);
            var dead = toDestroy.ToArray();
            toDestroy.Clear();
            foreach (var o in dead)
                Kill(o);
        }

        public static Coroutine StartCoroutine(IEnumerator routine) => Start(routine, null);

        /// <summary>
        /// Unlike Unity unloading a scene, this drops every behaviour without calling OnDisable or
        /// OnDestroy.
        /// </summary>
        public static void Reset()
        {
            while (queue.TryDequeue(out _)) { }
            foreach (var b in behaviours)
                b.destroyed = b.gameObject.destroyed = true;
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            Time.time = Time.deltaTime = 0;
            SceneManager.active = SceneManager.DefaultScene;
        }

        private static void StartOnce(MonoBehaviour b)
        {
            if (b.live && !b.started)
            {
                b.started = true;
                Call(b, "Start");
            }
        }

        internal static Coroutine Start(IEnumerator routine, MonoBehaviour owner)
        {
            var c = new Coroutine { owner = owner, frame = frame };
            c.stack.Push(routine);
            if (Tick(c))
                coroutines.Add(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in coroutines)
                if (ReferenceEquals(c.owner, owner))
                    c.stopped = true;
        }

        // Runs a coroutine to its next yield (if what it waits on is over); false once it has ended.
        private static bool Tick(Coroutine c)
        {
            bool alive = Advance(c);
            c.done = !alive;
            return alive;
        }

        private static bool Advance(Coroutine c)
        {
            if (c.stopped || !(c.owner is null) && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy))
                return false;
            if (c.wait is WaitForSeconds && Time.time + 1e-4f < c.resumeAt
                || c.wait is AsyncOperation op && !op.isDone
                || c.wait is Coroutine inner && !inner.done)
                return true;
            try
            {
                while (c.stack.Count > 0)
                {
                    var e = c.stack.Peek();
                    if (!e.MoveNext())
                    {
                        c.stack.Pop();
                        continue;
                    }
                    if (e.Current is IEnumerator nested)
                    {
                        c.stack.Push(nested);
                        continue;
                    }
                    c.wait = e.Current;
                    if (c.wait is WaitForSeconds w)
                        c.resumeAt = Time.time + w.seconds;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Report(ex);
            }
            return false;
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj)
                toDestroy.Add(obj);
        }

        private static void Kill(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray())
                    Kill(child.gameObject);
                foreach (var c in go.components.ToArray())
                    Kill(c);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is MonoBehaviour b)
            {
                if (b.live)
                {
                    b.live = false;
                    Call(b, "OnDisable");
                }
                if (b.awoken)
                    Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            if (obj is Component comp)
                comp.gameObject.components.Remove(comp);
            obj.destroyed = true;
        }

        // Calls a magic method (Awake, Start, Update ...) declared by the most derived class that has one; exceptions are logged.
        internal static void Call(object target, string method)
        {
            var m = magic.GetOrAdd((target.GetType(), method), key =>
            {
                for (var t = key.Item1; t != null; t = t.BaseType)
                {
                    var found = t.GetMethod(key.Item2, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (found != null)
                        return found;
                }
                return null;
            });
            if (m == null)
                return;
            // The return value is dropped, so a Start declared as IEnumerator never runs its body
            // here; Unity runs such a Start as a coroutine.
            try { m.Invoke(target, null); }
            catch (Exception e) { Report(e); }
        }

        /// <summary>
        /// Exceptions are written to standard error, unwrapped from TargetInvocationException;
        /// Unity logs them to its own console and log instead.
        /// </summary>
        internal static void Report(Exception e) => Console.Error.WriteLine(e is TargetInvocationException { InnerException: { } inner } ? inner : e);
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal volatile bool stopped;
        internal bool done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// Only isDone is kept here; Unity's AsyncOperation also reports progress and raises a
    /// completed event.
    /// </summary>
    public class AsyncOperation
    {
        internal volatile bool done;

        public bool isDone => done;
    }

    public static class Serialized
    {
        // Sets a serialized field by name (private, in base classes, or an auto-property's backing field): what a scene file does in Unity.
        public static T Set<T>(this T target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?? t.GetField($"<{field}>k__BackingField", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
                if (f == null)
                    continue;
                if (value is IConvertible && !f.FieldType.IsInstanceOfType(value) && !f.FieldType.IsEnum)
                    value = Convert.ChangeType(value, f.FieldType);
                f.SetValue(target, value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
