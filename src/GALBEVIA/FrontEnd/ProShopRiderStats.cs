/*
 * Shows the player's name and six stat bars in the pro shop and lets the player rename their rider
 * with the on-screen keyboard. OnNameEditClick opens the keyboard, and Update polls it each frame:
 * it trims the text, saves the name when input is done, and drops the keyboard once it closes.
 */
using UnityEngine;

namespace GALBEVIA.FrontEnd
{
	public class ProShopRiderStats : MonoBehaviour
	{
		public const int MAX_NAME_LENGTH = 20;
		
		public Button nameEditButton;
		public TextMesh nameText;
		public Button moreInfoButton;
		public GameObject infoOverlay;
		public Button infoOverlayCloseButton;
		
		/// <summary>
		/// Non-null only while a name edit is open. Update clears it when input is done or
		/// cancelled.
		/// </summary>
		private TouchScreenKeyboard _keyboard;
		
		private void Start()
		{
			nameText.text = PlayerProfile.name;
			
			nameEditButton.OnClickEvent += OnNameEditClick;
			moreInfoButton.OnClickEvent += OnMoreInfoClick;
			infoOverlayCloseButton.OnClickEvent += OnInfoOverlayCloseClick;
		}
		
		private void OnDestroy()
		{
			nameEditButton.OnClickEvent -= OnNameEditClick;
			moreInfoButton.OnClickEvent -= OnMoreInfoClick;
			infoOverlayCloseButton.OnClickEvent -= OnInfoOverlayCloseClick;
		}

		private void Update()
		{
			if (_keyboard != null)
			{
				// Hack to limit the character length of the input
				if (_keyboard.text.Length > MAX_NAME_LENGTH)
				{
					_keyboard.text = _keyboard.text.Substring(0, MAX_NAME_LENGTH);
				}
				
				
				if (_keyboard.done)
				{
					// Finishing with empty text keeps the old name.
					if (_keyboard.text.Length > 0)
					{
						nameText.text = _keyboard.text;
						PlayerProfile.name = nameText.text;
						PlayerProfile.Save();
						
						App.GamerManager.ReportAchievementProgress("com.garretix.galbevia.ach_10", 100d);
					}
					_keyboard = null;
				}
				else if (_keyboard.wasCanceled)
				{
					_keyboard = null;
				}
			}
		}
		
		/// <summary>
		/// Each stat bar is found by a path under the child named panel.
		/// </summary>
		public void UpdateRiderStats()
		{
			Transform panel = this.transform.Find("panel");
			UpdateRiderStat(panel.Find("stamina/fill/rider_stat_fill"), PlayerProfile.stamina);
			UpdateRiderStat(panel.Find("recovery/fill/rider_stat_fill"), PlayerProfile.recovery);
			UpdateRiderStat(panel.Find("balance/fill/rider_stat_fill"), PlayerProfile.balance);
			UpdateRiderStat(panel.Find("spur/fill/rider_stat_fill"), PlayerProfile.spur);
			UpdateRiderStat(panel.Find("reflexes/fill/rider_stat_fill"), PlayerProfile.reflexes);
			UpdateRiderStat(panel.Find("style/fill/rider_stat_fill"), PlayerProfile.style);
		}
		
		/// <summary>
		/// Shows fill1 through fillN for a value of N, so a value of 4 lights fill1 to fill4.
		/// Values of 11 or more light all eleven, and 0 or less light none.
		/// </summary>
		private void UpdateRiderStat(Transform fillParent, int value)
		{
			for (int i = 1; i <= 11; ++i)
			{
					fillParent.Find("fill" + i).gameObject.SetActive(i <= value);
			}
		}
		
		private void OnNameEditClick()
		{
			// Opens the keyboard prefilled with the current name and shows Enter Name as the
			// placeholder.
			_keyboard = TouchScreenKeyboard.Open(nameText.text, TouchScreenKeyboardType.Default, false, false, false, true, "Enter Name");
		}
		
		#region Info overlay
		private void OnMoreInfoClick()
		{
			float z = infoOverlay.transform.localPosition.z;
			infoOverlay.transform.position = Camera.main.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 0f));
			infoOverlay.transform.localPosition = new Vector3(infoOverlay.transform.localPosition.x, infoOverlay.transform.localPosition.y, z);
			infoOverlay.SetActive(true);
			
			App.DeviceBackButtonEventManager.Subscribe(infoOverlay, delegate() { OnInfoOverlayCloseClick(); });
		}
		
		private void OnInfoOverlayCloseClick()
		{
			infoOverlay.SetActive(false);
		}
		#endregion
	}
}
