/*
 * Extension that assigns one layer to a GameObject and, depth-first, to every descendant beneath
 * it.
 */
using UnityEngine;

namespace Lib
{
    public static class HelperUtils
    {
        public static void SetLayerRecursively(this GameObject obj, int layer)
        {
            obj.layer = layer;
            foreach (Transform child in obj.transform)
            {
                SetLayerRecursively(child.gameObject, layer);
            }
        }
    }
}
