// Stand-in for the Spine runtime's Animation: a named set of timelines with a duration, built in code by the host.
using System.Collections.Generic;

namespace Spine {
    public class Animation {
        /// <summary>
        /// The game reads this lowercase field as well as Name.
        /// </summary>
        internal string name;
        private List<Timeline> timelines;
        private float duration;

        public Animation (string name, List<Timeline> timelines, float duration) {
            this.name = name;
            this.timelines = timelines;
            this.duration = duration;
        }

        public string Name { get { return name; } }
        public float Duration { get { return duration; } }

        /// <summary>
        /// Applies every timeline for the span from lastTime to time. A looping animation maps
        /// both times into its first loop, so the span wraps at the end. A negative lastTime
        /// (nothing applied yet) stays as it is, so events keyed at 0 fire.
        /// </summary>
        public void Apply (Skeleton skeleton, float lastTime, float time, bool loop, List<Event> events) {
            if (loop && duration != 0) {
                time %= duration;
                if (lastTime > 0)
                    lastTime %= duration;
            }
            for (int i = 0; i < timelines.Count; i++)
                timelines[i].Apply(skeleton, lastTime, time, events, 1f);
        }
    }
}
