// Stand-in for the Spine runtime's EventData: the named definition of an animation event.
namespace Spine {
    public class EventData {
        private string name;

        public EventData (string name) {
            this.name = name;
        }

        public string Name { get { return name; } }
    }
}
