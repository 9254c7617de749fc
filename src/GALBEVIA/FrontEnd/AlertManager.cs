/*
 * Holds the one alert box that the CurrencyBar registers and routes every alert request to it by
 * message key. After the box is shown, OnAlertDisplay is raised so listeners can react.
 */
using UnityEngine;
using GALBEVIA;
using GALBEVIA.BullRide;

namespace GALBEVIA.FrontEnd
{
public class AlertManager : Lib.Singleton<AlertManager>
{
	public delegate void OnAlertDisplayDelegate();

	public static string INSUFFICIENT_FUNDS = "You don't have enough Bull Chips. Visit the coin store to get more.";
	public static string ERROR_CONNECTING = "There was an error connecting to the store. Please try again later.";
	public static string IAP_UNAVAILABLE = "In-app purchase is not available. Please try again later.";
	public static string IAP_NOT_SUPPORTED = "In-app purchase is not available on this device.";

	private AlertBox _currentAlert;

	public event OnAlertDisplayDelegate OnAlertDisplay;

	public static void RegisterAlertBox(AlertBox newAlert)
	{
		instance._currentAlert = newAlert;
	}

	public static void DisplayAlert(string msg)
	{
		// Before any box is registered, alerts are quietly ignored.
		if(instance._currentAlert == null)
			return;

		instance._currentAlert.ShowAlertBox(msg);

		// The event is raised only after the box is shown, so handlers see it open.
		if(instance.OnAlertDisplay != null)
		{
			instance.OnAlertDisplay();
		}
	}

	public static bool HideAlert()
	{
		if(instance._currentAlert == null)
			return false;

		return instance._currentAlert.HideAlertBox();
	}
} // END class
} // END namespace
