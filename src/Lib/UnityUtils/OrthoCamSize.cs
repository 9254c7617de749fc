/*
 * Once at Start, sets the attached camera's orthographic size, which is half the view height in
 * world units. It uses the screen height clamped between minHeight and maxHeight, and shrinks
 * further if the scaled width would exceed maxWidth.
 */
using UnityEngine;

namespace Lib.UnityUtils
{
    public class OrthoCamSize : MonoBehaviour
    {
        public int minHeight = 640;
        public int maxHeight = 768;
        public int maxWidth = 1136;

        void Start()
        {
            float adjustedHeight = Screen.height;
            if (adjustedHeight > maxHeight)
            {
                adjustedHeight = maxHeight;
            }
            else if(adjustedHeight < minHeight)
            {
                adjustedHeight = minHeight;
            }

            float ratio = adjustedHeight / Screen.height;
            // For example, on a 2048x1536 screen the height clamps to 768, giving a ratio of 0.5,
            // and the width of 1024 fits, so the size is 384.
            if (Screen.width * ratio > maxWidth)
            {
                ratio = (float)maxWidth / (float)Screen.width;
                adjustedHeight = Screen.height * ratio;
            }

            float targetHeight = adjustedHeight / 2;

            Camera cam = gameObject.GetComponent<Camera>();
            cam.orthographicSize = targetHeight;
        }
    }
}
