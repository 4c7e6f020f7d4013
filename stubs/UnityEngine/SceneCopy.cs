// Stand-in for Unity's serialization: the field fill a saved scene gives, and Instantiate's copy of objects and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class SceneCopy
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxFillDepth = 4;

        private static readonly Dictionary<Type, FieldInfo[]> CopyFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> FillFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Types of the engine stand-in itself, whose state Unity serializes natively.</summary>
        private static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal) || ns == "TMPro";
        }

        /// <summary>Unity's rule for a script field: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.</summary>
        private static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (IsEngineType(f.DeclaringType))
            {
                return true;
            }
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || typeof(UnityEventBase).IsAssignableFrom(t)
                || (t.IsValueType && IsEngineType(t))
                || (!t.IsAbstract && !t.IsGenericType && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false));
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            lock (CopyFields)
            {
                if (!CopyFields.TryGetValue(type, out FieldInfo[] fields))
                {
                    var list = new List<FieldInfo>();
                    for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(Declared))
                        {
                            if (IsSerializedField(f))
                            {
                                list.Add(f);
                            }
                        }
                    }
                    fields = list.ToArray();
                    CopyFields[type] = fields;
                }
                return fields;
            }
        }

        /// <summary>Serialized fields of a UnityEngine.Object type (engine types: only their [SerializeField] ones).</summary>
        private static FieldInfo[] ObjectFields(Type type)
        {
            lock (FillFields)
            {
                if (!FillFields.TryGetValue(type, out FieldInfo[] fields))
                {
                    var list = new List<FieldInfo>();
                    foreach (FieldInfo f in SerializedFields(type))
                    {
                        if (typeof(Object).IsAssignableFrom(f.FieldType)
                            && (!IsEngineType(f.DeclaringType) || f.IsDefined(typeof(SerializeField), false)))
                        {
                            list.Add(f);
                        }
                    }
                    fields = list.ToArray();
                    FillFields[type] = fields;
                }
                return fields;
            }
        }

        // ---- The fill at a scene load / prefab template build ----

        /// <summary>
        /// Gives every unset serialized Object field of the built components a new blank object named after the field,
        /// as a saved scene would have: a child GameObject (holding the component) or a new asset. Components the fill
        /// creates are filled too, down to a few levels and never with a type already on the way down.
        /// </summary>
        internal static void Fill(List<Component> built)
        {
            var chains = new Dictionary<Component, List<Type>>();
            for (int i = 0; i < built.Count; i++)
            {
                Component c = built[i];
                if (c.destroyed)
                {
                    continue;
                }
                c.FillDefaults();
                chains.TryGetValue(c, out List<Type> chain);
                chain = chain ?? new List<Type>();
                if (chain.Count >= MaxFillDepth)
                {
                    continue;
                }
                foreach (FieldInfo f in ObjectFields(c.GetType()))
                {
                    // Unity loads an unassigned serialized Object reference as null. This stub
                    // instead gives each null field that ObjectFields lists a new blank child
                    // GameObject or asset. A Graphic or MaskableGraphic field becomes a Text and a
                    // Renderer field a MeshRenderer. A field is skipped when its type stays
                    // abstract, is the owner's own type or is already on the chain, or when the
                    // chain has reached MaxFillDepth.
                    if (!(f.GetValue(c) is null))
                    {
                        continue;
                    }
                    string name = f.Name.StartsWith("m_", StringComparison.Ordinal) ? f.Name.Substring(2) : f.Name;
                    Type type = ConcreteType(f.FieldType);
                    if (type == null || type == c.GetType() || chain.Contains(type))
                    {
                        continue;
                    }
                    Object value = NewBlank(c, type, name);
                    if (value == null)
                    {
                        continue;
                    }
                    f.SetValue(c, value);
                    var next = new List<Type>(chain) { c.GetType() };
                    GameObject made = value as GameObject ?? (value as Component)?.gameObject;
                    if (made != null)
                    {
                        foreach (Component added in made.components)
                        {
                            chains[added] = next;
                        }
                    }
                }
            }
        }

        private static Type ConcreteType(Type t)
        {
            if (t == typeof(Graphic) || t == typeof(MaskableGraphic))
            {
                return typeof(Text);
            }
            if (t == typeof(Renderer))
            {
                return typeof(MeshRenderer);
            }
            if (t.IsAbstract || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
            {
                return null;
            }
            return t;
        }

        private static Object NewBlank(Component owner, Type type, string name)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var child = new GameObject(name);
                if (owner.transform is RectTransform || type == typeof(RectTransform))
                {
                    child.AddComponent<RectTransform>();
                }
                child.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject))
                {
                    return child;
                }
                return typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
            }
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = Engine.Build(() =>
            {
                GameObject root = CopyTree(source.transform, map, pairs);
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    foreach (FieldInfo f in SerializedFields(pair.Key.GetType()))
                    {
                        f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map, 0));
                    }
                }
                root.name = source.name + "(Clone)";
                root.transform.position = position ?? source.transform.position;
                root.transform.rotation = rotation ?? source.transform.rotation;
                return root;
            }, false, false);
            return map[original];
        }

        private static GameObject CopyTree(Transform source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject from = source.gameObject;
            var to = new GameObject(from.name) { tag = from.tag };
            to.activeSelfFlag = from.activeSelfFlag;
            to.dontDestroy = false;
            map[from] = to;
            foreach (Component c in from.components.ToArray())
            {
                Component made;
                if (c is Transform)
                {
                    made = c is RectTransform ? to.AddComponent<RectTransform>() : to.transform;
                }
                else
                {
                    made = (Component)Activator.CreateInstance(c.GetType(), true);
                    made.gameObjectRef = to;
                    to.components.Add(made);
                    Engine.ComponentAdded(made);
                }
                map[c] = made;
                pairs.Add(new KeyValuePair<Component, Component>(c, made));
            }
            foreach (Transform child in source.children.ToArray())
            {
                GameObject childCopy = CopyTree(child, map, pairs);
                childCopy.transform.parentRef = to.transform;
                to.transform.children.Add(childCopy.transform);
            }
            return to;
        }

        /// <summary>A field value for the copy: objects inside the copied tree remapped, events fresh, lists and [Serializable] data copied.</summary>
        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                // Every UnityEvent on the copy starts empty, so no listener carries over. Unity's
                // Instantiate copies the persistent listeners set in the Inspector, though not
                // those added with AddListener.
                case UnityEventBase e:
                    return Activator.CreateInstance(e.GetType(), true);
                case string _:
                    return value;
                case Array array:
                {
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    }
                    return copy;
                }
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        copy.Add(CopyValue(item, map, depth));
                    }
                    return copy;
                }
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || IsEngineType(t) || depth >= 7 || !t.IsDefined(typeof(SerializableAttribute), false))
            {
                return value;
            }
            object data = t.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType && t.GetConstructor(Type.EmptyTypes) != null)
            {
                data = Activator.CreateInstance(t);
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                {
                    f.SetValue(data, CopyValue(f.GetValue(value), map, depth + 1));
                }
            }
            return data;
        }
    }
}
