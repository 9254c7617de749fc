// Stand-in for the Unity engine's built-in components and art assets: plain holders of what the
// scripts set and read (no rendering, no physics), plus Camera and Physics2D.Raycast.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        internal Renderer owner;

        public Color color { get; set; }
        public Vector2 mainTextureScale { get; set; }

        internal Material()
        {
            color = Color.white;
            mainTextureScale = new Vector2(1f, 1f);
        }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            color = source.color;
            mainTextureScale = source.mainTextureScale;
        }
    }

    public class Sprite : Object
    {
        // Host side: the sprite's size in world units at scale 1 (Unity's is read-only).
        public Bounds bounds { get; set; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly Dictionary<string, Clip> clips = new Dictionary<string, Clip>();

        // Host side: the clip a state plays (its length, the state that follows it and one event
        // sent by message name at eventTime). States without a clip hold until the next Play.
        public void AddClip(string state, float length, string nextState, string eventName, float eventTime)
        {
            Clip clip = new Clip();
            clip.length = length;
            clip.nextState = nextState;
            clip.eventName = eventName;
            clip.eventTime = eventTime;
            clips[state] = clip;
        }

        internal class Clip
        {
            public float length;
            public string nextState;
            public string eventName;
            public float eventTime;
        }
    }

    public class Renderer : Component
    {
        private Material _material;

        public Renderer()
        {
            enabled = true;
            sortingLayerName = "Default";
        }

        public bool enabled { get; set; }
        public string sortingLayerName { get; set; }
        public int sortingOrder { get; set; }

        // As in Unity, the first use gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (_material == null || _material.owner != this)
                {
                    _material = _material != null ? new Material(_material) : new Material();
                    _material.owner = this;
                }
                return _material;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public SpriteRenderer()
        {
            color = Color.white;
        }

        public Sprite sprite { get; set; }
        public Color color { get; set; }

        public Bounds bounds
        {
            get
            {
                // The box is centred on the transform's position and ignores rotation and the
                // sprite's own centre offset in this stub; Unity's renderer bounds are the world
                // box around the placed, rotated sprite.
                Vector3 size = sprite != null ? Vector3.Scale(sprite.bounds.size, transform.lossyScale) : Vector3.zero;
                return new Bounds(transform.position, new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), System.Math.Abs(size.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public TextMesh()
        {
            text = "";
        }

        public string text { get; set; }
    }

    public class GUIText : Behaviour
    {
        private Material _material;

        public string text { get; set; }
        public Material material { get { return _material ?? (_material = new Material()); } }
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public ParticleSystem()
        {
            enableEmission = true;
        }

        public bool enableEmission { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public bool IsName(string name)
        {
            return this.name == name;
        }
    }

    // The state last played runs for its clip's length in the controller, advanced by the engine
    // each frame between Update and LateUpdate; then the controller's next state follows.
    public class Animator : Behaviour
    {
        private string _state = "";
        private float _time;

        public Animator()
        {
            speed = 1f;
        }

        public float speed { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // The layer and normalizedTime are ignored and the state always starts at time zero in
            // this stub; Unity starts it at the given normalized time.
            _state = stateName;
            _time = 0f;
        }

        internal void Advance(float deltaTime)
        {
            RuntimeAnimatorController.Clip clip;
            if (runtimeAnimatorController == null || !runtimeAnimatorController.clips.TryGetValue(_state, out clip))
            {
                return;
            }
            float from = _time;
            _time += deltaTime * speed;
            if (clip.eventName != null && from < clip.eventTime && clip.eventTime <= _time)
            {
                gameObject.SendMessage(clip.eventName);
            }
            if (_time >= clip.length)
            {
                _state = clip.nextState;
                _time = 0f;
            }
        }

        /// <summary>
        /// Empty in this stub; in Unity a trigger parameter is set that can drive the controller's
        /// transitions.
        /// </summary>
        public void SetTrigger(string name)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.name = _state;
            return info;
        }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Empty in this stub; Unity stops every animation this component is playing.
        /// </summary>
        public void Stop()
        {
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Velocity is only stored in this stub and nothing moves the body by it, unlike Unity's
        /// physics step.
        /// </summary>
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
        }

        public void MovePosition(Vector3 position)
        {
            // The transform moves at once in this stub; Unity applies MovePosition and
            // MoveRotation during the next physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }
    }

    public struct JointLimits
    {
        public float min;
        public float max;
    }

    public class Joint : Component
    {
        public Joint()
        {
            breakTorque = float.PositiveInfinity;
        }

        public Rigidbody connectedBody { get; set; }
        public float breakTorque { get; set; }
    }

    public class HingeJoint : Joint
    {
        public bool useSpring { get; set; }
    }

    public class Collider : Component
    {
        public Collider()
        {
            enabled = true;
        }

        public bool enabled { get; set; }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public BoxCollider2D()
        {
            size = new Vector2(1f, 1f);
        }

        public Vector2 size { get; set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        // The enabled box collider on an active scene object whose world box holds the point:
        // the nearest to the camera (lowest z), then the one created last. The direction is not
        // used; the scripts cast with a zero direction.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            BoxCollider2D best = null;
            foreach (GameObject go in EngineHost.objects)
            {
                if (!go.activeInHierarchy || go.isAsset)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    BoxCollider2D box = c as BoxCollider2D;
                    if (box == null || !box.enabled || !Contains(box, origin))
                    {
                        continue;
                    }
                    float z = box.transform.position.z;
                    if (best == null || z < best.transform.position.z || (z == best.transform.position.z && box.id > best.id))
                    {
                        best = box;
                    }
                }
            }
            RaycastHit2D hit = new RaycastHit2D();
            hit.collider = best;
            return hit;
        }

        private static bool Contains(BoxCollider2D box, Vector2 point)
        {
            Vector3 center = box.transform.position;
            Vector3 scale = box.transform.lossyScale;
            float halfX = System.Math.Abs(box.size.x * scale.x) * 0.5f;
            float halfY = System.Math.Abs(box.size.y * scale.y) * 0.5f;
            return System.Math.Abs(point.x - center.x) <= halfX && System.Math.Abs(point.y - center.y) <= halfY;
        }
    }

    // Every camera projects orthographically from its position (rotation is not used), with the
    // screen origin at the bottom left.
    public class Camera : Behaviour
    {
        public Camera()
        {
            orthographicSize = 5f;
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }

        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                foreach (Camera cam in cameras)
                {
                    if (cam.gameObject.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                // With no camera tagged MainCamera, this stub falls back to the first enabled
                // camera; Unity returns null.
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (GameObject go in EngineHost.objects)
                {
                    if (go.activeInHierarchy && !go.isAsset)
                    {
                        foreach (Component c in go.components)
                        {
                            Camera cam = c as Camera;
                            if (cam != null && cam.enabled)
                            {
                                cameras.Add(cam);
                            }
                        }
                    }
                }
                return cameras.ToArray();
            }
        }

        private float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x / Screen.width * 2f - 1f) * HalfWidth,
                eye.y + (position.y / Screen.height * 2f - 1f) * orthographicSize, eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(((position.x - eye.x) / HalfWidth + 1f) * 0.5f * Screen.width,
                ((position.y - eye.y) / orthographicSize + 1f) * 0.5f * Screen.height, position.z - eye.z);
        }
    }
}
