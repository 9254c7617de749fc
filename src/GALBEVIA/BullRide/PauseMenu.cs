using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// Pause overlay of the ride, opened by the HUD's pause button or by leaving the app. Opening
    /// it raises PauseMenuOpenEvent (the match saves its time scale and freezes the bull and rider)
    /// and then stops time; Continue raises PauseMenuContinueEvent (the match restores the time
    /// scale); Quit restarts time, switches pausing off and raises PauseMenuQuitEvent (the match
    /// returns to Bull Select). The crowd ambience is paused while the menu is open.
    /// The object hides itself when it wakes.
    /// </summary>
    public class PauseMenu : MonoBehaviour
    {
        public delegate void PauseMenuDelegate();
        public static event PauseMenuDelegate PauseMenuOpenEvent;
        public static event PauseMenuDelegate PauseMenuContinueEvent;
        public static event PauseMenuDelegate PauseMenuQuitEvent;

        public static bool GamePaused { get; private set; }

        public GALBEVIA.FrontEnd.Button continueButton;
        public GALBEVIA.FrontEnd.Button quitButton;

        void Awake()
        {
            continueButton.OnClickEvent += OnContinue;
            quitButton.OnClickEvent += OnQuit;
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            continueButton.OnClickEvent -= OnContinue;
            quitButton.OnClickEvent -= OnQuit;
        }

        /// <summary>
        /// Clears the paused state at the start of a ride.
        /// </summary>
        public static void Reset()
        {
            GamePaused = false;
        }

        public void DisplayOverlay()
        {
            // Already open: opening again would make the match save a time scale of 0.
            if (GamePaused)
            {
                return;
            }

            GamePaused = true;
            gameObject.SetActive(true);
            CrowdManager.PauseCrowd();

            // Listeners read the running time scale before it is stopped.
            if (PauseMenuOpenEvent != null)
            {
                PauseMenuOpenEvent();
            }
            Time.timeScale = 0f;
        }

        void OnContinue()
        {
            GamePaused = false;
            gameObject.SetActive(false);
            CrowdManager.StartCrowd();

            if (PauseMenuContinueEvent != null)
            {
                PauseMenuContinueEvent();
            }
        }

        void OnQuit()
        {
            GamePaused = false;
            gameObject.SetActive(false);
            // Nothing resumes the match, so time is restarted here for the screens that follow,
            // and pausing stays off until the next ride enters its Ride state.
            Time.timeScale = 1f;
            HUD.PauseEnabled = false;

            if (PauseMenuQuitEvent != null)
            {
                PauseMenuQuitEvent();
            }
        }
    }
}
