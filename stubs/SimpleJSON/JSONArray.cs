// Stand-in for SimpleJSON's JSONArray: an ordered list of nodes; foreach yields JSONNode.
using System.Collections.Generic;
using System.Text;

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

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append(_items[i].ToString());
            }
            return sb.Append(']').ToString();
        }
    }
}
