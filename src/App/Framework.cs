using UnityEngine;

namespace App
{
    /// <summary>
    /// The persistent framework object: one GameObject kept across scene loads, holding the
    /// loading screen, whose frame drives the music playlist.
    /// </summary>
    public class Framework : MonoBehaviour
    {
        private static GameObject _frameworkObject;
        private static LoadingScreen _loadingScreen;

        /// <summary>
        /// Creates the framework object when there is none (or it was destroyed) and returns true;
        /// returns false when it already exists. The first scene to wake is therefore the one
        /// Unity opened directly.
        /// </summary>
        public static bool CreateFrameworkObject()
        {
            if (_frameworkObject != null)
            {
                return false;
            }

            _frameworkObject = new GameObject("Framework");
            DontDestroyOnLoad(_frameworkObject);
            _frameworkObject.AddComponent<Framework>();

            GameObject loadingObject = new GameObject("Loading Screen");
            loadingObject.transform.parent = _frameworkObject.transform;
            _loadingScreen = loadingObject.AddComponent<LoadingScreen>();

            GameObject nameObject = new GameObject("Bull Name");
            nameObject.transform.parent = loadingObject.transform;
            _loadingScreen.bullNameText = nameObject.AddComponent<TextMesh>();

            // The loading screen starts hidden until a screen change displays it.
            loadingObject.SetActive(false);
            return true;
        }

        /// <summary>
        /// Null (Unity null) until the framework object exists.
        /// </summary>
        public static LoadingScreen GetLoadingScreen()
        {
            return _loadingScreen;
        }

        void Update()
        {
            // Starts the next song when the current one ends.
            MusicManager.Update();
        }
    }
}
