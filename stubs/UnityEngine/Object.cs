// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns; a destroyed object equals null.</summary>
    public class Object
    {
        private static int _nextId;

        [NonSerialized] internal bool destroyed;
        [NonSerialized] private int _id = System.Threading.Interlocked.Increment(ref _nextId);
        [NonSerialized] private string _name = "";

        public virtual string name
        {
            get => _name;
            set => _name = value ?? "";
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull && bNull;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => _id;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>A copy of this asset (used by Instantiate for non-scene objects).</summary>
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = System.Threading.Interlocked.Increment(ref _nextId);
            copy.destroyed = false;
            return copy;
        }

        public static void Destroy(Object obj) => Engine.DestroyLater(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // A child object marks its root here, so the whole hierarchy survives a load;
                // Unity instead keeps nothing for a non-root object and logs a warning that
                // DontDestroyOnLoad only works for root GameObjects.
                go.transform.root.gameObject.dontDestroy = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindActive(type))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Engine.FindActive(typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            SceneCopy.Instantiate(original, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)SceneCopy.Instantiate(original, null, null);
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform transformRef;
        [NonSerialized] internal bool activeSelfFlag = true;
        [NonSerialized] internal bool inScene;
        [NonSerialized] internal bool dontDestroy;

        /// <summary>
        /// Any string is accepted here, unlike Unity's tag property, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            inScene = Engine.RegisterObject(this);
            AttachTransform(new Transform());
        }

        private void AttachTransform(Transform t)
        {
            t.gameObjectRef = this;
            transformRef = t;
            components.Insert(0, t);
            Engine.ComponentAdded(t);
        }

        public Transform transform => transformRef;

        public GameObject gameObject => this;

        /// <summary>Active by its own flag and every parent's (whether in a scene or a prefab template).</summary>
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = transformRef; t != null; t = t.parentRef)
                {
                    if (!t.gameObjectRef.activeSelfFlag)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy => inScene && !destroyed && ActiveChain;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy)
            {
                Engine.HierarchyActiveChanged(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transformRef is RectTransform))
                {
                    var rt = new RectTransform();
                    transformRef.MoveTo(rt);
                    components.Remove(transformRef);
                    transformRef.destroyed = true;
                    Engine.ListsDirty = true;
                    AttachTransform(rt);
                }
                return transformRef;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectRef = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || ActiveChain)
            {
                CollectInChildren(transformRef, includeInactive, list);
            }
            return list.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list)
        {
            foreach (Component c in t.gameObjectRef.components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            foreach (Transform child in t.children)
            {
                if (includeInactive || child.gameObjectRef.activeSelfFlag)
                {
                    CollectInChildren(child, includeInactive, list);
                }
            }
        }

        /// <summary>Finds an active object by name, or by a path "parent/child" (a leading '/' anchors at a root).</summary>
        public static GameObject Find(string name)
        {
            List<GameObject> found = Engine.FindGameObjects(name);
            return found.Count > 0 ? found[0] : null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectRef;
        [NonSerialized] internal bool pendingBuild;

        public GameObject gameObject => gameObjectRef;

        public Transform transform => gameObjectRef.transformRef;

        public override string name
        {
            get => gameObjectRef.name;
            set => gameObjectRef.name = value;
        }

        /// <summary>Engine components set what a saved scene has for them before the field fill.</summary>
        internal virtual void FillDefaults()
        {
        }

        public T GetComponent<T>() => gameObjectRef.GetComponent<T>();
        public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool live;
        [NonSerialized] internal bool started;
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        /// <summary>True between OnEnable and OnDisable.</summary>
        public bool isActiveAndEnabled => live;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal Messages.Hooks hooks;
        [NonSerialized] internal Action updateCall;
        [NonSerialized] internal Action lateUpdateCall;
        [NonSerialized] internal Action fixedUpdateCall;
        [NonSerialized] internal Action onGuiCall;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invokes.Add(this, methodName, time, repeatRate);
    }
}
