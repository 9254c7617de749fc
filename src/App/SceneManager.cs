/*
 * Drives a Unity scene stack made of one full screen at the bottom, overlays pushed above it, and
 * one sub screen kept off the stack, with each scene held as a root GameObject stored by name. The
 * public static calls forward to the singleton instance. While a change is in progress, the
 * _isBusy flag sends new requests into a FIFO command queue, and each finished change calls
 * Dequeue to run the next one. Showing a scene goes through IECommon and LoadScene. LoadScene
 * either reactivates a cached root or starts an additive level load, and the new root's
 * SceneScript later calls OnSceneAwake to hand its GameObject back through the static m_OnLoaded
 * callback. Closing runs OnHide and onDeactive on the scene's SceneScript, then deactivates the
 * root and destroys it unless the scene is cached.
 */
using System;
using System.Collections.Generic;
using Lib;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace App
{
    public sealed class SceneManager : Singleton<SceneManager>
    {
        #region Public Callbacks/Events

        /// <summary>
        /// CallBackDelegate receives the SceneScript found under a scene's root. The onActive and
        /// onDeactive callbacks of this type are stored on the SceneScript itself, so CloseScene
        /// can later invoke onDeactive from there.
        /// </summary>
        public delegate void CallBackDelegate(SceneScript ctrl);
        public delegate void NoParamCallback();
        public delegate void OnScreenStartChangeDelegate(string sceneName);
        public delegate void OnSubScreenStartChangeDelegate(string sceneName);
        public delegate void OnSceneActivatedDelegate(string sceneName);
        public delegate void OnFinishedLoadingDelegate();

        /// <summary>
        /// Callback set to receive screen change event
        /// </summary>
        public static OnScreenStartChangeDelegate onScreenStartChange;

        /// <summary>
        /// Callback set to receive subscreen change event
        /// </summary>
        public static OnSubScreenStartChangeDelegate onSubScreenStartChange;

        /// <summary>
        /// This event is triggered when a scene is activated.
        /// Use this event to sync objects that are reset when gameobject is disabled
        /// </summary>
        public static OnSceneActivatedDelegate onSceneActivated;

        /// <summary>
        /// Callback set to receive when any asynchronous loading of scene finished
        /// </summary>
        public static OnFinishedLoadingDelegate onFinishedLoading;

        #endregion
        /// <summary>
        /// One queued request: the arguments of a deferred Screen, SubScreen, Overlay, Close or
        /// Reset call, plus the kind that tells Dequeue which internal method gets them back. Close
        /// commands carry a null sceneName. Reset commands carry the bottom screen name at queuing
        /// time.
        /// </summary>
        private class SceneData
        {
            public SceneData(string sceneName, object data, CallBackDelegate onActive, CallBackDelegate onDeactive, SceneType type)
            {
                this.sceneName = sceneName;
                this.data = data;
                this.type = type;

                this.onActive = onActive;
                this.onDeactive = onDeactive;
            }

            public string sceneName { get; private set; }
            public object data { get; private set; }
            public SceneType type { get; private set; }
            public CallBackDelegate onActive { get; private set; }
            public CallBackDelegate onDeactive { get; private set; }
        }

        /// <summary>
        /// Signature of the static m_OnLoaded hook; it receives the name and root GameObject that a
        /// SceneScript reports from its Awake.
        /// </summary>
        private delegate void OnLoadedDelegate(string sceneName, GameObject root);
        /// <summary>
        /// Options read from an overlay's data object. With additive set, a request for an already
        /// visible overlay passes its data to that instance instead of waiting. With exclusive set,
        /// the overlay stays queued while two or more scenes are stacked. IsAdditiveOverlay and
        /// IsExclusiveOverlay honour these only when the data's runtime type is exactly this class.
        /// </summary>
        private class OverlayData
        {
            public OverlayData(object data = null, bool additive = false, bool exclusive = false)
            {
                this.data = data;
                this.additive = additive;
                this.exclusive = exclusive;
            }

            public object data { get; private set; }
            public bool additive { get; private set; }
            public bool exclusive { get; private set; }
        }

        /// <summary>
        /// Nothing creates or reads this type.
        /// </summary>
        private class CallbackData
        {
            public CallbackData(float timeOut, NoParamCallback callBack)
            {
                this.timeOut = timeOut;
                callback = callBack;
            }

            public float timeOut { get; private set; }
            public NoParamCallback callback { get; private set; }
        }

        /// <summary>
        /// Kind of a queued command; Dequeue uses it to pick the internal method, and SetByType
        /// receives it after a scene is shown.
        /// </summary>
        private enum SceneType
        {
            SCREEN,
            SUB_SCREEN,
            OVERLAY,
            CLOSE,
            RESET
        }

        /// <summary>
        /// Holds the single pending load callback. LoadLevelAdditive overwrites it before each
        /// load, and OnSceneAwake invokes it without clearing it.
        /// </summary>
        private static OnLoadedDelegate m_OnLoaded;

        #region Public Methods

        /// <summary>
        /// Displays a full resolution scene. This method destroys stack scenes and subscene.
        /// </summary>
        /// <param name="sceneName">Scene name.</param>
        /// <param name="data">data sent to scene</param>
        /// <param name="onActive">Callback invoked when scene is active.</param>
        /// <param name="onDeactive">Callback invoked when scene is unactive.</param>
        public static void Screen(
            string sceneName,
            object data = null,
            CallBackDelegate onActive = null,
            CallBackDelegate onDeactive = null
            )
        {
            instance.ScreenInternal(sceneName, data, onActive, onDeactive);
        }

        private void ScreenInternal(
            string sceneName,
            object data = null,
            CallBackDelegate onActive = null,
            CallBackDelegate onDeactive = null
            )
        {
            // A busy manager defers the request. It runs from Dequeue once the current change
            // finishes, in arrival order.
            if (_isBusy)
            {
                Enqueue(sceneName, data, onActive, onDeactive, SceneType.SCREEN);
                return;
            }

            // Set before anything is closed, so a scene requested from an OnHide or onDeactive
            // callback during the closes below is queued rather than started mid-change.
            _isBusy = true;

            // Pops every stacked scene, overlays first and the screen last. Each close follows the
            // scene's cache flag, so cached roots stay in _sceneDict deactivated and LoadScene
            // reactivates them if they are shown again.
            while (_sceneStack.Count > 0)
            {
                var sn = _sceneStack.Pop();

                CloseScene(sn);
            }

            // The sub screen is not on the stack, so it has to be closed separately.
            CloseSubScene();

            if (onScreenStartChange != null)
            {
                onScreenStartChange(sceneName);
            }

            // Continues through LoadScene; _isBusy stays set until IECommon's load callback runs.
            IEScreen(sceneName, data, onActive, onDeactive);
        }


        /// <summary>
        /// Bootstraps a  full resolution scene. Method destroys stack scenes and subscene
        /// Only called on bootstrap during game is booting up.
        /// </summary>
        /// <param name="sceneName">Scene name.</param>
        /// <param name="data">Data.</param>
        /// <param name="onActive">On active callback.</param>
        /// <param name="onDeactive">On deactive callback.</param>
        internal static void BootstrapScreen(
            string sceneName,
            GameObject sceneObject,
            object data = null,
            CallBackDelegate onActive = null,
            CallBackDelegate onDeactive = null
            )
        {
            instance.BootstrapScreenInternal(sceneName, sceneObject, data, onActive, onDeactive);
        }

        private void BootstrapScreenInternal(
            string sceneName,
            GameObject sceneObject,
            object data = null,
            CallBackDelegate onActive = null,
            CallBackDelegate onDeactive = null
            )
        {
            // Registers the root that is already in the loaded level instead of loading one. The
            // indexer is used, so an existing entry under the same name is replaced rather than
            // throwing.
            _sceneDict[sceneName] = sceneObject;
            _sceneStack.Push(sceneName);

            // Follows the same activation order as IECommon's load callback: store the callbacks,
            // call onActive, then OnData, then OnShow. Unlike IECommon, it sends no OnFocusLost
            // and does not call Dequeue.
            var obj = _sceneDict[sceneName];
            var ctrl = obj.GetComponentInChildren<SceneScript>();

            if (ctrl != null)
            {
                ctrl.onActive = onActive;
                ctrl.onDeactive = onDeactive;

                if (ctrl.onActive != null)
                {
                    ctrl.onActive(ctrl);
                }

                ctrl.OnData(data);
            }

            if (ctrl != null)
            {
                ctrl.OnShow();
            }
            
            _isBusy = false;
            SetByType(sceneName, SceneType.SCREEN);

            if (onSceneActivated != null)
            {
                onSceneActivated(sceneName);
            }
        }

        /// <summary>
        /// Reset this instance. All scenes will be destroyed.
        /// </summary>
        public static void Reset(
            object data = null,
            CallBackDelegate onActive = null,
            CallBackDelegate onDeactive = null
            )
        {
            instance.ResetInternal(data, onActive, onDeactive);
        }

        private void ResetInternal(
            object data = null,
            CallBackDelegate onActive = null,
            CallBackDelegate onDeactive = null
            )
        {
            // StackBottom returns null for an empty stack; in that case the reset does nothing and
            // is not queued either.
            var screenName = StackBottom();

            if (!string.IsNullOrEmpty(screenName))
            {
                if (_isBusy)
                {
                    // When Dequeue later runs this RESET, ResetInternal reads the stack bottom
                    // again rather than using the stored name. The stored name does still make
                    // IsSceneInCommandQueue match it.
                    Enqueue(screenName, data, onActive, onDeactive, SceneType.RESET);
                    return;
                }

                _isBusy = true;

                while (_sceneStack.Count > 0)
                {
                    var sn = _sceneStack.Pop();
                    // Only the last pop, the bottom screen, is force-destroyed, so it is rebuilt
                    // from a fresh load; overlays above it follow their own cache flag. Example:
                    // stack Home, Shop, Popup pops Popup and Shop normally, then Home with
                    // isForceDestroy true because the count is now zero.
                    CloseScene(sn, _sceneStack.Count == 0);
                }

                CloseSubScene();

                // Unlike ScreenInternal, no onScreenStartChange event is raised before reloading.
                IEScreen(screenName, data, onActive, onDeactive);
            }
        }

        /// <summary>
        /// Displays a subscene.
        /// </summary>
        /// <param name="sceneName">Scene name.</param>
        /// <param name="data">data sent to scene</param>
        /// <param name="onActive">Callback invoked when scene is active.</param>
        /// <param name="onDeactive">Callback invoked when scene is unactive.</param>
        public static void SubScreen(
            string sceneName,
            object data = null,
            CallBackDelegate onActive = null,
            CallBackDelegate onDeactive = null
            )
        {
            instance.SubScreenInternal(sceneName, data, onActive, onDeactive);
        }

        private void SubScreenInternal(
            string sceneName,
            object data = null,
            CallBackDelegate onActive = null,
            CallBackDelegate onDeactive = null
            )
        {
            if (_isBusy)
            {
                Enqueue(sceneName, data, onActive, onDeactive, SceneType.SUB_SCREEN);
                return;
            }

            // Requesting the sub screen that is already shown only advances the queue. The check
            // uses a culture-sensitive, case-sensitive compare against the root GameObject's name,
            // so that name has to equal the scene name used to load it.
            if (_currentSubScene != null && string.Compare(sceneName, _currentSubScene.name) == 0)
            {
                Dequeue();
                return;
            }

            CloseSubScene();

            _isBusy = true;

            if (onSubScreenStartChange != null)
            {
                onSubScreenStartChange(sceneName);
            }

            // Loads without pushing onto the stack. SetByType records the root in _currentSubScene
            // once it is shown.
            IESubScreen(sceneName, data, onActive, onDeactive);
        }


        /// <summary>
        /// Overlay the specified sceneName.
        /// </summary>
        /// <param name="sceneName">Scene name.</param>
        /// <param name="data">data sent to scene</param>
        /// <param name="onActive">Callback invoked when scene is active.</param>
        /// <param name="onDeactive">Callback invoked when scene is unactive.</param>
        public static void Overlay(
            string sceneName,
            object data = null,
            CallBackDelegate onActive = null,
            CallBackDelegate onDeactive = null
        )
        {
            instance.OverlayInternal(sceneName, data, onActive, onDeactive);
        }

        private void OverlayInternal(
            string sceneName,
            object data = null,
            CallBackDelegate onActive = null,
            CallBackDelegate onDeactive = null
        )
        {
            if (_isBusy)
            {
                Enqueue(sceneName, data, onActive, onDeactive, SceneType.OVERLAY);
                return;
            }

            // An overlay whose name is already anywhere on the stack, the bottom screen included,
            // is not loaded a second time.
            if (IsOverlayVisible(sceneName))
            {
                // Additive data goes to the existing instance through OnDataAdded. The queue
                // advances at once, since nothing was loaded and _isBusy was never set.
                if (IsAdditiveOverlay(data))
                {
                    var obj = _sceneDict[sceneName];
                    var ctrl = obj.GetComponentInChildren<SceneScript>();

                    if (ctrl != null)
                    {
                        ctrl.OnDataAdded(data);
                    }

                    Dequeue();
                }
                else
                {
                    // A non-additive repeat waits in the queue while the manager stays idle. It is
                    // retried only when another command finishes and calls Dequeue, which keeps it
                    // at the head until that overlay closes.
                    Enqueue(sceneName, data, onActive, onDeactive, SceneType.OVERLAY);
                }

                return;
            }

            // An exclusive overlay is shown only while at most one scene, the screen, is stacked.
            // Example: stack Home has count 1 and allows it; stack Home, Popup has count 2 and
            // queues it.
            if (IsExclusiveOverlay(data) && _sceneStack.Count >= 2)
            {
                Enqueue(sceneName, data, onActive, onDeactive, SceneType.OVERLAY);
                return;
            }

            _isBusy = true;
            // IEOverlay sends OnFocusLost to the current top scene before pushing the overlay
            // above it.
            IEOverlay(sceneName, data, onActive, onDeactive);
        }



        /// <summary>
        /// Closes any subscene currently active.
        /// </summary>
        public static void CloseSubScene()
        {
            // Closes by the root GameObject's name, so that name must be the _sceneDict key. The
            // field is then cleared even if the cached root stays in _sceneDict.
            if (instance._currentSubScene != null)
            {
                instance.CloseScene(instance._currentSubScene.name);
                instance._currentSubScene = null;
            }
        }

        /// <summary>
        /// Close this instance.
        /// </summary>
        public static void Close()
        {
            if (instance._isBusy)
            {
                // Close commands carry no scene name. IsSceneInCommandQueue(null) matches them,
                // because string.Compare treats two nulls as equal.
                instance.Enqueue(null, null, null, null, SceneType.CLOSE);
                return;
            }

            instance._isBusy = true;
            // IEClose runs synchronously and clears _isBusy on each of its return paths.
            instance.IEClose();
        }


        /// <summary>
        /// determines if the specified scene is in the stack of active scenes.
        /// </summary>
        /// <returns>true</returns>
        /// <c>false</c>
        /// <param name="sceneName">Scene name.</param>
        public static bool IsSceneActive(string sceneName)
        {
            // Needs the name in _sceneDict and the root active in the hierarchy. So a cached but
            // deactivated scene reports false, while the shown sub screen, which is never stacked,
            // reports true.
            if (!instance._sceneDict.ContainsKey(sceneName))
            {
                return false;
            }

            var obj = instance._sceneDict[sceneName];

            return obj.activeInHierarchy;
        }


        /// <summary>
        /// determines if the specified scene is in the command queue
        /// </summary>
        /// <returns>true</returns>c>
        /// <c>false</c>.
        /// <param name="sceneName">Scene name.</param>
        public static bool IsSceneInCommandQueue(string sceneName)
        {
            foreach (var item in instance._commandQueue)
            {
                // Linear scan of the queued commands in FIFO order, using a culture-sensitive
                // compare.
                if (string.Compare(sceneName, item.sceneName) == 0)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// determines if the specified scene is in the stack of loaded scenes.
        /// </summary>
        /// <returns>true</returns>c>
        /// <c>false</c>.
        /// <param name="sceneName">Scene name.</param>
        public static bool IsSceneInStack(string sceneName)
        {
            // Checks only stacked names. The sub screen is never pushed, so it is not found here.
            return instance._sceneStack.Contains(sceneName);
        }


        /// <summary>
        /// determines if the specified scene is in the stack or in the command queue
        /// </summary>
        /// <returns>true</returns>c>
        /// <c>false</c>.
        /// <param name="sceneName">Scene name.</param>
        public static bool IsSceneActiveOrInQueue(string sceneName)
        {
            // Combines the active check, not the stack check, with the queue scan, so a shown sub
            // screen counts.
            return IsSceneActive(sceneName) ||
                IsSceneInCommandQueue(sceneName);
        }

        /// <summary>
        /// Is the finished loading.
        /// </summary>
        public static bool isFinishedLoading
        {
            get
            {
                // True only when no change is running and nothing is waiting, including overlays
                // parked in the queue while the manager is idle.
                return !instance._isBusy && instance._commandQueue.Count == 0;
            }
        }

        #endregion

        #region Private Methods

        private void OnLock(GameObject scene)
        {
            // Passing true includes SceneScripts on inactive children, so every controller under
            // the root is reached.
            var ctrls = scene.GetComponentsInChildren<SceneScript>(true);

            foreach (var item in ctrls)
            {
                item.OnLock();
            }
        }

        private void OnUnlock(GameObject scene)
        {
            var ctrls = scene.GetComponentsInChildren<SceneScript>(true);

            foreach (var item in ctrls)
            {
                item.OnUnlock();
            }
        }

        private void OnSceneLoad(GameObject scene)
        {
        }

        private void OnSceneUnload(GameObject scene)
        {
        }

        /// <summary>
        /// A name already in _sceneDict is a cached root: it is reactivated and onLoaded runs
        /// synchronously inside the caller. Otherwise the level is loaded and onLoaded runs later,
        /// from OnSceneAwake.
        /// </summary>
        private void LoadScene(string sceneName, NoParamCallback onLoaded)
        {
            if (_sceneDict.ContainsKey(sceneName))
            {
                ActivateScene(sceneName);

                onLoaded();
            }
            else
            {
                // The callback registers the root under the name the SceneScript reports, which is
                // its GameObject name. IECommon then reads _sceneDict with the requested name, so
                // the two must match.
                LoadLevelAdditive(
                    sceneName, useAsyncLoad,
                    (rootSceneName, root) =>
                    {
                        // m_OnLoaded stays set after use, so a later SceneScript awake invokes it
                        // again. This guard stops an already registered name from reaching
                        // Dictionary.Add, which throws on a duplicate key, and stops onLoaded from
                        // running for it.
                        if (_sceneDict.ContainsKey(rootSceneName))
                        {
                            return;
                        }

                        _sceneDict.Add(rootSceneName, root);

                        OnSceneLoad(root);

                        onLoaded();
                    });
            }
        }

        /// <summary>
        /// Loads the level additive.
        /// </summary>
        /// <param name="sceneName">Scene name.</param>
        /// <param name="isAsync">If set to <c>true</c> is async.</param>
        /// <param name="onLoaded">On loaded.</param>
        private static void LoadLevelAdditive(string sceneName, bool isAsync = false, OnLoadedDelegate onLoaded = null)
        {
            // Stored before the load starts so that the new root's Awake finds it.
            m_OnLoaded = onLoaded;

            if (!isAsync)
            {
                UnityEngine.Application.LoadLevelAdditive(sceneName);
            }
            else
            {
                UnityEngine.Application.LoadLevelAdditiveAsync(sceneName);
            }
        }

        /// <summary>
        /// Called when scene is awake. Done by root object of the scene.
        /// </summary>
        /// <param name="sceneName">Scene name.</param>
        /// <param name="root">root object</param>
        internal static void OnSceneAwake(string sceneName, GameObject root)
        {
            // Runs on every SceneScript awake, the bootstrap one included, before the pending
            // callback.
            Resources.UnloadUnusedAssets();

            // Null until the first LoadLevelAdditive, so during the bootstrap scene's awake only
            // the asset unload happens.
            if (m_OnLoaded != null)
            {
                m_OnLoaded(sceneName, root);
            }

            // Checked after m_OnLoaded, whose callback clears _isBusy and calls Dequeue. If
            // Dequeue started another command, the event is withheld until a later awake finds
            // nothing running or queued. A cached scene reactivated by LoadScene never passes
            // through here, so it raises no onFinishedLoading.
            if (isFinishedLoading && onFinishedLoading != null)
            {
                onFinishedLoading();
            }
        }

        private void ActivateScene(string sceneName)
        {
            var obj = _sceneDict[sceneName];
            obj.SetActive(true);
        }

        private void DeactivateOrDestroy(string sn, bool forceDestroy = false)
        {
            // Defaults to cached, so a root without a SceneScript is only deactivated and kept.
            // SceneScript.Awake sets cache to false, so a scene is destroyed on close unless a
            // subclass sets cache back afterwards.
            var isCache = true;

            var obj = _sceneDict[sn];
            var ctrl = obj.GetComponentInChildren<SceneScript>();

            // Deactivated before the destroy decision, so the root is hidden at once even though
            // Object.Destroy takes effect later in the frame.
            obj.SetActive(false);

            if (ctrl != null)
            {
                isCache = ctrl.cache;
            }

            if (!isCache || forceDestroy)
            {
                // Removed from _sceneDict so that the next request for this name loads the level
                // again.
                _sceneDict.Remove(sn);

                OnSceneUnload(obj);

                Object.Destroy(obj);
            }
        }

        private void CloseScene(string sceneName, bool isForceDestroy = false)
        {
            // Throws KeyNotFoundException for a name not in _sceneDict. The scene first sees
            // OnHide, then its stored onDeactive callback, and only then is deactivated or
            // destroyed.
            var obj = _sceneDict[sceneName];
            var ctrl = obj.GetComponentInChildren<SceneScript>();

            if (ctrl != null)
            {
                ctrl.OnHide();
            }

            if (ctrl != null && ctrl.onDeactive != null)
            {
                ctrl.onDeactive(ctrl);
            }

            DeactivateOrDestroy(sceneName, isForceDestroy);
        }

        private void LockTopScene()
        {
            if (_sceneStack.Count == 0)
            {
                return;
            }

            // Calls OnLock on every SceneScript under the top root, which sets their locked flag.
            var obj = _sceneDict[_sceneStack.Peek()];

            OnLock(obj);
        }

        private void UnlockTopScene()
        {
            if (_sceneStack.Count == 0)
            {
                return;
            }

            // A top name with no root in _sceneDict leaves nothing to unlock.
            if (!_sceneDict.ContainsKey(_sceneStack.Peek()))
            {
                return;
            }

            var obj = _sceneDict[_sceneStack.Peek()];

            OnUnlock(obj);
        }

        private string StackBottom()
        {
            // A Stack is enumerated from top to bottom, so the last name visited is the bottom
            // one, the full screen. Example: pushes Home, Shop, Popup are visited as Popup, Shop,
            // Home, returning Home; an empty stack returns null.
            string name = null;

            foreach (var sceneName in _sceneStack)
            {
                name = sceneName;
            }

            return name;
        }

        private string StackTop()
        {
            if (_sceneStack.Count == 0)
            {
                return null;
            }

            return _sceneStack.Peek();
        }

        private bool IsScreenActive(string sceneName)
        {
            // True only when sceneName equals the bottom entry; an empty stack gives false.
            var scene = StackBottom();

            if (string.IsNullOrEmpty(scene))
            {
                return false;
            }

            if (string.Compare(scene, sceneName) == 0)
            {
                return true;
            }

            return false;
        }

        private bool IsOverlayVisible(string sn)
        {
            // Searches the whole stack, so the bottom screen's name also counts as a visible
            // overlay.
            foreach (var sceneName in _sceneStack)
            {
                if (string.Compare(sceneName, sn) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        private void IECommon(
            string sn,
            int i,
            object data,
            CallBackDelegate onActive,
            CallBackDelegate onDeactive,
            SceneType type,
            bool isInStack = true)
        {
            // Passes the same value as both the integer and the float argument.
            IECommon(sn, i, i, data, onActive, onDeactive, type, isInStack);
        }

        private void IECommon(
            string sn,
            int ip,
            float ic,
            object data,
            CallBackDelegate onActive,
            CallBackDelegate onDeactive,
            SceneType type,
            bool isInStack = true)
        {
            // The current top loses focus before the load starts. Sub screens pass isInStack false
            // and leave the top's focus alone.
            if (isInStack && _sceneStack.Count > 0)
            {
                var scene = _sceneStack.Peek();
                var obj = _sceneDict[scene];
                var ctrl = obj.GetComponentInChildren<SceneScript>();

                if (ctrl != null)
                {
                    ctrl.OnFocusLost();
                }
            }

            LoadScene(sn, delegate
            {
                // Pushed only once the root is registered, so a name enters the stack only after
                // its _sceneDict entry exists.
                if (isInStack)
                {
                    _sceneStack.Push(sn);
                }

                var obj = _sceneDict[sn];
                var ctrl = obj.GetComponentInChildren<SceneScript>();

                if (ctrl != null)
                {
                    // The callbacks are overwritten on every show, so a cached scene reshown
                    // without callbacks keeps none from its previous showing. The scene sees
                    // onActive, then OnData, then OnShow.
                    ctrl.onActive = onActive;
                    ctrl.onDeactive = onDeactive;

                    if (ctrl.onActive != null)
                    {
                        ctrl.onActive(ctrl);
                    }

                    ctrl.OnData(data);
                }

                if (ctrl != null)
                {
                    ctrl.OnShow();
                }

                // Cleared before onSceneActivated and Dequeue, so a scene requested from
                // onSceneActivated starts immediately, ahead of anything still queued.
                _isBusy = false;
                SetByType(sn, type);

                if (onSceneActivated != null)
                {
                    onSceneActivated(sn);
                }

                Dequeue();
            });
        }

        private void IEScreen(
            string sn,
            object data,
            CallBackDelegate onActive,
            CallBackDelegate onDeactive
            )
        {
            IECommon(sn, 0, data, onActive, onDeactive, SceneType.SCREEN);
        }

        private void IEOverlay(
            string sn,
            object data,
            CallBackDelegate onActive,
            CallBackDelegate onDeactive
            )
        {
            IECommon(sn, _sceneStack.Count, data, onActive, onDeactive, SceneType.OVERLAY);
        }

        private void IESubScreen(
            string sn,
            object data,
            CallBackDelegate onActive,
            CallBackDelegate onDeactive
            )
        {
            // The only caller passing isInStack false, so the sub screen is loaded and shown
            // without touching the stack.
            IECommon(sn, -2, 0.3f, data, onActive, onDeactive, SceneType.SUB_SCREEN, false);
        }

        private void IEClose()
        {
            // An empty stack only clears _isBusy and returns without advancing the queue.
            if (_sceneStack.Count == 0)
            {
                _isBusy = false;
                return;
            }

            // Closing the last remaining scene quits the application instead; Application.Quit is
            // ignored in the Unity editor.
            if (_sceneStack.Count == 1)
            {
                _isBusy = false;
                Debug.Log("Application.Quit");
                UnityEngine.Application.Quit();
                return;
            }

            // CloseScene runs before the pop, so the name is still on top while OnHide and
            // onDeactive execute.
            var sn = _sceneStack.Peek();
            CloseScene(sn);
            _sceneStack.Pop();

            // Count was at least two before the pop, so one scene remains to regain focus and to
            // be announced through onSceneActivated.
            if (_sceneStack.Count > 0)
            {
                var topSceneName = _sceneStack.Peek();
                var obj = _sceneDict[topSceneName];
                var ctrl = obj.GetComponentInChildren<SceneScript>();

                if (ctrl != null)
                {
                    ctrl.OnFocusGained();
                }
            }

            _isBusy = false;

            if (_sceneStack.Count > 0)
            {
                var topSceneName = _sceneStack.Peek();

                if (onSceneActivated != null)
                {
                    onSceneActivated(topSceneName);
                }
            }

            // Dequeue runs last, so the next command sees the reduced stack; for example, an
            // exclusive overlay waiting for the count to drop below two can now proceed.
            Dequeue();
        }

        private void SetByType(string sn, SceneType type)
        {
            // Only SUB_SCREEN changes state here: it records the root so that CloseSubScene and
            // SubScreenInternal can find the current sub screen.
            switch (type)
            {
                case SceneType.SCREEN:
                {
                    break;
                }

                case SceneType.SUB_SCREEN:
                {
                    _currentSubScene = _sceneDict[sn];
                    break;
                }

                case SceneType.OVERLAY:
                {
                    break;
                }

                case SceneType.CLOSE:
                {
                    break;
                }

                case SceneType.RESET:
                {
                    break;
                }

                default:
                    break;
            }
        }

        private void Enqueue(
            string sceneName,
            object data,
            CallBackDelegate onActive,
            CallBackDelegate onDeactive,
            SceneType type
            )
        {
            // FIFO: commands run in arrival order, except that a blocked overlay at the head holds
            // back every later one.
            _commandQueue.Enqueue(new SceneData(sceneName, data, onActive, onDeactive, type));
        }

        private void Dequeue()
        {
            if (_commandQueue.Count == 0)
            {
                return;
            }

            // Peeked rather than dequeued, so a blocked overlay stays at the head and the next
            // Dequeue retries it.
            var cmd = _commandQueue.Peek();

            if (cmd.type == SceneType.OVERLAY)
            {
                // The same two checks that OverlayInternal makes. Running the overlay while either
                // holds would only requeue it at the tail.
                if (IsOverlayVisible(cmd.sceneName) && !IsAdditiveOverlay(cmd.data))
                {
                    Debug.Log("Wait Close: Close current overlay to do next command");
                    return;
                }

                if (IsExclusiveOverlay(cmd.data) && _sceneStack.Count >= 2)
                {
                    return;
                }
            }

            // Dispatches through the internal methods, which repeat their own busy and duplicate
            // checks.
            cmd = _commandQueue.Dequeue();

            switch (cmd.type)
            {
                case SceneType.SCREEN:
                {
                    ScreenInternal(cmd.sceneName, cmd.data, cmd.onActive, cmd.onDeactive);
                    break;
                }

                case SceneType.SUB_SCREEN:
                {
                    SubScreenInternal(cmd.sceneName, cmd.data, cmd.onActive, cmd.onDeactive);
                    break;
                }

                case SceneType.OVERLAY:
                {
                    OverlayInternal(cmd.sceneName, cmd.data, cmd.onActive, cmd.onDeactive);
                    break;
                }

                case SceneType.CLOSE:
                {
                    // Re-enters the public Close, which sets _isBusy and runs IEClose.
                    Close();
                    break;
                }

                case SceneType.RESET:
                {
                    ResetInternal(cmd.data, cmd.onActive, cmd.onDeactive);
                    break;
                }
            }
        }

        private bool IsAdditiveOverlay(object data)
        {
            if (data != null)
            {
                // Exact type comparison: a subclass of OverlayData does not match, and any other
                // data yields false.
                if (data.GetType() == typeof (OverlayData))
                {
                    var overlayData = (OverlayData) data;

                    if (overlayData != null)
                    {
                        return overlayData.additive;
                    }
                }
            }

            return false;
        }

        private bool IsExclusiveOverlay(object data)
        {
            if (data != null)
            {
                if (data.GetType() == typeof (OverlayData))
                {
                    var overlayData = (OverlayData) data;

                    if (overlayData != null)
                    {
                        return overlayData.exclusive;
                    }
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Scene names, with the full screen at the bottom and overlays above it; the sub screen is
        /// never pushed.
        /// </summary>
        readonly Stack<string> _sceneStack = new Stack<string>();
        readonly Queue<SceneData> _commandQueue = new Queue<SceneData>();
        /// <summary>
        /// Roots by name for every loaded scene, shown or cached and deactivated. A name stays here
        /// until its root is destroyed.
        /// </summary>
        readonly Dictionary<string, GameObject> _sceneDict = new Dictionary<string, GameObject>();
        /// <summary>
        /// Root of the shown sub screen, or null when none is shown.
        /// </summary>
        GameObject _currentSubScene;
        /// <summary>
        /// Set while a scene change runs; public requests made while it is set go to _commandQueue.
        /// </summary>
        bool _isBusy;

        public SceneManager()
        {
            // Asynchronous loading is always used.
            useAsyncLoad = true;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="App.SceneManager"/> uses
        /// async loading.
        /// </summary>
        /// <value><c>true</c> if use async load; otherwise, <c>false</c>.</value>
        public static bool useAsyncLoad { get; private set; }
    }
}
