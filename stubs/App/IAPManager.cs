// Stand-in for the in-app billing service: answers that billing is unavailable and purchases are unpaid.
using System;
using UnityEngine;

namespace App
{
	public static class IAPManager
	{
		/// <summary>
		/// False (the default): billing is unavailable and purchases are unpaid. A test may set it
		/// true to make billing available and every purchase paid at once.
		/// </summary>
		public static bool billingAvailable = false;

		public static void InitIAP(string publicKey)
		{
			Debug.Log("IAP: init, billing " + (billingAvailable ? "available" : "unavailable"));
		}

		public static bool IsIAPAvailable()
		{
			return billingAvailable;
		}

		/// <summary>
		/// Answers at once through onComplete(productID, paid).
		/// </summary>
		public static void Purchase(string productID, Action<string, bool> onComplete)
		{
			Debug.Log("IAP: purchase " + productID + (billingAvailable ? " paid" : " unpaid"));
			onComplete(productID, billingAvailable);
		}
	}
}
