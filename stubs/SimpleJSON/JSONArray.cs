// Stand-in for SimpleJSON's JSONArray: an ordered list of nodes; foreach yields JSONNode.
using System.Collections.Generic;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private List<JSONNode> _items = new List<JSONNode>();

        /// <summary>
        /// An index out of range gives a missing node.
        /// </summary>
        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= _items.Count)
                {
                    return JSONMissing.instance;
                }
                return _items[index];
            }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public void Add(JSONNode item)
        {
            _items.Add(item);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
