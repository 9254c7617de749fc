// Stand-in for Spine-Unity's SkeletonDataAsset: a named asset holding the SkeletonData the host builds in code.
namespace Spine {
    public class SkeletonDataAsset : UnityEngine.Object {
        /// <summary>
        /// Set by the host (there is no JSON or atlas to load).
        /// </summary>
        public SkeletonData skeletonData;

        public SkeletonData GetSkeletonData (bool quiet) {
            return skeletonData;
        }
    }
}
