using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace GALBEVIA
{
	/// <summary>
	/// The Pro Shop's gear, read once from Resources/gearData: one array per category, in shop
	/// order. Ids are unique within a category and name the art under "Pro Shop/&lt;Category&gt;/&lt;id&gt;".
	/// </summary>
	public static class GearDB
	{
		public enum Category
		{
			HATS, BOOTS, GLOVES, OUTFITS, CHAPS
		}

		public class GearInfo
		{
			public string id;
			public string name;
			public int cost;
			public int stamina;
			public int recovery;
			public int balance;
			public int spur;
			public int reflexes;
			public int style;
		}

		private static Dictionary<Category, List<GearInfo>> _gear;

		private static List<GearInfo> GetGear(Category category)
		{
			if (_gear == null)
			{
				Load();
			}
			return _gear[category];
		}

		private static void Load()
		{
			TextAsset textAsset = Resources.Load<TextAsset>("gearData");
			JSONNode root = JSON.Parse(textAsset.text);

			_gear = new Dictionary<Category, List<GearInfo>>();
			foreach (Category category in System.Enum.GetValues(typeof(Category)))
			{
				// The data keys are the category names in lower case, e.g. "hats".
				List<GearInfo> list = new List<GearInfo>();
				foreach (JSONNode node in root[category.ToString().ToLower()].AsArray)
				{
					GearInfo info = new GearInfo();
					info.id = node["id"].Value;
					info.name = node["name"].Value;
					info.cost = node["cost"].AsInt;
					info.stamina = node["stamina"].AsInt;
					info.recovery = node["recovery"].AsInt;
					info.balance = node["balance"].AsInt;
					info.spur = node["spur"].AsInt;
					info.reflexes = node["reflexes"].AsInt;
					info.style = node["style"].AsInt;
					list.Add(info);
				}
				_gear[category] = list;
			}
		}

		public static int GetGearCount(Category category)
		{
			return GetGear(category).Count;
		}

		public static GearInfo GetGearInfoByIndex(Category category, int index)
		{
			return GetGear(category)[index];
		}

		/// <summary>
		/// Null when the category has no gear with this id.
		/// </summary>
		public static GearInfo GetGearInfoById(Category category, string id)
		{
			foreach (GearInfo info in GetGear(category))
			{
				if (info.id == id)
				{
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// Gear of the category that amount pays for (cost up to amount, as the shop sells it), in shop order.
		/// </summary>
		public static List<GearInfo> GetGearThatCostsLessThan(int amount, Category category)
		{
			List<GearInfo> result = new List<GearInfo>();
			foreach (GearInfo info in GetGear(category))
			{
				if (info.cost <= amount)
				{
					result.Add(info);
				}
			}
			return result;
		}
	}
}
