/*
 * Shows the player's energy, countdown to the next energy point, cash and bull chips, each in a
 * text and its shadow copy, and opens the alert box or a store panel from three buttons. Start
 * fills the texts, wires button and close events, hides every panel, registers the alert box with
 * AlertManager and starts IAP. Only one panel is shown at a time: ShowPopup and the alert-display
 * handler both hide the others, dim the screen and add a full-screen touch recognizer. Any panel's
 * close event fades the dim out and removes that recognizer. OnDestroy unhooks the handlers that
 * Start added.
 */
using UnityEngine;
using System.Collections;
using System;
using GALBEVIA;
using GALBEVIA.FrontEnd;
using GALBEVIA.BullRide;

namespace GALBEVIA
{
public class CurrencyBar : MonoBehaviour
{
	public TextMesh energyText;
	public TextMesh energyTextShadow;
	public TextMesh energyTimeText;
	public TextMesh energyTimeTextShadow;
	public TextMesh cashText;
	public TextMesh cashTextShadow;
	public TextMesh chipsText;
	public TextMesh chipsTextShadow;

	public GALBEVIA.FrontEnd.Button EnergyButton;
	public GALBEVIA.FrontEnd.Button CashButton;
	public GALBEVIA.FrontEnd.Button CoinButton;

	public AlertBox AlertBoxObj;

	public IAPCoinStore CoinStore;
	public IAPCashStore CashStore;

	public ScreenBG ScreenDim;

	private TKAnyTouchRecognizer _touchGrabber;

	void Start()
	{
		// "f0" drops decimals, so energy 3 with a maximum of 5 reads "3/5".
		string energyStr = PlayerProfile.energy.ToString("f0") + "/" + GameConfig.EnergyMax.ToString("f0");
		energyText.text = energyStr;
		energyTextShadow.text = energyStr;

		TimeSpan tilEnergy = PlayerProfile.GetTimeUntilNextEnergy();
		// Seconds are padded to two digits, so 4 minutes 7 seconds reads "4:07"; hours are not
		// shown.
		string timeStr = tilEnergy.Minutes + ":" + tilEnergy.Seconds.ToString("d2");
		energyTimeText.text = timeStr;
		energyTimeTextShadow.text = timeStr;

		string cashStr = PlayerProfile.money.ToString("n0");
		cashText.text = cashStr;
		cashTextShadow.text = cashStr;

		string chipsStr = PlayerProfile.bullChips.ToString("n0");
		chipsText.text = chipsStr;
		chipsTextShadow.text = chipsStr;


		EnergyButton.OnClickEvent += OnEnergyBtn;
		CashButton.OnClickEvent += OnCashBtn;
		CoinButton.OnClickEvent += OnCoinBtn;

		AlertBoxObj.gameObject.SetActive(false);
		CoinStore.gameObject.SetActive(false);
		CashStore.gameObject.SetActive(false);

		AlertBoxObj.OnCloseEvent += OnPanelClose;
		CoinStore.OnCloseEvent += OnPanelClose;
		CashStore.OnCloseEvent += OnPanelClose;

		ScreenDim.gameObject.SetActive(false);

		// Registering makes AlertManager.DisplayAlert show this bar's alert box.
		AlertManager.RegisterAlertBox(AlertBoxObj);

		// AlertManager raises this after it shows an alert, so the store panels close and the
		// screen dims for it as well.
		Lib.Singleton<AlertManager>.instance.OnAlertDisplay += HandleOnAlertDisplay;


		App.IAPManager.InitIAP(IAPCoinStore.GOOGLE_IAP_KEY);

	

	}

	void HandleOnAlertDisplay ()
	{
		// Close store panels, to make only one panel open at a time
		CoinStore.gameObject.SetActive(false);
		CashStore.gameObject.SetActive(false);

		ScreenDim.FadeIn();
		GrabTouches();
	}

	void Update()
	{
		// The energy text is rebuilt only when UpdateEnergy reports a change, while the timer,
		// cash and chips are rewritten every frame.
		bool hasChanged = PlayerProfile.UpdateEnergy();
		if(hasChanged)
		{
			string energyStr = PlayerProfile.energy.ToString("f0") + "/" + GameConfig.EnergyMax.ToString("f0");
			energyText.text = energyStr;
			energyTextShadow.text = energyStr;
		}

		TimeSpan tilEnergy = PlayerProfile.GetTimeUntilNextEnergy();
		string timeStr = tilEnergy.Minutes + ":" + tilEnergy.Seconds.ToString("d2");
		energyTimeText.text = timeStr;
		energyTimeTextShadow.text = timeStr;

		string cashStr = PlayerProfile.money.ToString("n0");
		cashText.text = cashStr;
		cashTextShadow.text = cashStr;

		string chipsStr = PlayerProfile.bullChips.ToString("n0");
		chipsText.text = chipsStr;
		chipsTextShadow.text = chipsStr;
	}

	void OnEnergyBtn()
	{
		// The key sent here selects the alert layout in AlertBox.ShowAlertBox.
		if(PlayerProfile.energy >= GameConfig.EnergyMax)
		{
			AlertManager.DisplayAlert("energyFull");
		}
		else
		{
			AlertManager.DisplayAlert("refill");
		}
	}

	public void OnCashBtn()
	{
		// Returning early when the store is open keeps a second tap from reopening it or logging
		// another opening.
		if(CashStore.gameObject.activeInHierarchy)
			return;
		
		ShowPopup(CashStore.gameObject);

		LogStoreOpening("cash");
	}

	public void OnCoinBtn()
	{
		if(CoinStore.gameObject.activeInHierarchy)
			return;
			
		ShowPopup(CoinStore.gameObject);

		LogStoreOpening("bullchips");
	}

	private void LogStoreOpening(string storeFront)
	{
		int wallet = PlayerProfile.money;
		int goldCoins = PlayerProfile.bullChips;

		// The opening is logged with both balances taken at that moment.
		Hashtable fuseboxxDataHash = new Hashtable();
		fuseboxxDataHash["StoreFront"] = storeFront;
		fuseboxxDataHash["WalletBalance"] = wallet;
		fuseboxxDataHash["GoldBalance"] = goldCoins;

		App.FuseBoxxManager.RegisterEvent("IAP_StoreOpened", fuseboxxDataHash);
	}

	public void ShowPopup(GameObject popup, string msg=null)
	{
		// Hide all other panels
		AlertBoxObj.gameObject.SetActive(false);
		CoinStore.gameObject.SetActive(false);
		CashStore.gameObject.SetActive(false);

		// A null popup still hides every panel, dims the screen and takes touches.
		if(popup != null)
			popup.SetActive(true);


		if(popup == CoinStore.gameObject)
		{
			CoinStore.GetComponent<IAPCoinStore>().OpenStore();
		}

		if(popup == CashStore.gameObject)
		{
			CashStore.GetComponent<IAPCashStore>().OpenStore();
		}

		ScreenDim.FadeIn();
		GrabTouches();


	}

	private void GrabTouches()
	{
		// The recognizer is built only once per open panel; OnPanelClose removes it and clears the
		// field so the next panel builds a new one.
		if(_touchGrabber == null)
		{
			TKRect touchArea = new TKRect(Screen.width, Screen.height, Vector2.zero);
			_touchGrabber = new TKAnyTouchRecognizer(touchArea);
			_touchGrabber.zIndex = 1;
			TouchKit.addGestureRecognizer(_touchGrabber);
		}

	}

	/// <summary>
	/// Shared by the alert box and both stores, so closing any of them undoes the dim and the touch
	/// recognizer.
	/// </summary>
	private void OnPanelClose()
	{
		ScreenDim.FadeOut(true);
		TouchKit.removeGestureRecognizer(_touchGrabber);
		_touchGrabber = null;
	

	}

	void OnDestroy()
	{
		EnergyButton.OnClickEvent -= OnEnergyBtn;
		CashButton.OnClickEvent -= OnCashBtn;
		CoinButton.OnClickEvent -= OnCoinBtn;

		AlertBoxObj.OnCloseEvent -= OnPanelClose;
		CoinStore.OnCloseEvent -= OnPanelClose;
		CashStore.OnCloseEvent -= OnPanelClose;

		Lib.Singleton<AlertManager>.instance.OnAlertDisplay -= HandleOnAlertDisplay;
	}
}
}
