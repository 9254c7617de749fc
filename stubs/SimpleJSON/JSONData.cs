// Stand-in for SimpleJSON's JSONData: a string, number or boolean value, kept as its text.
using System.Globalization;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        private string _value;
        // Strings are written quoted; numbers and booleans as they are.
        private bool _isString;

        public JSONData(string value)
        {
            _value = value;
            _isString = true;
        }

        public JSONData(int value)
        {
            _value = value.ToString(CultureInfo.InvariantCulture);
        }

        internal JSONData(string text, bool isString)
        {
            _value = text;
            _isString = isString;
        }

        public override string Value
        {
            get { return _value; }
        }

        public override string ToString()
        {
            return _isString ? Quote(_value) : _value;
        }
    }
}
