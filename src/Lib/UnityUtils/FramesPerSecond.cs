using UnityEngine;

namespace Lib.UnityUtils
{
    /// <summary>
    /// Averages instantaneous FPS over updateInterval seconds and shows it in the attached GUIText,
    /// coloured by threshold.
    /// </summary>
    public class FramesPerSecond : MonoBehaviour
    {
        public float updateInterval = 0.5F;

        private float accum = 0; // FPS accumulated over the interval
        private int frames = 0; // Frames drawn over the interval
        private float timeleft; // Left time for current interval

        void Start()
        {
            if (!guiText)
            {
                UnityEngine.Debug.Log("FramesPerSecond needs a GUIText component!");
                enabled = false;
                return;
            }
            timeleft = updateInterval; 
        }

        void Update()
        {
            timeleft -= Time.deltaTime;
            // Scaling by timeScale gives zero while paused; a zero deltaTime frame would make this
            // term infinite.
            accum += Time.timeScale / Time.deltaTime;
            ++frames;

            // Interval ended - update GUI text and start new interval
            if (timeleft <= 0.0)
            {
                // display two fractional digits (f2 format)
                float fps = accum / frames;
                guiText.text = string.Format("{0:F2} FPS", fps);

                // Below 10 is red, below 30 yellow, otherwise green.
                if (fps < 10)
                {
                    guiText.material.color = Color.red;
                }
                else if (fps < 30)
                {
                    guiText.material.color = Color.yellow;
                }
                else
                {
                    guiText.material.color = Color.green;
                }
                timeleft = updateInterval;
                accum = 0.0F;
                frames = 0;
            }
        }
    }
}
