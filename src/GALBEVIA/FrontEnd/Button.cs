/*
 * Touch button for sprite-based UI. Each Update polls the first touch and hit-tests it against
 * this object's 2D collider, and OnClickEvent fires when a touch that began on the button also
 * ends on it. Pressing greys the renderer and plays the press sound, and release plays the release
 * sound. BtnEnabled turns input off and greys the button.
 */
using App;
using UnityEngine;

namespace GALBEVIA.FrontEnd
{
    public class Button : MonoBehaviour
    {
        public delegate void OnClickDelegate();
        public event OnClickDelegate OnClickEvent;

        public AudioClip ButtonDownAudio = null;
        public AudioClip ButtonUpAudio = null;

        private Renderer _btnRenderer = null;
        private bool     _buttonPressed = false;
        private bool     _btnEnabled = true;

        /// <summary>
        /// Falls back to this object's own renderer the first time it is read, unless one was
        /// assigned.
        /// </summary>
        public Renderer ButtonRenderer 
        {
            get
            {
                if(_btnRenderer == null && renderer != null)
                {
                    _btnRenderer = renderer;
                }
                return _btnRenderer;
            }
            set
            {
                _btnRenderer = value;
            }
        }

        void Awake()
        {
            InitButtonAudio();
        }

        void Start()
        {
        }

        /// <summary>
        /// Loads the default press and release sounds only for clips that were not assigned.
        /// </summary>
        void InitButtonAudio()
        {
            if(ButtonDownAudio == null)
            {
                ButtonDownAudio = (AudioClip)Resources.Load("Audio/UI/button00_press");
            }

            if(ButtonUpAudio == null)
            {
                ButtonUpAudio = (AudioClip)Resources.Load("Audio/UI/button00_release");
            }
        }

        void PlayButtonSound(bool buttonDown = true)
        {
            AudioClip buttonSound = buttonDown ? ButtonDownAudio : ButtonUpAudio;

            if(buttonSound != null)
            {
                MusicManager.PlayOneShot(buttonSound);
            }
        }

        void Update()
        {
            UpdateInput();
        }

        #region Input
        public bool BtnEnabled
        {
            get { return _btnEnabled; }
            set
            {
                _btnEnabled = value;
                if(ButtonRenderer != null)
                {
                    ButtonRenderer.material.color = _btnEnabled ? Color.white : Color.grey;
                }
            }
        }

        /// <summary>
        /// Only touch input is read. Any touch that ends, on or off the button, clears the pressed
        /// state, so a touch that begins on the button and slides off before ending never clicks.
        /// While the button is disabled nothing is polled and the grey set by BtnEnabled stays.
        /// </summary>
        void UpdateInput()
        {
            if(!_btnEnabled)
            {
                return;
            }

            if(Input.touchCount > 0)
            {
                Touch t = Input.GetTouch(0);

                if(CheckPointAgainstCollider(t.position))
                {
                    if(t.phase == TouchPhase.Began) { OnButtonDown(); }
                    if(t.phase == TouchPhase.Ended) { OnButtonUp(); }
                }
                if(t.phase == TouchPhase.Ended)
                {
                    ResetButton();
                }
            }
        }

        /// <summary>
        /// Tries cameras from the last entry of Camera.allCameras to the first. A zero-length 2D
        /// raycast at the touch point acts as a point query. The first camera whose query hits any
        /// collider decides the result: true only when that collider is this button's, so another
        /// collider found there first blocks the press.
        /// </summary>
        bool CheckPointAgainstCollider(Vector2 testPoint)
        {
            if(collider2D == null) { return false; } // no collider, dum dum

            // Loop through all cameras to see if one of them has hit this button's collider
            Camera[] cameras = Camera.allCameras; // you read it right folks, all cameras!
            for(int i = cameras.Length - 1; i >= 0; i--) // puke
            {
                Camera camera = cameras[i];

                // Hit detection
                Vector2 worldPoint = camera.ScreenToWorldPoint(testPoint);
                RaycastHit2D hitInfo = Physics2D.Raycast(worldPoint, Vector2.zero);

                // Check for a hit!
                if(hitInfo.collider != null)
                {
                    return hitInfo.collider == collider2D;
                }
            }
            return false;
        }

        void ResetButton()
        {
            _buttonPressed = false;
            // A disabled button keeps the grey that BtnEnabled set.
            if(ButtonRenderer != null && _btnEnabled)
            {
                ButtonRenderer.material.color = Color.white;
            }
        }

        void OnButtonDown()
        {
            _buttonPressed = true;
            if(ButtonRenderer != null)
            {
                ButtonRenderer.material.color = Color.grey;
            }

            PlayButtonSound();
        }

        void OnButtonUp()
        {
            // Ignores an end without a matching begin on this button, such as a touch that started
            // elsewhere and ended here.
            if(!_buttonPressed) { return; }
            PlayButtonSound(false);
            if(OnClickEvent != null)
            {
                OnClickEvent();
            }
        }
        #endregion
    }
}
