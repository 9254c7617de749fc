/*
 * Adds a stop-idle call and a color setter to the bull animation controller.
 */
using UnityEngine;
using GALBEVIA;
using GALBEVIA.BullRide;

namespace GALBEVIA.FrontEnd
{
	public class BullIdleAI : BullAnimationController
	{
		public void StopIdle()
		{
			StopAnim();
		}
		
		public void SetColor(Color value)
		{
			this.color = value;
		}
		
	}
}
