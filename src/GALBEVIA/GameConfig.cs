namespace GALBEVIA
{
	/// <summary>
	/// Tuning values for a new profile and the energy system.
	/// </summary>
	public static class GameConfig
	{
		/// <summary>
		/// A new rider starts without bucks; they are earned as match prizes.
		/// </summary>
		public const int PlayerStartBucks = 0;
		public const int PlayerStartChips = 20;

		/// <summary>
		/// Each ride costs one energy; energy refills one unit per period up to the maximum.
		/// </summary>
		public const int EnergyMax = 5;
		public const int EnergyRefillMinutes = 10;

		/// <summary>
		/// Bull chips for refilling energy at once.
		/// </summary>
		public const int EnergyRefillCost = 10;
	}
}
