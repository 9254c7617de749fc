using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// The "BullitTimeHandler" object of a trick's slow motion. The rider sends it TrickEnded when
    /// a trick ends; it passes that on as OnFinished, which ends the rider's trick.
    /// </summary>
    public class BullitTimeHandler : MonoBehaviour
    {
        public delegate void OnFinishedDelegate();
        public static event OnFinishedDelegate OnFinished;

        void TrickEnded()
        {
            if (OnFinished != null)
            {
                OnFinished();
            }
        }
    }
}
