// Stand-in for the Unity engine: the deep copy behind Object.Instantiate (hierarchy, component fields, in-hierarchy references remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly HashSet<Type> engineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform)
        };

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                return CloneAsset(original);
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(sourceGo, map);
            copy.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopyFields(src, (Component)pair.Value, map);
                }
            }
            Transform t = copy.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null && worldSpace)
            {
                t.position = sourceGo.transform.position;
                t.rotation = sourceGo.transform.rotation;
            }
            if (!SceneManager.Building)
            {
                Lifecycle.ActivateTree(copy);
            }
            return map[original];
        }

        static Object CloneAsset(Object original)
        {
            var clone = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<Object, Object> { { original, clone } };
            for (Type t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                // Every non-readonly instance field is copied, private ones without SerializeField
                // included, whereas Unity's Instantiate copies only the serialized fields.
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!f.IsInitOnly)
                    {
                        f.SetValue(clone, CopyValue(f.GetValue(original), f.GetValue(clone), map, 0));
                    }
                }
            }
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            if (!src.activeSelf)
            {
                go.SetActive(false);
            }
            map[src] = go;
            if (src.transform is RectTransform srt)
            {
                RectTransform rt = Transform.UpgradeToRect(go);
                rt.anchorMin = srt.anchorMin;
                rt.anchorMax = srt.anchorMax;
                rt.pivot = srt.pivot;
                rt.sizeDelta = srt.sizeDelta;
            }
            go.transform.CopyLocalFrom(src.transform);
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = Lifecycle.CreateComponent(c.GetType());
                copy.Attach(go);
                go.components.Add(copy);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).SetEnabledSilently(b.enabled);
                }
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral)
                    {
                        continue;
                    }
                    // Every instance field of the user's types is copied, private ones without
                    // SerializeField included, whereas Unity's Instantiate copies only serialized
                    // fields and leaves the others at the values the new object's own initializers
                    // give them.
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.GetValue(dst), map, 0));
                }
            }
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
                && t.Namespace != null && !t.Namespace.StartsWith("System", StringComparison.Ordinal) || t.IsClass && t.IsSerializable && t.Namespace == null;
        }

        static object CopyValue(object value, object fresh, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object uo)
            {
                return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string)
            {
                return value;
            }
            if (depth > 8)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), null, map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, null, map, depth + 1));
                }
                return list;
            }
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return fresh;
            }
            if (value is UnityEngine.Events.UnityEventBase events && fresh is UnityEngine.Events.UnityEventBase freshEvents)
            {
                freshEvents.CopyPersistentCalls(events, target => target is Object o && map.TryGetValue(o, out Object mapped) ? mapped : target);
                return fresh;
            }
            if (IsSerializableClass(type))
            {
                object copy = Activator.CreateInstance(type, true);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        if (!f.IsInitOnly && !f.IsLiteral)
                        {
                            f.SetValue(copy, CopyValue(f.GetValue(value), f.GetValue(copy), map, depth + 1));
                        }
                    }
                }
                return copy;
            }
            return fresh;
        }
    }
}
