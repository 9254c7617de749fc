using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// "ROUND n" banner of the intro. Show puts it up; after displayTime seconds it hides itself
    /// and raises OnRoundStartEvent, which starts the ride. The object hides itself when it wakes.
    /// </summary>
    public class RoundPopup : MonoBehaviour
    {
        public delegate void OnRoundStartDelegate();
        public static event OnRoundStartDelegate OnRoundStartEvent;

        public TextMesh roundText;
        public float displayTime = 2f;

        private static RoundPopup _instance;
        private float _fuse;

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

        public static void Show()
        {
            MatchHandler match = GameObject.Find("MatchHandler").GetComponent<MatchHandler>();
            _instance.roundText.text = "ROUND " + match.round;
            _instance._fuse = _instance.displayTime;
            _instance.gameObject.SetActive(true);
        }

        void Update()
        {
            _fuse -= Time.deltaTime;
            if (_fuse <= 0f)
            {
                gameObject.SetActive(false);
                if (OnRoundStartEvent != null)
                {
                    OnRoundStartEvent();
                }
            }
        }
    }
}
