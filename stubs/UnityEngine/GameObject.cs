// Part of the Unity engine stand-in: game objects, their components and activation.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool isActive = true;

        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// No range check here; Unity rejects a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            AddComponentRaw(typeof(Transform));
            if (!asset)
                Player.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => isActive;
        public bool activeInHierarchy => isActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsLive => !isAsset && !destroyed && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (isActive == value)
                return;
            isActive = value;
            SyncTree();
        }

        /// <summary>
        /// A plain string comparison here; Unity also logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        // Brings every behaviour of this object and its children in line with its activity (Awake, OnEnable, OnDisable).
        internal void SyncTree()
        {
            if (isAsset || destroyed)
                return;
            foreach (var c in components.ToArray())
                c.Sync();
            foreach (var child in transform.children.ToArray())
                child.gameObject.SyncTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// DisallowMultipleComponent is not checked in this stub; Unity refuses a second such
        /// component and returns null.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null)
                        AddComponent(needed);
            if (type == typeof(Transform))
                return transform;
            if (type == typeof(RectTransform))
                return transform as RectTransform ?? MakeRectTransform();
            var c = AddComponentRaw(type);
            c.Sync();
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            if (type == typeof(RectTransform) && components.Count > 0)
                return MakeRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            // As Unity's serializer does, a UnityEvent field is never left null.
            foreach (var f in Serializer.Fields(type))
                if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
                    f.SetValue(c, Activator.CreateInstance(f.FieldType, true));
            components.Add(c);
            return c;
        }

        RectTransform MakeRectTransform()
        {
            var old = transform;
            var rt = new RectTransform { gameObject = this };
            rt.CopyFrom(old);
            components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        internal void RemoveComponent(Component c)
        {
            if (!components.Contains(c))
                return;
            c.Teardown();
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyNow()
        {
            if (destroyed)
                return;
            transform.SetParent(null, true, false);
            Teardown();
        }

        void Teardown()
        {
            foreach (var c in components.ToArray())
                c.Teardown();
            foreach (var child in transform.children.ToArray())
                child.gameObject.Teardown();
            destroyed = true;
            foreach (var c in components)
                c.destroyed = true;
            Player.Unregister(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in components)
                if (c.GetType().Name == type || c.GetType().FullName == type)
                    return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => Collect<T>(this, false, true, false).ToArray();

        public Component[] GetComponents(Type type) => Collect<Component>(this, false, true, false).FindAll(type.IsInstanceOfType).ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(Collect<T>(this, false, true, false));
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = Collect<T>(this, true, includeInactive, true);
            return all.Count > 0 ? all[0] : default;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return Collect<Component>(this, true, includeInactive, false).Find(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(this, true, includeInactive, false).ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(Collect<T>(this, true, includeInactive, false));
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            var all = GetComponentsInParent<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    found.AddRange(Collect<T>(t.gameObject, false, true, false));
            return found.ToArray();
        }

        // Components of type T on go (and, when deep, its children depth first), skipping inactive objects unless asked.
        static List<T> Collect<T>(GameObject go, bool deep, bool includeInactive, bool firstOnly)
        {
            var found = new List<T>();
            Collect(go, deep, includeInactive, firstOnly, found);
            return found;
        }

        static void Collect<T>(GameObject go, bool deep, bool includeInactive, bool firstOnly, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (var c in go.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                    if (firstOnly)
                        return;
                }
            }
            if (!deep)
                return;
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, true, includeInactive, firstOnly, found);
                if (firstOnly && found.Count > 0)
                    return;
            }
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (var c in components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || c.destroyed)
                        continue;
                    var method = Messages.FindWithArgument(c.GetType(), methodName, value);
                    if (method == null)
                        continue;
                    received = true;
                    Messages.Call(mb, method, method.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in Player.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                    continue;
                var t = go.transform;
                int i = parts.Length - 1;
                while (i > 0 && t.parent != null && t.parent.name == parts[i - 1])
                {
                    t = t.parent;
                    i--;
                }
                if (i == 0 && (!fromRoot || t.parent == null))
                    return go;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag just finds nothing here; Unity throws for it.
        /// </summary>
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag) is var all && all.Length > 0 ? all[0] : null;

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            foreach (var go in Player.SceneObjects())
                if (go.activeInHierarchy && go.tag == tag)
                    found.Add(go);
            return found.ToArray();
        }
    }
}
