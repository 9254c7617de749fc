/*
 * Every frame, moves its object to a screen anchor and converts that point back to a world
 * position. The anchor is a corner, an edge midpoint or the centre; the *_ONLY modes instead take
 * the object's own projected screen point and pin one axis to a screen edge. The screen point is
 * shifted by a pixel offset and unprojected through the chosen camera, which is Camera.main by
 * default. The result keeps the object's own z, then gets a world offset added.
 */
using UnityEngine;

namespace Lib.UnityUtils
{
    public class AlignToScreen : MonoBehaviour
    {
        public enum AlignMode
        {
            TOP_LEFT,
            TOP,
            TOP_RIGHT,
            LEFT,
            CENTER,
            RIGHT,
            BOTTOM_LEFT,
            BOTTOM,
            BOTTOM_RIGHT,

            TOP_ONLY,
            BOTTOM_ONLY,
            LEFT_ONLY,
            RIGHT_ONLY
        }

        public AlignMode alignMode = AlignMode.CENTER;
        public Vector3 pixelOffset;
        public Vector3 worldOffset;
        public Camera cameraToUse;

        void Start ()
        {
            
        }
        
        void Update ()
        {
			RefreshLayout();
        }

        public void RefreshLayout()
        {
			// The fallback is stored in the field, so later frames reuse this camera instead of
			// looking it up again.
			if (cameraToUse == null)
            {
				cameraToUse = Camera.main;
            }

            //Determine base position of the object
			Vector3 alignPosition = Vector3.zero;
			// Screen space starts at the bottom-left, so BOTTOM_LEFT keeps (0,0) and the top
			// anchors use Screen.height; for example, CENTER on a 1136x640 screen gives (568,
			// 320).
			switch (alignMode)
			{
				case AlignMode.TOP_LEFT:
					alignPosition.y = Screen.height;
					break;
				case AlignMode.TOP:
					alignPosition.x = Screen.width * 0.5f;
					alignPosition.y = Screen.height;
					break;
				case AlignMode.TOP_RIGHT:
					alignPosition.x = Screen.width;
					alignPosition.y = Screen.height;
					break;
				case AlignMode.LEFT:
					alignPosition.y = Screen.height * 0.5f;
					break;
				case AlignMode.CENTER:
					alignPosition.x = Screen.width * 0.5f;
					alignPosition.y = Screen.height * 0.5f;
					break;
				case AlignMode.RIGHT:
					alignPosition.x = Screen.width;
					alignPosition.y = Screen.height * 0.5f;
					break;
				case AlignMode.BOTTOM_LEFT:
					break;
				case AlignMode.BOTTOM:
					alignPosition.x = Screen.width * 0.5f;
					break;
				case AlignMode.BOTTOM_RIGHT:
					alignPosition.x = Screen.width;
					break;

				// The *_ONLY modes keep the object's current screen coordinate on the free axis,
				// so it snaps along one axis only, and the projected z keeps its depth from the
				// camera.
				case AlignMode.TOP_ONLY:
					alignPosition = cameraToUse.WorldToScreenPoint(transform.position);
					alignPosition.y = Screen.height;
					break;
				case AlignMode.BOTTOM_ONLY:
					alignPosition = cameraToUse.WorldToScreenPoint(transform.position);
					alignPosition.y = 0;
					break;
				case AlignMode.LEFT_ONLY:
					alignPosition = cameraToUse.WorldToScreenPoint(transform.position);
					alignPosition.x = 0;
					break;
				case AlignMode.RIGHT_ONLY:
					alignPosition = cameraToUse.WorldToScreenPoint(transform.position);
					alignPosition.x = Screen.width;
					break;

				default:

					break;
			}

			//Add Pixel Offset
			alignPosition += pixelOffset;

			//Convert to World Position
			Vector3 worldPosition = cameraToUse.ScreenToWorldPoint(alignPosition);
			// Restoring the object's own z leaves its depth unchanged, so only x and y follow the
			// screen anchor.
			worldPosition.z = transform.position.z;
			worldPosition += worldOffset;

			//Set
			transform.position = worldPosition;            
        }
    }
}
