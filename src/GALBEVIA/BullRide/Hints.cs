/*
 * Picks a weighted random hint from the "hints" JSON resource for the current bull, difficulty,
 * round and player score, and shows it on this object's TextMesh. Candidates come first from the
 * generic list, then from the bull's own list, each filtered by score range and difficulty. Once
 * an exclusive hint passes the filters, only exclusive hints are kept. Update re-applies the
 * chosen text if the mesh is cleared, and removes this component once text is showing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

namespace GALBEVIA.BullRide
{
	public class Hints : MonoBehaviour
	{
		private string _chosenHint;
		
		internal void UpdateHint(string bullId, int bullDifficulty, int round)
		{
			var hintTable = Resources.Load<TextAsset>("hints");
			var root = JSON.Parse(hintTable.text);
			// exclusiveFound and the pool carry over from the generic list into the bull-specific
			// list, so an exclusive generic hint also shuts out non-exclusive bull hints.
			var exclusiveFound = false;
			var totalWeight = 0;
			var score = PlayerProfile.score;
			List<Hint> hintPool = new List<Hint>();

			// Handle "generic" case
			if (root["generic"] != null)
			{
				var hints = root["generic"].AsArray;
				foreach (JSONNode hintNode in hints)
				{
					var hint = new Hint(hintNode);
					if (hint.minScore > score)
					{
						continue;
					}
					if (hint.maxScore < score)
					{
						continue;
					}
					// A difficulty of zero, the default, matches every bull.
					if (hint.difficulty > 0 && hint.difficulty != bullDifficulty)
					{
						continue;
					}
					if (exclusiveFound)
					{
						if (!hint.exclusive)
						{
							continue;
						}
					}
					else
					{
						// The first exclusive hint discards everything gathered so far, including
						// earlier generic hints.
						if (hint.exclusive)
						{
							exclusiveFound = true;
							hintPool.Clear();
							totalWeight = 0;
						}
					}
					
					hintPool.Add(hint);
					totalWeight += hint.weight;
				}
			}

			// While the player has no score against angus at rock_bar, round 1 reads the
			// angus_grip list and round 2 reads angus_spur instead of angus.
			if (
				bullId == "angus"
				&& PlayerProfile.GetMatchScore("rock_bar", "angus") <= 0
				&& round == 1
				)
			{
				bullId += "_grip";
			} 
			else if(
				bullId == "angus"
				&& PlayerProfile.GetMatchScore("rock_bar", "angus") <= 0
				&& round == 2
					)
			{
				bullId += "_spur";
			}

			// Handle bull-specific case
			if (root[bullId] != null)
			{
				var hints = root[bullId].AsArray;
				foreach (JSONNode hintNode in hints)
				{
					var hint = new Hint(hintNode);
					if (hint.minScore > score)
					{
						continue;
					}
					if (hint.maxScore < score)
					{
						continue;
					}
					if (hint.difficulty > 0 && hint.difficulty != bullDifficulty)
					{
						continue;
					}
					if (exclusiveFound)
					{
						if (!hint.exclusive)
						{
							continue;
						}
					}
					else
					{
						if (hint.exclusive)
						{
							exclusiveFound = true;
							hintPool.Clear();
							totalWeight = 0;
						}
					}
					
					hintPool.Add(hint);
					totalWeight += hint.weight;
				}
			}

			_chosenHint = null;

			// Weights are scaled to sum to 1, and the first hint whose running total reaches the
			// random roll wins. Weights 10 and 30 give totals 0.25 and 1.0, so a roll of 0.3 picks
			// the second. An empty pool leaves _chosenHint null.
			var weightScale = 1f / totalWeight;
			var rand = UnityEngine.Random.value;
			var cumulative = 0f;
			
			foreach (var hint in hintPool)
			{
				cumulative += hint.weight * weightScale;
				if (rand <= cumulative)
				{
					_chosenHint = hint.text;
					break;
				}
			}
			var text = GetComponent<TextMesh>();
			text.text = _chosenHint;
			
			var textWrap = GetComponent<Lib.UnityUtils.TextWrap>();
			textWrap.Update();
		}
		
		private void Update()
		{
			// Restores the chosen text if the TextMesh has been emptied. On the first frame the
			// text is non-empty, this component alone is destroyed.
			if (_chosenHint != null)
			{
				var text = GetComponent<TextMesh>();
				if (text.text == String.Empty)
				{
					text.text = _chosenHint;
				}
				else
				{
					GameObject.Destroy(this);
				}
			}
		}

		/// <summary>
		/// Reads fields from the node on each access; missing keys default to minScore 0, maxScore
		/// Int32.MaxValue, difficulty 0, weight 10 and exclusive false.
		/// </summary>
		internal struct Hint
		{
			private JSONNode _data;
			internal Hint(JSONNode data){
				_data = data;
			}
			internal string text { get { 
					return _data["text"].Value;
				} }
			internal int minScore { get { 
					if (_data["minScore"] != null)
					{
						return _data["minScore"].AsInt;
					}
					else
					{
						return 0;
					}
				} }
			internal int maxScore { get { 
					if (_data["maxScore"] != null)
					{
						return _data["maxScore"].AsInt;
					}
					else
					{
						return Int32.MaxValue;
					}
				} }
			internal int difficulty { get { 
					if (_data["difficulty"] != null)
					{
						return _data["difficulty"].AsInt;
					}
					else
					{
						return 0;
					}
				} }
			internal int weight { get {
					if (_data["weight"] != null)
					{
						return _data["weight"].AsInt;
					}
					else
					{
						return 10;
					}
				} }
			internal bool exclusive { get {
					if (_data["exclusive"] != null)
					{
						return _data["exclusive"].AsBool;
					}
					else
					{
						return false;
					}
				} }
		}
	}
}
