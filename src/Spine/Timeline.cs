/*
 * Contract to apply a time span to a skeleton, collecting fired events, with an alpha weight.
 */
using System.Collections.Generic;

namespace Spine {
    public interface Timeline {
        void Apply (Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);
    }
}
