// Stand-in for Spine-Unity's SkeletonAnimation: the component that builds a skeleton and state from its asset and plays it each frame.
using UnityEngine;

namespace Spine {
    public class SkeletonAnimation : MonoBehaviour {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        /// <summary>
        /// The animation the inspector sets to play from the start (none when empty).
        /// </summary>
        public string animationName;
        public bool loop;

        /// <summary>
        /// Built in Awake from skeletonDataAsset; both stay null without an asset.
        /// </summary>
        public Skeleton skeleton;
        public AnimationState state;

        private void Awake () {
            if (skeletonDataAsset == null)
                return;
            skeleton = new Skeleton();
            state = new AnimationState(skeletonDataAsset.GetSkeletonData(false));
            if (!string.IsNullOrEmpty(animationName))
                state.SetAnimation(0, animationName, loop);
        }

        private void Update () {
            if (state == null)
                return;
            state.Update(Time.deltaTime * timeScale);
            state.Apply(skeleton);
        }
    }
}
