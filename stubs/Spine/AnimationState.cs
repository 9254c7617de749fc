// Stand-in for the Spine runtime's AnimationState: tracks of playing animations, advanced by Update and fired by Apply.
using System;
using System.Collections.Generic;

namespace Spine {
    public delegate void StartEndDelegate (AnimationState state, int trackIndex);

    public delegate void EventDelegate (AnimationState state, int trackIndex, Event e);

    public delegate void CompleteDelegate (AnimationState state, int trackIndex, int loopCount);

    public class AnimationState {
        private SkeletonData data;
        private List<TrackEntry> tracks = new List<TrackEntry>();

        /// <summary>
        /// Fired by SetAnimation, once the new entry is current.
        /// </summary>
        public event StartEndDelegate Start;

        /// <summary>
        /// Fired by Apply for each keyed event whose time has been passed.
        /// </summary>
        public event EventDelegate Event;

        /// <summary>
        /// Fired by Apply when a non-looping entry reaches its end, and at the end of each loop of
        /// a looping one. loopCount is the number of times the end has been reached.
        /// </summary>
        public event CompleteDelegate Complete;

        public AnimationState (SkeletonData data) {
            this.data = data;
        }

        public void SetAnimation (int trackIndex, string animationName, bool loop) {
            Animation animation = data.FindAnimation(animationName);
            if (animation == null)
                throw new ArgumentException("Animation not found: " + animationName);

            while (tracks.Count <= trackIndex)
                tracks.Add(null);
            tracks[trackIndex] = new TrackEntry(animation, loop);

            if (Start != null)
                Start(this, trackIndex);
        }

        public void ClearTrack (int trackIndex) {
            if (trackIndex < tracks.Count)
                tracks[trackIndex] = null;
        }

        public TrackEntry GetCurrent (int trackIndex) {
            if (trackIndex < tracks.Count)
                return tracks[trackIndex];
            return null;
        }

        public void Update (float delta) {
            for (int i = 0; i < tracks.Count; i++) {
                TrackEntry entry = tracks[i];
                if (entry == null)
                    continue;
                entry.time += delta * entry.timeScale;
                if (!entry.loop && entry.time > entry.EndTime)
                    entry.time = entry.EndTime;
            }
        }

        /// <summary>
        /// Applies each track from the time of its last Apply to its current time, firing Event
        /// and Complete. A handler that sets or clears the track ends the old entry's callbacks.
        /// </summary>
        public void Apply (Skeleton skeleton) {
            for (int i = 0; i < tracks.Count; i++) {
                TrackEntry entry = tracks[i];
                if (entry == null)
                    continue;

                float lastTime = entry.lastTime;
                float time = entry.time;
                float endTime = entry.EndTime;
                entry.lastTime = time;

                List<Event> fired = new List<Event>();
                entry.animation.Apply(skeleton, lastTime, time, entry.loop, fired);

                bool replaced = false;
                for (int j = 0; j < fired.Count && !replaced; j++) {
                    if (Event != null)
                        Event(this, i, fired[j]);
                    replaced = GetCurrent(i) != entry;
                }
                if (replaced)
                    continue;

                bool complete;
                if (entry.loop)
                    complete = lastTime % endTime > time % endTime;
                else
                    complete = lastTime < endTime && time >= endTime;
                if (complete && Complete != null)
                    Complete(this, i, endTime > 0 ? (int)(time / endTime) : 1);
            }
        }
    }
}
