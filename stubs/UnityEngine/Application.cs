// Stand-in for the Unity engine's Application and AsyncOperation: level loads go to the host's
// scene loader.
using System.IO;

namespace UnityEngine
{
    public class AsyncOperation
    {
    }

    public static class Application
    {
        private static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityEngine", "persistentData");
        private static string _loadedLevelName = "";

        public static string loadedLevelName
        {
            get { return _loadedLevelName; }
            internal set { _loadedLevelName = value; }
        }

        // Host side: settable, so tests can keep their saves apart.
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }

        // Set by Quit: the stand-in never ends the process.
        public static bool isQuitting { get; internal set; }

        public static void LoadLevelAdditive(string name)
        {
            EngineHost.QueueLoad(name, null);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            AsyncOperation operation = new AsyncOperation();
            EngineHost.QueueLoad(levelName, operation);
            return operation;
        }

        public static void Quit()
        {
            isQuitting = true;
            Debug.Log("Application quit requested.");
        }
    }
}
