// Stand-in for the FuseBoxx ad/analytics service: logs events with Debug.Log and never has an ad to show.
using System.Collections;
using System.Text;
using UnityEngine;

namespace App
{
	public static class FuseBoxxManager
	{
		public const string ADZONE_DECLINE_ENERGY = "DeclineEnergy";

		/// <summary>
		/// Always false: no ad ever plays, so music is never held back for one.
		/// </summary>
		public static bool AdActive
		{
			get { return false; }
		}

		public static void RegisterEvent(string eventName, Hashtable parameters = null)
		{
			StringBuilder sb = new StringBuilder("FuseBoxx event: ").Append(eventName);
			if (parameters != null)
			{
				foreach (DictionaryEntry entry in parameters)
				{
					sb.Append(' ').Append(entry.Key).Append('=').Append(entry.Value);
				}
			}
			Debug.Log(sb.ToString());
		}

		/// <summary>
		/// No ad is available here, so nothing is shown; the request is only logged.
		/// </summary>
		public static void DisplayAdIfAvailable(string zone, bool option, bool preloadOnly)
		{
			Debug.Log("FuseBoxx: no ad available for zone " + zone);
		}
	}
}
