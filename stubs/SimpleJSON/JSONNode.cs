// Stand-in for SimpleJSON's JSONNode: the base node with key and index lookups, value conversions and null-like missing nodes.
using System.Globalization;

namespace SimpleJSON
{
    /// <summary>
    /// A lookup that finds nothing gives a missing node: it compares equal to null, its Value is
    /// "", its string conversion is null, its numbers are 0 and its AsArray / AsObject are empty.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return JSONMissing.instance; }
        }

        public virtual JSONNode this[int index]
        {
            get { return JSONMissing.instance; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        /// <summary>
        /// This node if it is an array, else null.
        /// </summary>
        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        /// <summary>
        /// This node if it is an object, else null.
        /// </summary>
        public virtual JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        /// <summary>
        /// 0 when Value is not an integer.
        /// </summary>
        public int AsInt
        {
            get
            {
                int result;
                int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
                return result;
            }
        }

        /// <summary>
        /// 0 when Value is not a number.
        /// </summary>
        public float AsFloat
        {
            get
            {
                float result;
                float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                return result;
            }
        }

        /// <summary>
        /// True only for a "true" value (any case).
        /// </summary>
        public bool AsBool
        {
            get
            {
                bool result;
                bool.TryParse(Value, out result);
                return result;
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = ReferenceEquals(a, null) || a is JSONMissing;
            bool bNull = ReferenceEquals(b, null) || b is JSONMissing;
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static string Quote(string text)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length + 2);
            sb.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
            return sb.ToString();
        }
    }
}
