using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// The ride clock on the HUD's "Timer Box/Timer Text". Once started it counts up in game time,
    /// sped up by the bull's time scalar, shows the seconds on its TextMesh and raises
    /// OnTimeUpEvent when it reaches the 8 seconds of a qualified ride.
    /// </summary>
    public class TimerScript : MonoBehaviour
    {
        public const float RIDE_TIME = 8f;

        public delegate void OnTimeUpDelegate();
        public static event OnTimeUpDelegate OnTimeUpEvent;

        /// <summary>
        /// True while a clock is running; points are only given then.
        /// </summary>
        public static bool timerActive;

        /// <summary>
        /// Set by the bull (its timeScalar): the clock runs this many seconds per second of game
        /// time, so a faster bull has a shorter ride.
        /// </summary>
        public static float defaultTimeScale = 1f;

        /// <summary>
        /// Seconds ridden; it stays where StopTimer left it.
        /// </summary>
        public float timer;

        private TextMesh _text;

        void Awake()
        {
            _text = GetComponent<TextMesh>();
            ShowTime();
        }

        public void StartTimer()
        {
            timerActive = true;
        }

        public void StopTimer()
        {
            timerActive = false;
        }

        void Update()
        {
            if (!timerActive)
            {
                return;
            }

            // Game time: a pause or a tutorial pop-up (time scale 0) holds the clock.
            timer += Time.deltaTime * defaultTimeScale;
            if (timer >= RIDE_TIME)
            {
                timer = RIDE_TIME;
                timerActive = false;
                ShowTime();
                if (OnTimeUpEvent != null)
                {
                    OnTimeUpEvent();
                }
                return;
            }

            ShowTime();
        }

        void ShowTime()
        {
            _text.text = timer.ToString("0.00");
        }
    }
}
