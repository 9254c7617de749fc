using UnityEngine;

namespace GALBEVIA.FrontEnd
{
	/// <summary>
	/// In-app store panel: three packs (small, medium, large) bought through App.IAPManager. When
	/// billing is unavailable or the purchase is not paid, the player sees the matching alert and
	/// nothing is added; a paid pack is awarded and the profile saved.
	/// </summary>
	public abstract class IAPStore : StorePanel
	{
		public Button CloseBtn;
		public Button SmallPackBtn;
		public Button MediumPackBtn;
		public Button LargePackBtn;

		protected abstract string[] ProductIDs { get; }

		protected abstract void AwardPack(int pack);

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

			App.IAPManager.Purchase(ProductIDs[pack], OnPurchaseComplete);
		}

		void OnPurchaseComplete(string productID, bool paid)
		{
			if(!paid)
			{
				AlertManager.DisplayAlert(AlertManager.ERROR_CONNECTING);
				return;
			}

			AwardPack(System.Array.IndexOf(ProductIDs, productID));
			PlayerProfile.totalIAP++;
			PlayerProfile.Save();
		}
	}
}
