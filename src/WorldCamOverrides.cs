using UnityEngine;
using GALBEVIA.BullRide;
using Lib.UnityUtils;

/// <summary>
/// Applies the override once on Start, then removes itself; FollowCam keeps the value.
/// </summary>
public class WorldCamOverrides : MonoBehaviour {
	// need to make adjustments to world camera for specific worlds
	public float maxYOverride = float.MaxValue;

	void Start () {
		FollowCam.maxYOverride = maxYOverride;

		Destroy(this);
	}
}
