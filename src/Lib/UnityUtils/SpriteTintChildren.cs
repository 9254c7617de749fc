/*
 * Sets every SpriteRenderer on this object and its descendants to tintColor. It runs in edit mode
 * too, at Start and, when onUpdate is set, every frame.
 */
using UnityEngine;

namespace Lib.UnityUtils
{
    [ExecuteInEditMode]
    public class SpriteTintChildren : MonoBehaviour
    {
        public Color tintColor = Color.white;
        public bool onUpdate;

        private void Start()
        {
            Refresh();
        }

        private void Update()
        {
            if (onUpdate)
            {
                Refresh();
            }
        }

        public void Refresh()
        {
            TintRecursive(this.transform);
        }

        /// <summary>
        /// Recurses depth-first; objects without a SpriteRenderer are skipped, but their children
        /// are still tinted.
        /// </summary>
        private void TintRecursive(Transform parent)
        {
            SpriteRenderer sprite = parent.GetComponent<SpriteRenderer>();
            if (sprite)
            {
                sprite.color = tintColor;
            }

            foreach (Transform child in parent)
            {
                TintRecursive(child);
            }
        }
    }
}
