/*
 * Editor-only assertion: calls are compiled out unless UNITY_EDITOR is defined, and a false
 * condition logs an error instead of throwing.
 */
using System.Diagnostics;
using UnityEngine;

namespace Lib
{
    public static class Debug
    {
        [Conditional("UNITY_EDITOR")]
        public static void Assert(bool comparison, string message = null)
        {
			if (!comparison)
            {
				if (message != null)
				{
					UnityEngine.Debug.LogError(message);
				}
				else
				{
					UnityEngine.Debug.LogError("Assertion Failed");
				}
            }
        }
    }
}
