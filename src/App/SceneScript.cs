using Lib;
using UnityEngine;

namespace App
{
    /// <summary>
    /// Base class for the controller at a scene's root. SceneManager finds it with
    /// GetComponentInChildren and sends it lifecycle calls. Subclasses override the virtual hooks.
    /// </summary>
    public class SceneScript : MonoBehaviour
    {
        public SceneManager.CallBackDelegate onActive;
        public SceneManager.CallBackDelegate onDeactive;

        /// <summary>
        /// Determine if this scene will cached.
        /// if set to false the scene will be destroyed if this scene is closed,
        /// otherwise it will just deacticated and activated is showned again.
        /// This is not automatic, but is based on above scenario.
        /// </summary>
        public bool cache { get; protected set; }

        /// <summary>
        /// determine if scene is locked, a locked scene will not response to scene manager.
        /// it can still respond to key back
        /// </summary>
        public bool locked { get; private set; }

        /// <summary>
        /// Unity calls this from the editor when the component is added or reset. It copies the
        /// current global render settings into the fields below, so each scene can store its own
        /// lighting and fog.
        /// </summary>
        void Reset()
        {
            ambientLight = RenderSettings.ambientLight;
            flareFadeSpeed = RenderSettings.flareFadeSpeed;
            flareStrength = RenderSettings.flareStrength;
            fog = RenderSettings.fog;
            fogColor = RenderSettings.fogColor;
            fogDensity = RenderSettings.fogDensity;
            fogEndDistance = RenderSettings.fogEndDistance;
            fogMode = RenderSettings.fogMode;
            fogStartDistance = RenderSettings.fogStartDistance;
            haloStrength = RenderSettings.haloStrength;
            skybox = RenderSettings.skybox;
        }

        public virtual void Awake()
        {
            // When the framework object is being created now, this scene was opened directly by
            // Unity. It is then registered as the root screen, with the loaded level's name,
            // rather than through LoadScene.
            if (Framework.CreateFrameworkObject())
            {
                SceneManager.BootstrapScreen(
                    Application.loadedLevelName,
                    gameObject);
            }

            // This resets cache to false on every awake. A subclass that wants caching has to set
            // it after calling base.Awake.
            cache = false;

            // The object name is used as the scene key, so the root object must be named after the
            // scene that SceneManager requested.
            SceneManager.OnSceneAwake(gameObject.name, gameObject);

            // Render settings are global, so the scene that woke most recently wins. Showing a
            // cached scene again does not reapply its settings.
            ApplyRenderSettings();
        }

        void ApplyRenderSettings()
        {
            RenderSettings.ambientLight = ambientLight;
            RenderSettings.flareFadeSpeed = flareFadeSpeed;
            RenderSettings.flareStrength = flareStrength;
            RenderSettings.fog = fog;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogEndDistance = fogEndDistance;
            RenderSettings.fogMode = fogMode;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.haloStrength = haloStrength;
            RenderSettings.skybox = skybox;
        }

        /// <summary>
        /// <para>START OF REQUIRED SECTION.</para> 
        /// 
        /// <para>manually insert RenderSettings parameters when the scene changed.</para>
        /// <para>you may reset the values to default first to get an updated list of params</para>
        /// <para>just click on the 3 dots inside a sceneScript</para>
        /// 
        /// </summary>
        public Color ambientLight;
        public float flareFadeSpeed;
        public float flareStrength;
        public bool fog;
        public Color fogColor;
        public float fogDensity;
        public float fogEndDistance;
        public FogMode fogMode;
        public float fogStartDistance;
        public float haloStrength;
        public Material skybox;

        /// <summary>
        /// <para>END OF REQUIRED SECTION</para>
        /// </summary>




        /// <summary>
        /// Called when scene receives data.
        /// Override this function to get the behaviour.
        /// You must call super first to make it work.
        /// </summary>
        public virtual void OnData(object data)
        {
        }


        /// <summary>
        /// callback when scene shows
        /// </summary>
        public virtual void OnShow()
        {

        }


        /// <summary>
        /// callback when scene hides
        /// </summary>
        public virtual void OnHide()
        {
        }


        /// <summary>
        /// callback when scene gained focus
        /// </summary>
        public virtual void OnFocusGained()
        {

        }


        /// <summary>
        /// callback when scene losed focus
        /// </summary>
        public virtual void OnFocusLost()
        {

        }


        /// <summary>
        /// callback when scene is locked
        /// </summary>
        public virtual void OnLock()
        {
            // An override must call the base method, or the locked flag will no longer track
            // state.
            locked = true;
        }


        /// <summary>
        /// callback when scene is unlocked
        /// </summary>
        public virtual void OnUnlock()
        {
            locked = false;
        }


        /// <summary>
        /// callback when scene received OnKeyBack call.
        /// override this method to check for back button in overlays
        /// </summary>
        public virtual void OnKeyBack()
        {
                // Back always goes through the queue-aware Close. On the last stacked scene, it
                // quits the application.
                SceneManager.Close();
        }


        /// <summary>
        /// Called instead of a reload when an additive overlay request targets an overlay that is
        /// already visible.
        /// </summary>
        public virtual void OnDataAdded(object data)
        {

        }
    }

}
