// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour.

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public Renderer renderer { get { return gameObject.renderer; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public Collider2D collider2D { get { return gameObject.collider2D; } }
        public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }
        public GUIText guiText { get { return gameObject.guiText; } }
        public Animation animation { get { return gameObject.animation; } }

        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            // Setting this only stores the flag in this stub; Unity also calls OnEnable or
            // OnDisable on a script when it changes.
            set { _enabled = value; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
    }
}
