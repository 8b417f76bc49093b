// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation, tags, lookup by name/tag.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        static readonly List<GameObject> live = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool isTemplate;
        internal int sceneHandle;
        bool selfActive = true;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            isTemplate = template || Resources.BuildingTemplate;
            transformComponent = new Transform();
            transformComponent.Attach(this);
            components.Add(transformComponent);
            if (!isTemplate)
            {
                sceneHandle = SceneManager.TargetSceneHandle;
                live.Add(this);
            }
        }

        internal static List<GameObject> LiveObjects()
        {
            return live.Where(g => !g.destroyed).ToList();
        }

        internal static void ClearLive()
        {
            live.Clear();
        }

        internal static void MoveRootSibling(GameObject go, int index)
        {
            live.Remove(go);
            live.Insert(Math.Max(0, Math.Min(index, live.Count)), go);
        }

        internal static int RootSiblingIndex(GameObject go)
        {
            return live.Where(g => !g.destroyed && g.sceneHandle == go.sceneHandle && g.transform.parent == null).ToList().IndexOf(go);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return tagName; }
            // Any string is accepted and null or empty becomes Untagged, whereas Unity throws when
            // the tag is not defined in the project's tag list.
            set { tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public int layer { get; set; }

        public bool isStatic { get; set; }

        public Scene scene
        {
            get { return SceneManager.SceneOf(transform.root.gameObject.sceneHandle); }
        }

        public bool CompareTag(string tag)
        {
            // A plain string comparison, so an undefined tag just gives false, whereas Unity logs
            // an error for it.
            return tagName == tag;
        }

        public bool activeSelf
        {
            get { return selfActive; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!selfActive || isTemplate || destroyed)
                {
                    return false;
                }
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == selfActive)
            {
                return;
            }
            var before = Lifecycle.ActiveStates(this);
            selfActive = value;
            Lifecycle.ApplyActivationChanges(before);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return transformComponent;
            }
            if (componentType == typeof(RectTransform))
            {
                return Transform.UpgradeToRect(this);
            }
            Lifecycle.AddRequired(this, componentType);
            Component c = Lifecycle.CreateComponent(componentType);
            c.Attach(this);
            components.Add(c);
            if (activeInHierarchy && !SceneManager.Building)
            {
                Lifecycle.Activate(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return Lifecycle.InChildren(this, type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Lifecycle.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Lifecycle.InChildren(this, type, includeInactive).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            return Lifecycle.InParents(this, type).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            // includeInactive is not passed on, so the result does not depend on it, whereas in
            // Unity false leaves out components on inactive objects.
            return Lifecycle.InParents(this, typeof(T)).Cast<T>().ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    Lifecycle.CallMessage(c, methodName, value);
                }
            }
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (GameObject go in Lifecycle.Hierarchy(this, false))
            {
                go.SendMessage(methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                // A leading slash starts the path at a scene's root; without one the path may start at any object.
                bool fromRoot = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject root in LiveObjects())
                {
                    if ((root.transform.parent == null || !fromRoot) && root.name == first && root.activeInHierarchy)
                    {
                        if (slash < 0)
                        {
                            return root;
                        }
                        Transform t = root.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in LiveObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, and FindWithTag null, unlike
            // Unity, which throws.
            return LiveObjects().Where(g => g.tagName == tag && g.activeInHierarchy).ToArray();
        }

        internal void DestroyGameObject()
        {
            if (destroyed)
            {
                return;
            }
            List<GameObject> all = Lifecycle.Hierarchy(this, true);
            foreach (GameObject go in all)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        Lifecycle.Disable(c);
                    }
                }
            }
            // Every OnDestroy runs before any component goes, so that each still finds its siblings.
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c.awoken)
                    {
                        Lifecycle.Call(c, "OnDestroy");
                    }
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    c.destroyed = true;
                    PlayerLoop.ForgetOwner(c);
                }
            }
            transform.DetachFromParent();
            foreach (GameObject go in all)
            {
                go.destroyed = true;
                live.Remove(go);
            }
        }
    }
}
