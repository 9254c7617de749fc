using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// Keeps a rider part in depth against the bull's saddle: zOffset in front of it while the
    /// bull faces its normal way, behind it when the bull is flipped. The rider registers the
    /// saddle and the bull reports its facing every frame.
    /// </summary>
    public class RiderZSorting : MonoBehaviour
    {
        public static bool flipped;
        public static Transform saddle;

        public float zOffset = 0.1f;

        void LateUpdate()
        {
            if (saddle == null)
            {
                return;
            }

            Vector3 position = transform.position;
            position.z = saddle.position.z + (flipped ? zOffset : -zOffset);
            transform.position = position;
        }
    }
}
