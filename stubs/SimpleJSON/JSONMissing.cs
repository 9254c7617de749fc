// Stand-in for SimpleJSON's node for a missing key or index (and a JSON null): equal to null, empty when read.
namespace SimpleJSON
{
    internal sealed class JSONMissing : JSONNode
    {
        internal static readonly JSONMissing instance = new JSONMissing();

        public override JSONArray AsArray
        {
            get { return new JSONArray(); }
        }

        public override JSONClass AsObject
        {
            get { return new JSONClass(); }
        }

        public override string ToString()
        {
            return "null";
        }
    }
}
