// Stand-in for the Unity engine: message dispatch (Awake/OnEnable/OnDisable/...) found by reflection, activation changes, hierarchy walks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (methodCache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(Flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition);
                if (found != null)
                {
                    break;
                }
            }
            methodCache[key] = found;
            return found;
        }

        internal static bool HasMethod(Component c, string name)
        {
            return FindMethod(c.GetType(), name, 0) != null;
        }

        internal static void Call(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name, 0);
            if (m != null)
            {
                Invoke(c, m, null);
            }
        }

        internal static void CallMessage(Component c, string name, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), name, 1);
            if (m != null)
            {
                Invoke(c, m, new[] { value });
                return;
            }
            m = FindMethod(c.GetType(), name, 0);
            if (m != null)
            {
                Invoke(c, m, null);
            }
        }

        internal static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(c, args);
                // Any invoked message that returns an IEnumerator is started as a coroutine here;
                // Unity allows this only for Start and some event messages, and reports an error
                // for others such as Awake.
                if (result is IEnumerator routine && c is MonoBehaviour mb && mb.gameObject != null && mb.gameObject.activeInHierarchy)
                {
                    PlayerLoop.Start(mb, routine, m.Name);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
        }

        /// <summary>
        /// When Host.ThrowExceptions is set, the exception is rethrown with its original stack;
        /// Unity instead logs exceptions from message methods and goes on.
        /// </summary>
        internal static void Report(Exception e)
        {
            if (Host.ThrowExceptions)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
            }
            Debug.LogException(e);
        }

        internal static Component CreateComponent(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type");
            }
            return (Component)Activator.CreateInstance(type, true);
        }

        internal static void AddRequired(GameObject go, Type type)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t.Name == "UIBehaviour" && !(go.transform is RectTransform))
                {
                    Transform.UpgradeToRect(go);
                }
                foreach (object attr in t.GetCustomAttributes(false))
                {
                    if (attr.GetType().Name != "RequireComponentAttribute")
                    {
                        continue;
                    }
                    var members = attr.GetType().GetFields().Where(f => f.FieldType == typeof(Type)).Select(f => (Type)f.GetValue(attr))
                        .Concat(attr.GetType().GetProperties().Where(p => p.PropertyType == typeof(Type)).Select(p => (Type)p.GetValue(attr)));
                    foreach (Type required in members.Where(r => r != null && r != type).Distinct())
                    {
                        if (go.GetComponent(required) == null && !required.IsAbstract)
                        {
                            go.AddComponent(required);
                        }
                    }
                }
            }
        }

        internal static void Activate(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                Enable(b);
            }
        }

        internal static void ActivateTree(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root, false))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (go.activeInHierarchy)
                    {
                        Activate(c);
                    }
                }
            }
        }

        internal static void Enable(Behaviour b)
        {
            if (b.enabledCalled)
            {
                return;
            }
            b.enabledCalled = true;
            if (b is MonoBehaviour mb)
            {
                PlayerLoop.Register(mb);
            }
            Call(b, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            if (c is Behaviour b && b.enabledCalled)
            {
                b.enabledCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static List<(GameObject, bool)> ActiveStates(GameObject root)
        {
            return Hierarchy(root, true).Select(g => (g, g.activeInHierarchy)).ToList();
        }

        internal static void ApplyActivationChanges(List<(GameObject, bool)> before)
        {
            foreach ((GameObject go, bool was) in before)
            {
                if (go.destroyed)
                {
                    continue;
                }
                bool now = go.activeInHierarchy;
                if (now == was)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (now)
                    {
                        if (!SceneManagement.SceneManager.Building)
                        {
                            Activate(c);
                        }
                    }
                    else
                    {
                        Disable(c);
                        if (c is MonoBehaviour mb)
                        {
                            PlayerLoop.Stop(mb, r => true);
                        }
                    }
                }
            }
        }

        internal static List<GameObject> Hierarchy(GameObject root, bool includeInactive)
        {
            var list = new List<GameObject>();
            Walk(root, includeInactive, list);
            return list;
        }

        static void Walk(GameObject go, bool includeInactive, List<GameObject> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                Walk(child.gameObject, includeInactive, list);
            }
        }

        internal static IEnumerable<Component> InChildren(GameObject root, Type type, bool includeInactive)
        {
            foreach (GameObject go in Hierarchy(root, includeInactive || root.isTemplate))
            {
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static IEnumerable<Component> InParents(GameObject start, Type type)
        {
            for (Transform t = start.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.components)
                {
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }
    }
}
