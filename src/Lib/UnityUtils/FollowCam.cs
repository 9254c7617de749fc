/*
 * Each LateUpdate, moves its object to the target's position on the enabled axes and clamps each
 * tracked axis to this instance's min/max box. Untracked axes keep their current value. The y axis
 * is also capped by a static limit that every instance shares. Running in LateUpdate lets the
 * target finish its own movement for the frame first.
 */
using UnityEngine;

namespace Lib.UnityUtils
{
    public class FollowCam : MonoBehaviour
    {
        public GameObject target;
        public bool trackX;
        public bool trackY;
        public bool trackZ;

        /// <summary>
        /// Infinite defaults leave every axis unclamped until bounds are set.
        /// </summary>
        public Vector3 min = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
        public Vector3 max = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

        // Highest y followed; set per venue by WorldCamOverrides.
        public static float maxYOverride = float.MaxValue;

        public void MakeTarget(GameObject newTarget)
        {
            target = newTarget;
        }

        private void LateUpdate()
        {
            Vector3 newPosition = new Vector3();
            if (trackX)
            {
                newPosition.x = target.transform.position.x;
                if (newPosition.x < min.x)
                {
                    newPosition.x = min.x;
                }
                else if (newPosition.x > max.x)
                {
                    newPosition.x = max.x;
                }
            }
            else
            {
                // An untracked axis copies the current position, so the object stays where it was
                // placed or where other code moved it.
                newPosition.x = transform.position.x;
            }

            if (trackY)
            {
                newPosition.y = target.transform.position.y;
                if (newPosition.y < min.y)
                {
                    newPosition.y = min.y;
                }
                else if (newPosition.y > max.y)
                {
                    newPosition.y = max.y;
                }
                // This cap is applied after the min/max clamp, so it overrides max.y; for example,
                // target y 50 with max.y 40 and an override of 30 gives 30.
                if (newPosition.y > maxYOverride)
                {
                    newPosition.y = maxYOverride;
                }
            }
            else
            {
                newPosition.y = transform.position.y;
            }

            if (trackZ)
            {
                newPosition.z = target.transform.position.z;
                if (newPosition.z < min.z)
                {
                    newPosition.z = min.z;
                }
                else if (newPosition.z > max.z)
                {
                    newPosition.z = max.z;
                }
            }
            else
            {
                newPosition.z = transform.position.z;
            }

            transform.position = newPosition;
        }
    }
}
