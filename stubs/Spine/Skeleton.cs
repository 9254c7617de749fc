// Stand-in for the Spine runtime's Skeleton: position, tint and flip of a posed skeleton (no bones or drawing here).
namespace Spine {
    public class Skeleton {
        public float x;
        public float y;
        public float r = 1f;
        public float g = 1f;
        public float b = 1f;
        public float a = 1f;

        public bool FlipX { get; set; }

        /// <summary>
        /// Nothing to compute: the stand-in has no bones.
        /// </summary>
        public void UpdateWorldTransform () {
        }
    }
}
