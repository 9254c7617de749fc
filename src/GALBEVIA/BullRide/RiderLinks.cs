using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// Sits on the root of a rider skin prefab ("Riders/&lt;skin&gt;") and points RiderScript at
    /// the skin's parts: body and root, hat, head sprite and expressions, the joints to the saddle
    /// and those that break or loosen in a fall, where gear goes, and the animator controller
    /// suffix ("RiderControllers/Rider_Controller_&lt;modelSuffix&gt;").
    /// </summary>
    public class RiderLinks : MonoBehaviour
    {
        public string modelSuffix;

        public Transform riderRoot;
        public Transform riderBody;
        public Transform hat;

        public SpriteRenderer headSprite;
        public Sprite headNormal;
        public Sprite headAnchored;
        public Sprite headPanic;

        public HingeJoint[] connectionHinges;
        public Joint[] jointsToBreakOnFall;
        public HingeJoint[] jointsToLoosenOnFall;

        public float hatScale = 1f;
        public Vector3 hatOffset;
        public float chapsScale = 1f;
        public Vector3 chapsOffset;
        public float bootsScale = 1f;
        public Vector3 bootsOffset;
        public float glovesScale = 1f;
        public Vector3 glovesOffset;
        public float outfitScale = 1f;
        public Vector3 outfitOffset;

        // The Spur clip's animation event reaches the animator's object, this skin root; the
        // RiderScript that handles it sits on the parent "Rider".
        void SpurEvent()
        {
            transform.parent.SendMessage("SpurEvent");
        }
    }
}
