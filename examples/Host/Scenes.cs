using UnityEngine;
using GALBEVIA.FrontEnd;

namespace Host
{
    /// <summary>
    /// Plays the part of Unity's scene files: builds each scene the game opens by name, with the
    /// objects and inspector fields its scripts look up. Layout is in pixels: the cameras are
    /// orthographic with size 360, so one world unit is one screen pixel on a 1280 x 720 screen.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Sets the engine's scene loader and registers the placeholder prefabs. Call it again
        /// after EngineHost.Reset, which clears both.
        /// </summary>
        public static void Install()
        {
            EngineHost.SceneLoader = Load;
            FrontEndPrefabs.Register();
            RideScenes.RegisterPrefabs();
        }

        static void Load(string name)
        {
            switch (name)
            {
                case "Main Menu":
                    FrontEndScenes.BuildMainMenu();
                    break;
                case "Event Select":
                    FrontEndScenes.BuildEventSelect();
                    break;
                case "Bull Select":
                    FrontEndScenes.BuildBullSelect();
                    break;
                case "Pro Shop":
                    FrontEndScenes.BuildProShop();
                    break;
                case "Bull Ride":
                case "HUD":
                case "Environment":
                    RideScenes.Build(name);
                    break;
                default:
                    Debug.LogError("[Host] No scene named '" + name + "'");
                    break;
            }
        }

        // Builders shared by the scene and prefab files.

        internal static GameObject Make(string name, Transform parent, float x, float y, float z = 0)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.parent = parent;
            }
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        internal static GameObject MakeSprite(string name, Transform parent, float x, float y, float z = 0)
        {
            GameObject go = Make(name, parent, x, y, z);
            go.AddComponent<SpriteRenderer>();
            return go;
        }

        /// <summary>
        /// Gives the object's sprite renderer a blank sprite of w x h world units.
        /// </summary>
        internal static void SetSpriteSize(GameObject go, float w, float h)
        {
            Sprite sprite = new Sprite();
            sprite.bounds = new Bounds(Vector3.zero, new Vector3(w, h, 0));
            go.GetComponent<SpriteRenderer>().sprite = sprite;
        }

        internal static TextMesh MakeText(string name, Transform parent, float x, float y, float z = 0)
        {
            return Make(name, parent, x, y, z).AddComponent<TextMesh>();
        }

        /// <summary>
        /// A sprite button with a box collider of w x h pixels centred on it.
        /// </summary>
        internal static Button MakeButton(string name, Transform parent, float x, float y, float w, float h, float z = 0)
        {
            GameObject go = MakeSprite(name, parent, x, y, z);
            go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
            return go.AddComponent<Button>();
        }

        /// <summary>
        /// The scene's orthographic camera at z -10, tagged MainCamera.
        /// </summary>
        internal static Camera MakeCamera(Transform parent, float x, float y)
        {
            GameObject go = Make("Main Camera", parent, x, y, -10);
            go.tag = "MainCamera";
            Camera cam = go.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 360;
            return cam;
        }
    }
}
