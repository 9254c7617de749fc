// Stand-in for the Unity engine's GameObject: components, activation, Find and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAssetRoot;
        internal bool dontDestroyOnLoad;
        private Transform _transform;

        public bool activeSelf { get; internal set; }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws for a tag not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            tag = "Untagged";
            _transform = (Transform)Attach(typeof(Transform));
            EngineHost.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        // An asset (a prefab) and everything parented under it live outside the scene.
        internal bool isAsset { get { return _transform.root.gameObject.isAssetRoot; } }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelf = value;
            // Only the scripts of a hierarchy that has just become active get Awake here; Unity
            // also calls OnEnable when an object becomes active and OnDisable when it goes
            // inactive.
            EngineHost.ActiveChanged(this, was);
        }

        internal Component Attach(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                EngineHost.scripts.Add(mb);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = Attach(componentType);
            if (c is MonoBehaviour)
            {
                EngineHost.WakeNew(new MonoBehaviour[] { (MonoBehaviour)c });
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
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

        // Unity 4: depth first, only on active objects.
        public T GetComponentInChildren<T>()
        {
            if (activeInHierarchy)
            {
                T c = GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            foreach (Transform child in _transform.children)
            {
                T c = child.gameObject.GetComponentInChildren<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                foreach (Component c in components)
                {
                    if (c is T)
                    {
                        found.Add((T)(object)c);
                    }
                }
            }
            foreach (Transform child in _transform.children)
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Transform t in _transform.GetComponentsInChildren<Transform>())
            {
                received |= t.gameObject.Deliver(methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        // Calls the named method on every script here (private ones too); inactive objects get no
        // messages. A method without a parameter ignores the value.
        private bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                MethodInfo m = EngineHost.FindMethod(mb.GetType(), methodName);
                if (m != null)
                {
                    received = true;
                    EngineHost.Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { value });
                }
            }
            return received;
        }

        // Finds an active scene object by name, or by a path "a/b/c" ending at it ("/a/b" from a
        // root).
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (GameObject go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || go.isAsset)
                {
                    continue;
                }
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (t != null && i >= 0 && parts[i].Length > 0 && t.name == parts[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 || (i == 0 && fromRoot && t == null))
                {
                    return go;
                }
            }
            return null;
        }
    }
}
