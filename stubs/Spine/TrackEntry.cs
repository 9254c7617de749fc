// Stand-in for the Spine runtime's TrackEntry: the animation playing on one AnimationState track and its time.
namespace Spine {
    public class TrackEntry {
        internal Animation animation;
        internal bool loop;
        internal float time;
        internal float lastTime = -1f;

        /// <summary>
        /// This entry's own speed, multiplied into every AnimationState.Update.
        /// </summary>
        public float timeScale = 1f;

        internal TrackEntry (Animation animation, bool loop) {
            this.animation = animation;
            this.loop = loop;
        }

        public Animation Animation { get { return animation; } }

        /// <summary>
        /// Seconds played. Keeps growing on a looping entry; stops at EndTime on a non-looping one.
        /// </summary>
        public float Time { get { return time; } }

        public float EndTime { get { return animation.Duration; } }
        public bool Loop { get { return loop; } }
    }
}
