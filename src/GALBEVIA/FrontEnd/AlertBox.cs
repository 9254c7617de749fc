/*
 * Shows one alert panel in three layouts chosen by the message key: an energy refill offer, an
 * energy-full notice, or free text with a continue button. ShowAlertBox hides every element, turns
 * on the ones for the chosen layout, moves the continue button and hooks the device back button to
 * closing. Refilling spends bull chips at the configured price, and when the player cannot afford
 * it the coin store is opened on the CurrencyBar object instead.
 */
using UnityEngine;
using GALBEVIA;
using GALBEVIA.BullRide;

namespace GALBEVIA.FrontEnd
{
	public class AlertBox : StorePanel
	{
		public GameObject RefillHeader;
		public GameObject EnergyFullHeader;

		public TextMesh ItemPriceTxt;

		public Button CloseBtn;
		public Button RefillBtn;
		public Button ContinueBtn;
		public TextMesh MessageTxt;

		private string _msgType;
		/// <summary>
		/// -1 marks the price as not yet set; RefreshItemPrice then copies in the configured refill
		/// cost once.
		/// </summary>
		private int _itemPrice = -1; 

		void Start()
		{
			CloseBtn.OnClickEvent += OnCloseBtn;
			RefillBtn.OnClickEvent += OnRefillBtn;
			ContinueBtn.OnClickEvent += OnCloseBtn;
			
			RefreshItemPrice();
		}

		void Update()
		{

		}

		void OnCloseBtn()
		{
			ClosePanel();

			// Declining a refill offer triggers the decline-energy ad zone.
			if(_msgType == "refill")
			{
				App.FuseBoxxManager.DisplayAdIfAvailable(App.FuseBoxxManager.ADZONE_DECLINE_ENERGY, false, false);
			}


		}
		
		void OnRefillBtn()
		{
			if(PlayerProfile.bullChips >= _itemPrice)
			{
				PlayerProfile.SpendBullChips(_itemPrice);
				PlayerProfile.BoostEnergy();
				PlayerProfile.Save();
				ClosePanel();
			}
			else
			{
				// The CurrencyBar is found by object name, so it must be named "CurrencyBar" in
				// the scene.
				GameObject.Find("CurrencyBar").GetComponent<CurrencyBar>().OnCoinBtn();
			}
		}

		void RefreshItemPrice()
		{
			if(_itemPrice == -1)
			{
				// First time going to energy store
				_itemPrice = GameConfig.EnergyRefillCost;
			}
			
			ItemPriceTxt.text = _itemPrice.ToString("n0");
		}

		public void ShowAlertBox(string msg) {

			_msgType = msg;
			RefreshItemPrice();
			
			Vector3 tempPos = ContinueBtn.transform.localPosition;
			// The continue button sits at y -57 for the energy-full layout and moves down to -125
			// under free-text messages.
			tempPos.y = -57;
			
			// Everything is hidden first, so only the chosen layout's elements show.
			MessageTxt.gameObject.SetActive(false);
			EnergyFullHeader.gameObject.SetActive(false);
			ContinueBtn.gameObject.SetActive(false);
			
			
			RefillHeader.gameObject.SetActive(false);
			ItemPriceTxt.gameObject.SetActive(false);
			RefillBtn.gameObject.SetActive(false);
			CloseBtn.gameObject.SetActive(false);
			
			switch(msg)
			{
			case "refill":
				RefillHeader.gameObject.SetActive(true);
				ItemPriceTxt.gameObject.SetActive(true);
				RefillBtn.gameObject.SetActive(true);
				CloseBtn.gameObject.SetActive(true);
					
					App.FuseBoxxManager.DisplayAdIfAvailable(App.FuseBoxxManager.ADZONE_DECLINE_ENERGY, false, true);
				break;
			case "energyFull":
				EnergyFullHeader.gameObject.SetActive(true);
				ContinueBtn.gameObject.SetActive(true);
				break;
			default:
				MessageTxt.text = msg;
				MessageTxt.gameObject.SetActive(true);
				ContinueBtn.gameObject.SetActive(true);
				tempPos.y = -125;
				break;
			}
			
			ContinueBtn.transform.localPosition = tempPos;
			
			gameObject.SetActive(true);
			// The back button then closes the box the same way the close button does.
			App.DeviceBackButtonEventManager.Subscribe(gameObject, () => OnCloseBtn());

		}
		
		public bool HideAlertBox()
		{
			// The result tells the caller whether the box was open before this call hid it.
			bool wasShowing = gameObject.activeInHierarchy;
			
			gameObject.SetActive(false);
			
			return wasShowing;
		}
		
		void OnDestroy()
		{
			CloseBtn.OnClickEvent -= OnCloseBtn;
			RefillBtn.OnClickEvent -= OnRefillBtn;
			ContinueBtn.OnClickEvent -= OnCloseBtn;
		}
}
}
