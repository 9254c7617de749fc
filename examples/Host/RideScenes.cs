using UnityEngine;
using App;

namespace Host
{
    /// <summary>
    /// The ride scenes ("Bull Ride", "HUD", "Environment") and their prefabs. Placeholder until
    /// the ride scenes are written: each scene is a bare root with a plain SceneScript.
    /// </summary>
    public static class RideScenes
    {
        public static void Build(string name)
        {
            Scenes.Make(name, null, 0, 0).AddComponent<SceneScript>();
        }

        public static void RegisterPrefabs()
        {
        }
    }
}
