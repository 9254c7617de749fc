// Stand-in for SimpleJSON's JSONClass: a JSON object keeping its keys in order; foreach yields KeyValuePair<string, JSONNode>.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode
    {
        private List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

        /// <summary>
        /// A missing key gives a missing node.
        /// </summary>
        public override JSONNode this[string key]
        {
            get
            {
                int index = IndexOf(key);
                return index < 0 ? JSONMissing.instance : _items[index].Value;
            }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Adding a key that is already present replaces its value in place.
        /// </summary>
        public void Add(string key, JSONNode item)
        {
            KeyValuePair<string, JSONNode> pair = new KeyValuePair<string, JSONNode>(key, item);
            int index = IndexOf(key);
            if (index < 0)
            {
                _items.Add(pair);
            }
            else
            {
                _items[index] = pair;
            }
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append(Quote(_items[i].Key)).Append(':').Append(_items[i].Value.ToString());
            }
            return sb.Append('}').ToString();
        }

        private int IndexOf(string key)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].Key == key)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
