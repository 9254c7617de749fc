/*
 * Shows the event unlock popup, which BullSelect fills through SetContent and then activates. When
 * no points remain, it shows the unlocked header with accept, which goes to event selection, and
 * cancel. Otherwise it shows the locked header, the event name, the points still needed and a
 * continue button. Start plays a random clip from the event unlock playlist at 0.7 volume, and
 * OnDestroy unloads that clip and detaches the button handlers.
 */
using App;
using UnityEngine;

namespace GALBEVIA.FrontEnd
{
    public class BullSelectEventUnlockPrompt : MonoBehaviour
    {
        public SpriteRenderer header;
        public SpriteRenderer lockedHeader;
        public TextMesh headerText;
        public TextMesh message;
        public Button acceptButton;
        public Button cancelButton;
        public Button continueButton;
        public Transform arenas;

        private AudioClip _eventUnlockAudio;

        void Start ()
        {
			string clipPath = MusicManager.GetRandomPlaylistTrack("flint_eventUnlocks");
            _eventUnlockAudio = (AudioClip)Resources.Load("Audio/Flint/" + clipPath);
            MusicManager.PlayOneShot (_eventUnlockAudio, 0.7f);
            acceptButton.OnClickEvent += OnAcceptButtonClick;
            cancelButton.OnClickEvent += OnCancelButtonClick;
            continueButton.OnClickEvent += OnContinueButtonClick;
        }

        void OnDestroy()
        {
            if (_eventUnlockAudio != null) { Resources.UnloadAsset(_eventUnlockAudio); }
            acceptButton.OnClickEvent -= OnAcceptButtonClick;
            cancelButton.OnClickEvent -= OnCancelButtonClick;
            continueButton.OnClickEvent -= OnContinueButtonClick;
        }

        /// <summary>
        /// Only the arena child whose name equals the event id stays active. A remainingPoints of
        /// zero or less counts as unlocked; 49, for example, shows the locked view with "49" in the
        /// message.
        /// </summary>
        public void SetContent(string eventID, string eventName, int remainingPoints)
        {
            // Turn on correct arena.
            for (int i = 0; i < arenas.childCount; ++i)
            {
                Transform arena = arenas.GetChild(i);
                arena.gameObject.SetActive(arena.name == eventID);
            }

            // Toggle new vs. locked display.
            bool eventUnlocked = remainingPoints <= 0;
            header.gameObject.SetActive(eventUnlocked);
            lockedHeader.gameObject.SetActive(!eventUnlocked);
            acceptButton.gameObject.SetActive(eventUnlocked);
            cancelButton.gameObject.SetActive(eventUnlocked);
            continueButton.gameObject.SetActive(!eventUnlocked);

            if (!eventUnlocked)
            {
                message.text = "Earn <color=#ca343a>" + remainingPoints.ToString("n0") + "</color> points in previous\nevents to unlock a new event!";
                headerText.text = eventName.ToUpper();
            }
        }

        void OnAcceptButtonClick()
        {
            SceneManager.Screen("Event Select");
        }

        /// <summary>
        /// Cancel and continue only hide the prompt, which leaves the player on bull select.
        /// </summary>
        void OnCancelButtonClick()
        {
            this.gameObject.SetActive(false);
        }

        void OnContinueButtonClick()
        {
            this.gameObject.SetActive(false);
        }
    }
}
