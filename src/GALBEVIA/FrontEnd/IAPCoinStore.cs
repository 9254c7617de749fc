namespace GALBEVIA.FrontEnd
{
	/// <summary>
	/// In-app store for bull chips.
	/// </summary>
	public class IAPCoinStore : IAPStore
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

		protected override string[] ProductIDs { get { return PRODUCT_IDS; } }

		protected override void AwardPack(int pack)
		{
			PlayerProfile.AwardBullChips(PACK_CHIPS[pack]);
		}
	}
}
