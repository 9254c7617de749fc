// Stand-in for the Unity engine's Transform: hierarchy, local and world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; }

        public Transform()
        {
            localRotation = Quaternion.identity;
            localScale = Vector3.one;
        }

        // Unity 4: setting the parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (value == _parent)
                {
                    return;
                }
                Vector3 position = this.position;
                Quaternion rotation = this.rotation;
                Vector3 scale = lossyScale;
                bool wasActive = gameObject.activeInHierarchy;
                SetParentRaw(value);
                this.position = position;
                this.rotation = rotation;
                Vector3 p = value != null ? value.lossyScale : Vector3.one;
                localScale = new Vector3(p.x != 0f ? scale.x / p.x : localScale.x,
                    p.y != 0f ? scale.y / p.y : localScale.y, p.z != 0f ? scale.z / p.z : localScale.z);
                EngineHost.ActiveChanged(gameObject, wasActive);
            }
        }

        internal void SetParentRaw(Transform value)
        {
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            _parent = value;
            if (value != null)
            {
                value.children.Add(this);
            }
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Iterates a snapshot of the children, so reparenting inside a foreach skips nothing here;
        /// Unity's enumerator reads the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        // Finds a descendant by a name or an "a/b" path, inactive children included.
        public Transform Find(string name)
        {
            return Find(name.Split('/'), 0);
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        private Transform Find(string[] parts, int index)
        {
            foreach (Transform child in children)
            {
                if (child.name == parts[index])
                {
                    Transform found = index == parts.Length - 1 ? child : child.Find(parts, index + 1);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Internal in this stub, while Unity's TransformPoint and InverseTransformPoint are
        /// public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return _parent != null ? _parent.TransformPoint(p) : p;
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = (_parent != null ? _parent.InverseTransformPoint(point) : point) - localPosition;
            p = Quaternion.Inverse(localRotation) * p;
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public Vector3 position
        {
            get { return _parent != null ? _parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return _parent != null ? _parent.rotation * localRotation : localRotation; }
            set { localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value; }
        }

        public Vector3 lossyScale
        {
            get { return _parent != null ? Vector3.Scale(_parent.lossyScale, localScale) : localScale; }
        }

        /// <summary>
        /// Read-only here; in Unity, assigning up rotates the transform so that its y axis points
        /// that way.
        /// </summary>
        public Vector3 up { get { return rotation * Vector3.up; } }
    }
}
