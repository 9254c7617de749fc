/*
 * Cycles through sprite renderers by enabling exactly one at a time. It steps to the next frame
 * every 1/framesPerSecond seconds and wraps back to the first.
 */
using UnityEngine;

namespace Lib.UnityUtils
{
    public class SpriteFlipbook : MonoBehaviour
    {
        [Range(0.1f, 60f)]
        public float framesPerSecond = 1.0f;
        public SpriteRenderer[] frames;

        private int _activeFrame;
        private float _frameFuse;

        protected virtual void Start()
        {
            _activeFrame = 0;
            _frameFuse = 1.0f / framesPerSecond;

            if (frames != null)
            {
                for (int x = 0; x < frames.Length; x++)
                {
                    frames[x].enabled = x == _activeFrame;
                }
            }
        }

        protected virtual void Update()
        {
            _frameFuse -= Time.deltaTime;
            if (_frameFuse <= 0)
            {
                // Adding the period instead of resetting it keeps leftover time and avoids drift;
                // for example, a fuse of -0.02 at 10 fps becomes 0.08.
                _frameFuse += 1.0f / framesPerSecond;
                ++_activeFrame;
                if (_activeFrame >= frames.Length)
                {
                    _activeFrame = 0;
                }

                if (frames != null)
                {
                    for (int x = 0; x < frames.Length; x++)
                    {
                        frames[x].enabled = x == _activeFrame;
                    }
                }
            }
        }
    }
}
