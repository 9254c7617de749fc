// Stand-in for the Unity engine's player loop: the host side that loads scenes, runs frames and
// keeps the asset store.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static Action<string> SceneLoader;
        public static float DefaultClipLength = 2f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<float, Object>> _timedDestroy = new List<KeyValuePair<float, Object>>();
        private static readonly List<MonoBehaviour> _pendingWake = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> _queuedLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static bool _loadingScene;

        public static void LoadFirstScene(string name)
        {
            Application.loadedLevelName = name;
            LoadScene(name);
        }

        public static void Step(float deltaTime)
        {
            KeyValuePair<string, AsyncOperation>[] loads = _queuedLoads.ToArray();
            _queuedLoads.Clear();
            foreach (KeyValuePair<string, AsyncOperation> load in loads)
            {
                LoadScene(load.Key);
            }

            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour mb in scripts.ToArray())
                {
                    if (!mb.started && mb.awoken && IsRunning(mb))
                    {
                        mb.started = true;
                        started = true;
                        Call(mb, "Start", null);
                    }
                }
            }

            MonoBehaviour[] frame = scripts.FindAll(mb => mb.started && IsRunning(mb)).ToArray();
            // FixedUpdate runs exactly once per Step here, whatever the deltaTime; Unity runs it
            // zero or more times per frame at its fixed timestep.
            foreach (string phase in new string[] { "FixedUpdate", "Update", "LateUpdate" })
            {
                // Animators move on (and send their clips' events) between Update and LateUpdate.
                if (phase == "LateUpdate")
                {
                    AdvanceAnimators();
                }
                foreach (MonoBehaviour mb in frame)
                {
                    if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        Call(mb, phase, null);
                    }
                }
            }

            foreach (KeyValuePair<float, Object> timed in _timedDestroy.ToArray())
            {
                if (timed.Key <= Time.time)
                {
                    _timedDestroy.Remove(timed);
                    QueueDestroy(timed.Value, 0f);
                }
            }
            FlushDestroys();
            Input.EndFrame();
        }

        private static void AdvanceAnimators()
        {
            foreach (GameObject go in objects.ToArray())
            {
                Animator animator = go.GetComponent<Animator>();
                if (animator != null && animator.enabled && go.activeInHierarchy && !go.isAsset)
                {
                    animator.Advance(Time.deltaTime);
                }
            }
        }

        public static void Run(int frames, float deltaTime)
        {
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in scripts.ToArray())
            {
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy && !mb.gameObject.isAsset)
                {
                    Call(mb, "OnApplicationPause", paused);
                }
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
            }
            foreach (Object asset in assets.Values)
            {
                asset.destroyed = true;
            }
            objects.Clear();
            scripts.Clear();
            assets.Clear();
            Resources.Clear();
            _pendingDestroy.Clear();
            _timedDestroy.Clear();
            _pendingWake.Clear();
            _queuedLoads.Clear();
            _loadingScene = false;
            SceneLoader = null;
            DefaultClipLength = 2f;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Input.Clear();
            Screen.width = 1280;
            Screen.height = 720;
            Application.loadedLevelName = "";
            Application.isQuitting = false;
            Social.Clear();
            TouchScreenKeyboard.current = null;
            Random.seed = 0;
            PlayerPrefs.Reload();
        }

        public static GameObject CreatePrefab(string path)
        {
            GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            prefab.isAssetRoot = true;
            assets[path] = prefab;
            return prefab;
        }

        public static void RegisterAsset(string path, Object asset)
        {
            assets[path] = asset;
        }

        internal static void QueueLoad(string name, AsyncOperation operation)
        {
            _queuedLoads.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
        }

        // Scripts created while the loader runs wake once it returns, in creation order. A load
        // ends a frame in Unity, so what their Awake destroyed is gone before the next Start.
        private static void LoadScene(string name)
        {
            // This method itself destroys no objects of the previous scene; a Unity level load
            // destroys every object not kept with DontDestroyOnLoad.
            if (SceneLoader == null)
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded: no scene loader is set.");
                return;
            }
            _loadingScene = true;
            try
            {
                SceneLoader(name);
            }
            finally
            {
                _loadingScene = false;
            }
            MonoBehaviour[] woken = _pendingWake.ToArray();
            _pendingWake.Clear();
            foreach (MonoBehaviour mb in woken)
            {
                Wake(mb);
            }
            FlushDestroys();
        }

        internal static void WakeNew(MonoBehaviour[] created)
        {
            if (_loadingScene)
            {
                _pendingWake.AddRange(created);
                return;
            }
            foreach (MonoBehaviour mb in created)
            {
                Wake(mb);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!wasActive && go.activeInHierarchy && !go.isAsset)
            {
                foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    Wake(mb);
                }
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy || mb.gameObject.isAsset
                || (_loadingScene && _pendingWake.Contains(mb)))
            {
                return;
            }
            // Only Awake is called when a script wakes; Unity also calls OnEnable right after
            // Awake on an enabled script, and OnDisable before OnDestroy.
            mb.awoken = true;
            Call(mb, "Awake", null);
        }

        private static bool IsRunning(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.gameObject.isAsset;
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                _timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            }
            else if (!_pendingDestroy.Contains(obj))
            {
                _pendingDestroy.Add(obj);
            }
        }

        private static void FlushDestroys()
        {
            while (_pendingDestroy.Count > 0)
            {
                Object obj = _pendingDestroy[0];
                _pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                Transform[] all = go.transform.GetComponentsInChildren<Transform>(true);
                foreach (Transform t in all)
                {
                    foreach (Component c in t.gameObject.components.ToArray())
                    {
                        CallOnDestroy(c);
                    }
                }
                go.transform.SetParentRaw(null);
                foreach (Transform t in all)
                {
                    foreach (Component c in t.gameObject.components)
                    {
                        Remove(c);
                    }
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
            }
            else if (component != null)
            {
                CallOnDestroy(component);
                component.gameObject.components.Remove(component);
                Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void CallOnDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken && !mb.destroyed)
            {
                Call(mb, "OnDestroy", null);
            }
        }

        private static void Remove(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour)
            {
                scripts.Remove((MonoBehaviour)c);
            }
        }

        // The script method of that name (private ones and base classes' too), cached per type.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> cache;
            if (!_methods.TryGetValue(type, out cache))
            {
                cache = new Dictionary<string, MethodInfo>();
                _methods[type] = cache;
            }
            MethodInfo found;
            if (!cache.TryGetValue(name, out found))
            {
                for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                cache[name] = found;
            }
            return found;
        }

        private static void Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m != null)
            {
                Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        internal static void Call(MonoBehaviour mb, MethodInfo method, object[] args)
        {
            try
            {
                // A method that returns an IEnumerator only builds its enumerator here, so its
                // body never runs; Unity starts such a Start or message as a coroutine.
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
