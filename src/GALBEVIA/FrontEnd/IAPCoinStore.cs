using UnityEngine;

namespace GALBEVIA.FrontEnd
{
	/// <summary>
	/// In-app store for bull chips: three packs bought through App.IAPManager. When billing is
	/// unavailable or the purchase is not paid, the player sees the matching alert and nothing
	/// is added.
	/// </summary>
	public class IAPCoinStore : StorePanel
	{
		/// <summary>
		/// The publisher's Google Play licence key; none is made here, so it stays empty.
		/// </summary>
		public const string GOOGLE_IAP_KEY = "";

		/// <summary>
		/// Product ids and the bull chips each pack gives: small, medium, large.
		/// </summary>
		public static readonly string[] PRODUCT_IDS = new string[] { "bullchips_small", "bullchips_medium", "bullchips_large" };
		public static readonly int[] PACK_CHIPS = new int[] { 50, 150, 400 };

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
			PlayerProfile.AwardBullChips(PACK_CHIPS[pack]);
			PlayerProfile.totalIAP++;
			PlayerProfile.Save();
		}
	}
}
