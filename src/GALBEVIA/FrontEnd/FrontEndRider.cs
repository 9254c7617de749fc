using System.Collections.Generic;
using UnityEngine;

namespace GALBEVIA.FrontEnd
{
	/// <summary>
	/// The Pro Shop's idle rider. It keeps the skin and the gear it is shown wearing; it opens
	/// dressed as the profile's rider.
	/// </summary>
	public class FrontEndRider : MonoBehaviour
	{
		private Dictionary<GearDB.Category, string> _items = new Dictionary<GearDB.Category, string>();

		public string skin { get; private set; }

		void Start()
		{
			SetSkin(PlayerProfile.riderSkin);
			foreach (GearDB.Category category in System.Enum.GetValues(typeof(GearDB.Category)))
			{
				EquipItem(category, PlayerProfile.GetEquippedGear(category));
			}
		}

		public void SetSkin(string skinID)
		{
			skin = skinID;
		}

		/// <summary>
		/// A null id takes the category's item off.
		/// </summary>
		public void EquipItem(GearDB.Category category, string itemID)
		{
			_items[category] = itemID;
		}

		/// <summary>
		/// The id worn in a category, or null.
		/// </summary>
		public string GetItem(GearDB.Category category)
		{
			string itemID;
			_items.TryGetValue(category, out itemID);
			return itemID;
		}
	}
}
