// Stand-in for the Spine runtime's Event: one firing of an EventData, handed to AnimationState.Event handlers.
namespace Spine {
    public class Event {
        private EventData data;

        public Event (EventData data) {
            this.data = data;
        }

        public EventData Data { get { return data; } }
    }
}
