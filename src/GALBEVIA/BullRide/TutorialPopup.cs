using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// Tutorial speech pop-up of the ride (grip and spur tutorials on angus) and of the Pro Shop.
    /// Time stops while it shows. A pop-up that does not wait for an action closes on a tap or
    /// click; one that waits closes through Hide when the action happens: the grip press or the
    /// spur press in the ride (the HUD), a purchase in the Pro Shop (ProShopContent). Closing
    /// restarts time and then calls onComplete. The object hides itself when it wakes; the
    /// latest one to wake is the one shown.
    /// </summary>
    public class TutorialPopup : MonoBehaviour
    {
        public enum AlignMode
        {
            LEFT,
            CENTER,
            RIGHT
        }

        public delegate void OnCompleteDelegate();

        /// <summary>
        /// True during the grip tutorial ride (angus, round 1) until the stamina pop-up closes.
        /// </summary>
        public static bool showGripPopups;
        /// <summary>
        /// Spur tutorial ride (angus, round 2): 0 until the spur pop-up is answered, 1 once it is
        /// (the bull then speeds up and starts the clock), 2 after that.
        /// </summary>
        public static int spurTutorialPhase;

        public static bool waitingForGripButton;
        public static bool waitingForSpurButton;
        public static bool waitingForItemPurchase;

        public TextMesh text;
        /// <summary>
        /// Local x of the LEFT and RIGHT placements (negated for LEFT); CENTER is at 0.
        /// </summary>
        public float sideX = 3f;

        private static TutorialPopup _instance;
        private static bool _shown;
        private static bool _waitForAction;
        private static float _prevTimeScale = 1f;
        private static OnCompleteDelegate _onComplete;

        void Awake()
        {
            _instance = this;
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        public static void Show(string message, AlignMode alignMode, float y, bool waitForAction, OnCompleteDelegate onComplete = null)
        {
            // A pop-up replacing another keeps the time scale saved by the first.
            if (!_shown)
            {
                _prevTimeScale = Time.timeScale;
            }
            SetTimeScale(0f);
            _shown = true;
            _waitForAction = waitForAction;
            _onComplete = onComplete;

            if (waitForAction)
            {
                // Only the ride has a HUD. There the grip tutorial comes first, then the spur one.
                if (GameObject.Find("HUD") == null)
                {
                    waitingForItemPurchase = true;
                }
                else if (!PlayerProfile.gripTutorialComplete)
                {
                    waitingForGripButton = true;
                }
                else
                {
                    waitingForSpurButton = true;
                }
            }

            float x = 0f;
            if (alignMode == AlignMode.LEFT)
            {
                x = -_instance.sideX;
            }
            else if (alignMode == AlignMode.RIGHT)
            {
                x = _instance.sideX;
            }
            Transform t = _instance.transform;
            t.localPosition = new Vector3(x, y, t.localPosition.z);
            _instance.text.text = message;
            _instance.gameObject.SetActive(true);
        }

        /// <summary>
        /// In the ride, time goes through the MatchHandler (as the rider does it), so the bull and
        /// the rider follow the stop and the restart; elsewhere only Time.timeScale changes.
        /// </summary>
        static void SetTimeScale(float timeScale)
        {
            GameObject match = GameObject.Find("MatchHandler");
            if (match != null)
            {
                MatchHandler.TimeScaleAffectsPhysics = true;
                match.SendMessage("TimeScale", timeScale);
            }
            else
            {
                Time.timeScale = timeScale;
            }
        }

        public static void Hide()
        {
            if (waitingForSpurButton)
            {
                spurTutorialPhase = 1;
            }
            waitingForGripButton = false;
            waitingForSpurButton = false;
            waitingForItemPurchase = false;

            _shown = false;
            SetTimeScale(_prevTimeScale);
            _instance.gameObject.SetActive(false);

            // Cleared first: the callback may show the next pop-up.
            OnCompleteDelegate onComplete = _onComplete;
            _onComplete = null;
            if (onComplete != null)
            {
                onComplete();
            }
        }

        void Update()
        {
            if (_waitForAction)
            {
                return;
            }

            bool tap = Input.GetMouseButtonDown(0);
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    tap = true;
                }
            }
            if (tap)
            {
                Hide();
            }
        }
    }
}
