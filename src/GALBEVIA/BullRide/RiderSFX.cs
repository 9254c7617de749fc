using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// Sound switch on the rider's body, added by RiderScript off and turned on when the rider
    /// falls.
    /// </summary>
    public class RiderSFX : MonoBehaviour
    {
        public bool sfxEnabled;
    }
}
