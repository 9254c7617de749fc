namespace GALBEVIA.FrontEnd
{
	/// <summary>
	/// In-app store for bucks.
	/// </summary>
	public class IAPCashStore : IAPStore
	{
		/// <summary>
		/// Product ids and the bucks each pack gives: small, medium, large.
		/// </summary>
		public static readonly string[] PRODUCT_IDS = new string[] { "bucks_small", "bucks_medium", "bucks_large" };
		public static readonly int[] PACK_BUCKS = new int[] { 2500, 7500, 20000 };

		protected override string[] ProductIDs { get { return PRODUCT_IDS; } }

		protected override void AwardPack(int pack)
		{
			// AwardPrize is the profile's only way to add bucks; it also counts them as earned.
			PlayerProfile.AwardPrize(PACK_BUCKS[pack]);
		}
	}
}
