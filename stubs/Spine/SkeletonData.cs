// Stand-in for the Spine runtime's SkeletonData: the animations of a skeleton, built in code by the host.
using System.Collections.Generic;

namespace Spine {
    public class SkeletonData {
        private List<Animation> animations = new List<Animation>();

        public List<Animation> Animations { get { return animations; } }

        /// <summary>
        /// The first animation named animationName, or null.
        /// </summary>
        public Animation FindAnimation (string animationName) {
            for (int i = 0; i < animations.Count; i++) {
                if (animations[i].name == animationName)
                    return animations[i];
            }
            return null;
        }
    }
}
