// Stand-in for Unity's script messaging, coroutines and InvokeRepeating (methods found by name through reflection, private too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Finds and calls script messages by name; lookups are cached per type.</summary>
    internal static class Messages
    {
        internal sealed class Hooks
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo Start;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo FixedUpdate;
            public MethodInfo OnGUI;
            public MethodInfo OnDisable;
            public MethodInfo OnDestroy;
        }

        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, Hooks> HooksByType = new Dictionary<Type, Hooks>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> MethodsByName = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Resolves the type's hooks and the instance's per-frame delegates once.</summary>
        internal static Hooks Prepare(MonoBehaviour b)
        {
            if (b.hooks != null)
            {
                return b.hooks;
            }
            Type type = b.GetType();
            if (!HooksByType.TryGetValue(type, out Hooks hooks))
            {
                hooks = new Hooks
                {
                    Awake = Parameterless(type, "Awake"),
                    OnEnable = Parameterless(type, "OnEnable"),
                    Start = Parameterless(type, "Start"),
                    Update = Parameterless(type, "Update"),
                    LateUpdate = Parameterless(type, "LateUpdate"),
                    FixedUpdate = Parameterless(type, "FixedUpdate"),
                    OnGUI = Parameterless(type, "OnGUI"),
                    OnDisable = Parameterless(type, "OnDisable"),
                    OnDestroy = Parameterless(type, "OnDestroy"),
                };
                HooksByType[type] = hooks;
            }
            b.updateCall = Bind(b, hooks.Update);
            b.lateUpdateCall = Bind(b, hooks.LateUpdate);
            b.fixedUpdateCall = Bind(b, hooks.FixedUpdate);
            b.onGuiCall = Bind(b, hooks.OnGUI);
            b.hooks = hooks;
            return hooks;
        }

        private static Action Bind(MonoBehaviour b, MethodInfo method)
        {
            if (method == null)
            {
                return null;
            }
            if (method.ReturnType == typeof(void))
            {
                return (Action)Delegate.CreateDelegate(typeof(Action), b, method);
            }
            return () => method.Invoke(b, null);
        }

        private static MethodInfo Parameterless(Type type, string name)
        {
            foreach (MethodInfo m in Find(type, name))
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>Every method of that name declared on the type or its bases below MonoBehaviour, most derived first.</summary>
        private static MethodInfo[] Find(Type type, string name)
        {
            lock (MethodsByName)
            {
                if (MethodsByName.TryGetValue((type, name), out MethodInfo[] found))
                {
                    return found;
                }
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Declared))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition
                            && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                MethodsByName[(type, name)] = found;
                return found;
            }
        }

        /// <summary>The behaviour's method of that name taking these args, or null.</summary>
        internal static MethodInfo Match(MonoBehaviour b, string name, object[] args)
        {
            foreach (MethodInfo m in Find(b.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != args.Length)
                {
                    continue;
                }
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                {
                    Type pt = ps[i].ParameterType;
                    ok = args[i] == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(args[i]);
                }
                if (ok)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>Calls the method of that name if the behaviour has one; returns its result (exceptions are logged).</summary>
        internal static object Call(MonoBehaviour b, string name, object[] args)
        {
            MethodInfo m = Match(b, name, args);
            return m == null ? null : Invoke(b, m, args);
        }

        internal static void Send(MonoBehaviour b, MethodInfo method)
        {
            if (method != null)
            {
                // The value the method returns is dropped here, so a message declared to return
                // IEnumerator only creates its enumerator and none of its body runs, unlike Unity,
                // which runs such a Start as a coroutine.
                Invoke(b, method, Array.Empty<object>());
            }
        }

        internal static object Invoke(MonoBehaviour b, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            Running.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs the coroutine until its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                object current = top.Current;
                co.readyFrame = Engine.FrameCount + 1;
                co.resumeTime = 0f;
                co.waitFor = null;
                if (current is WaitForSeconds wait)
                {
                    co.resumeTime = Time.time + wait.seconds;
                }
                else if (current is Coroutine || current is AsyncOperation)
                {
                    co.waitFor = current;
                }
                else if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (Engine.FrameCount < co.readyFrame || Time.time < co.resumeTime)
            {
                return false;
            }
            if (co.waitFor is Coroutine other)
            {
                return other.done;
            }
            if (co.waitFor is AsyncOperation operation)
            {
                return operation.isDone;
            }
            return true;
        }

        internal static void Run()
        {
            int count = Running.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine co = Running[i];
                if (co.owner.destroyed)
                {
                    co.done = true;
                }
                if (!co.done && Ready(co))
                {
                    Advance(co);
                }
            }
            Running.RemoveAll(c => c.done);
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null)
            {
                co.done = true;
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in Running)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        internal static void Clear() => Running.Clear();
    }

    /// <summary>InvokeRepeating's calls: each runs every Rate seconds from its start until its owner goes.</summary>
    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Rate;
            public bool Cancelled;
        }

        private static readonly List<Entry> Entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float rate)
        {
            Entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.time + delay, Rate = rate });
        }

        internal static void Run()
        {
            int count = Entries.Count;
            for (int i = 0; i < count; i++)
            {
                Entry e = Entries[i];
                if (e.Owner.destroyed)
                {
                    e.Cancelled = true;
                }
                if (e.Cancelled || UnityEngine.Time.time < e.Time)
                {
                    continue;
                }
                e.Time += e.Rate;
                // A name that matches no parameterless method is skipped here without any message,
                // while Unity logs an error naming the method that couldn't be called.
                Messages.Call(e.Owner, e.Method, Array.Empty<object>());
            }
            Entries.RemoveAll(e => e.Cancelled);
        }

        internal static void Cancel(MonoBehaviour owner)
        {
            foreach (Entry e in Entries)
            {
                if (ReferenceEquals(e.Owner, owner))
                {
                    e.Cancelled = true;
                }
            }
        }

        internal static void Clear() => Entries.Clear();
    }
}
