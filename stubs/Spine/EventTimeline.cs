// Stand-in for the Spine runtime's EventTimeline: keyed events that Apply fires when their time falls in (lastTime, time].
using System.Collections.Generic;

namespace Spine {
    public class EventTimeline : Timeline {
        private List<float> frames = new List<float>();
        private List<Event> events = new List<Event>();

        /// <summary>
        /// Keys e at time (seconds from the animation start). Frames stay sorted by time; equal
        /// times fire in the order they were added.
        /// </summary>
        public void AddFrame (float time, Event e) {
            int index = frames.Count;
            while (index > 0 && frames[index - 1] > time)
                index--;
            frames.Insert(index, time);
            events.Insert(index, e);
        }

        public void Apply (Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha) {
            if (lastTime > time) {
                // A looping animation wrapped: fire the rest of the old loop, then the new loop
                // from its start (events keyed at 0 included).
                Apply(skeleton, lastTime, float.MaxValue, firedEvents, alpha);
                lastTime = -1f;
            }
            for (int i = 0; i < frames.Count; i++) {
                if (frames[i] > lastTime && frames[i] <= time)
                    firedEvents.Add(events[i]);
            }
        }
    }
}
