using UnityEngine;

namespace GALBEVIA.FrontEnd
{
	/// <summary>
	/// In-app store for bucks: three packs bought through App.IAPManager. When billing is
	/// unavailable or the purchase is not paid, the player sees the matching alert and nothing
	/// is added.
	/// </summary>
	public class IAPCashStore : StorePanel
	{
		/// <summary>
		/// Product ids and the bucks each pack gives: small, medium, large.
		/// </summary>
		public static readonly string[] PRODUCT_IDS = new string[] { "bucks_small", "bucks_medium", "bucks_large" };
		public static readonly int[] PACK_BUCKS = new int[] { 2500, 7500, 20000 };

		public Button CloseBtn;
		public Button SmallPackBtn;
		public Button MediumPackBtn;
		public Button LargePackBtn;

		void Start()
		{
			CloseBtn.OnClickEvent += ClosePanel;
			SmallPackBtn.OnClickEvent += OnSmallPackBtn;
			MediumPackBtn.OnClickEvent += OnMediumPackBtn;
			LargePackBtn.OnClickEvent += OnLargePackBtn;
		}

		void OnDestroy()
		{
			CloseBtn.OnClickEvent -= ClosePanel;
			SmallPackBtn.OnClickEvent -= OnSmallPackBtn;
			MediumPackBtn.OnClickEvent -= OnMediumPackBtn;
			LargePackBtn.OnClickEvent -= OnLargePackBtn;
		}

		void OnSmallPackBtn()
		{
			BuyPack(0);
		}

		void OnMediumPackBtn()
		{
			BuyPack(1);
		}

		void OnLargePackBtn()
		{
			BuyPack(2);
		}

		void BuyPack(int pack)
		{
			if(!App.IAPManager.IsIAPAvailable())
			{
				AlertManager.DisplayAlert(AlertManager.IAP_UNAVAILABLE);
				return;
			}

			App.IAPManager.Purchase(PRODUCT_IDS[pack], OnPurchaseComplete);
		}

		void OnPurchaseComplete(string productID, bool paid)
		{
			if(!paid)
			{
				AlertManager.DisplayAlert(AlertManager.ERROR_CONNECTING);
				return;
			}

			int pack = System.Array.IndexOf(PRODUCT_IDS, productID);
			// AwardPrize is the profile's only way to add bucks; it also counts them as earned.
			PlayerProfile.AwardPrize(PACK_BUCKS[pack]);
			PlayerProfile.totalIAP++;
			PlayerProfile.Save();
		}
	}
}
