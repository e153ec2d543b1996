using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Alsanex.UnityLib.Utilities.Parsers
{
    /// <summary>
    /// JSON to and from Hashtable (objects), ArrayList (arrays), string, bool, null and numbers.
    /// </summary>
    public static class MiniJSON
    {
        public static object jsonDecode(string aJson)
        {
            // Numbers come back as float.
            return jsonDecode(aJson, false);
        }

        /// <summary>
        /// Numbers come back as boxed float, or as boxed double when aNumbersAsDouble is set.
        /// Invalid JSON gives null.
        /// </summary>
        public static object jsonDecode(string aJson, bool aNumbersAsDouble)
        {
            // Null input, the literal null and invalid JSON all give null and cannot be told
            // apart.
            if (aJson == null)
                return null;
            var theParser = new Parser(aJson, aNumbersAsDouble);
            try
            {
                object theValue = theParser.ParseValue();
                // Only whitespace may follow the value; "{} x" as a whole gives null.
                theParser.SkipWhitespace();
                return theParser.AtEnd ? theValue : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static string jsonEncode(object aValue)
        {
            var theBuilder = new StringBuilder();
            EncodeValue(aValue, theBuilder);
            return theBuilder.ToString();
        }

        private static void EncodeValue(object aValue, StringBuilder aBuilder)
        {
            switch (aValue)
            {
                case null:
                    aBuilder.Append("null");
                    break;
                case string theString:
                    EncodeString(theString, aBuilder);
                    break;
                case bool theBool:
                    aBuilder.Append(theBool ? "true" : "false");
                    break;
                // Dictionaries are matched before lists, so a type implementing both is written as
                // an object.
                case IDictionary theDictionary:
                    aBuilder.Append('{');
                    bool isFirst = true;
                    foreach (DictionaryEntry theEntry in theDictionary)
                    {
                        if (!isFirst)
                            aBuilder.Append(',');
                        isFirst = false;
                        // Keys are written through ToString, so a non-string key comes back as a
                        // string.
                        EncodeString(theEntry.Key.ToString(), aBuilder);
                        aBuilder.Append(':');
                        EncodeValue(theEntry.Value, aBuilder);
                    }
                    aBuilder.Append('}');
                    break;
                case IList theList:
                    aBuilder.Append('[');
                    for (int i = 0; i < theList.Count; i++)
                    {
                        if (i > 0)
                            aBuilder.Append(',');
                        EncodeValue(theList[i], aBuilder);
                    }
                    aBuilder.Append(']');
                    break;
                // SByte through Decimal covers every built-in integer and floating type; the
                // invariant culture keeps '.' as the decimal point on any device locale.
                case IConvertible theNumber when theNumber.GetTypeCode() >= TypeCode.SByte && theNumber.GetTypeCode() <= TypeCode.Decimal:
                    aBuilder.Append(theNumber.ToString(CultureInfo.InvariantCulture));
                    break;
                default:
                    // Char, DateTime and other types are written as their ToString text.
                    EncodeString(aValue.ToString(), aBuilder);
                    break;
            }
        }

        private static void EncodeString(string aString, StringBuilder aBuilder)
        {
            aBuilder.Append('"');
            foreach (char c in aString)
            {
                switch (c)
                {
                    case '"': aBuilder.Append("\\\""); break;
                    case '\\': aBuilder.Append("\\\\"); break;
                    case '\b': aBuilder.Append("\\b"); break;
                    case '\f': aBuilder.Append("\\f"); break;
                    case '\n': aBuilder.Append("\\n"); break;
                    case '\r': aBuilder.Append("\\r"); break;
                    case '\t': aBuilder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            aBuilder.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            aBuilder.Append(c);
                        break;
                }
            }
            aBuilder.Append('"');
        }

        /// <summary>
        /// Recursive descent over the text; any malformed input throws FormatException.
        /// </summary>
        private class Parser
        {
            private readonly string _Json;
            private readonly bool _NumbersAsDouble;
            private int _Index;

            public Parser(string aJson, bool aNumbersAsDouble)
            {
                _Json = aJson;
                _NumbersAsDouble = aNumbersAsDouble;
            }

            public bool AtEnd { get { return _Index >= _Json.Length; } }

            public void SkipWhitespace()
            {
                while (!AtEnd && char.IsWhiteSpace(_Json[_Index]))
                    _Index++;
            }

            private char Next()
            {
                if (AtEnd)
                    throw new FormatException("Unexpected end of JSON");
                return _Json[_Index++];
            }

            private void Expect(string aWord)
            {
                // Only as much of the text as remains is compared, so a cut-off "tru" at the end
                // fails too.
                if (string.CompareOrdinal(_Json, _Index, aWord, 0, aWord.Length) != 0)
                    throw new FormatException("Unexpected token at " + _Index);
                _Index += aWord.Length;
            }

            public object ParseValue()
            {
                SkipWhitespace();
                if (AtEnd)
                    throw new FormatException("Unexpected end of JSON");
                char c = _Json[_Index];
                switch (c)
                {
                    case '{': return ParseObject();
                    case '[': return ParseArray();
                    case '"': return ParseString();
                    case 't': Expect("true"); return true;
                    case 'f': Expect("false"); return false;
                    // A null inside an object is still stored under its key.
                    case 'n': Expect("null"); return null;
                    default:
                        if (c == '-' || (c >= '0' && c <= '9'))
                            return ParseNumber();
                        throw new FormatException("Unexpected character at " + _Index);
                }
            }

            private Hashtable ParseObject()
            {
                var theTable = new Hashtable();
                // Steps over the '{' that ParseValue saw.
                _Index++;
                SkipWhitespace();
                if (!AtEnd && _Json[_Index] == '}')
                {
                    _Index++;
                    return theTable;
                }
                while (true)
                {
                    SkipWhitespace();
                    // Keys must be quoted strings.
                    if (AtEnd || _Json[_Index] != '"')
                        throw new FormatException("Expected a key at " + _Index);
                    string theKey = ParseString();
                    SkipWhitespace();
                    if (Next() != ':')
                        throw new FormatException("Expected ':' at " + _Index);
                    // A repeated key overwrites the earlier one, so the last value wins.
                    theTable[theKey] = ParseValue();
                    SkipWhitespace();
                    char c = Next();
                    if (c == '}')
                        return theTable;
                    if (c != ',')
                        throw new FormatException("Expected ',' or '}' at " + _Index);
                }
            }

            private ArrayList ParseArray()
            {
                var theList = new ArrayList();
                _Index++;
                SkipWhitespace();
                if (!AtEnd && _Json[_Index] == ']')
                {
                    _Index++;
                    return theList;
                }
                while (true)
                {
                    // A value is required after each comma, so "[1,]" is rejected.
                    theList.Add(ParseValue());
                    SkipWhitespace();
                    char c = Next();
                    if (c == ']')
                        return theList;
                    if (c != ',')
                        throw new FormatException("Expected ',' or ']' at " + _Index);
                }
            }

            private string ParseString()
            {
                var theBuilder = new StringBuilder();
                _Index++;
                while (true)
                {
                    char c = Next();
                    if (c == '"')
                        return theBuilder.ToString();
                    if (c != '\\')
                    {
                        // Any character except backslash is copied as it is, control characters
                        // included.
                        theBuilder.Append(c);
                        continue;
                    }
                    c = Next();
                    switch (c)
                    {
                        // The escaped slash is accepted as in JSON.
                        case '"': case '\\': case '/': theBuilder.Append(c); break;
                        case 'b': theBuilder.Append('\b'); break;
                        case 'f': theBuilder.Append('\f'); break;
                        case 'n': theBuilder.Append('\n'); break;
                        case 'r': theBuilder.Append('\r'); break;
                        case 't': theBuilder.Append('\t'); break;
                        case 'u':
                            // Exactly four hex digits must follow. A surrogate pair comes as two
                            // escapes, and the two chars together form the character.
                            if (_Index + 4 > _Json.Length || !int.TryParse(_Json.Substring(_Index, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int theCode))
                                throw new FormatException("Bad \\u escape at " + _Index);
                            theBuilder.Append((char)theCode);
                            _Index += 4;
                            break;
                        default:
                            throw new FormatException("Bad escape at " + _Index);
                    }
                }
            }

            private object ParseNumber()
            {
                int theStart = _Index;
                // Collects a run of number characters and leaves the checking to double.TryParse:
                // "1.5e3" gives 1500.
                while (!AtEnd && "+-0123456789.eE".IndexOf(_Json[_Index]) >= 0)
                    _Index++;
                if (!double.TryParse(_Json.Substring(theStart, _Index - theStart), NumberStyles.Float, CultureInfo.InvariantCulture, out double theNumber))
                    throw new FormatException("Bad number at " + theStart);
                // Float keeps about 7 digits, so 16777217 comes back as 16777216.
                return _NumbersAsDouble ? (object)theNumber : (float)theNumber;
            }
        }
    }
}
