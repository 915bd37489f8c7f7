/*
 * Converts a SerialNode tree to and from UTF-8 JSON text. Writing builds the whole document in a
 * StringBuilder through the recursive WriteNode, which picks a bare JSON value or a tagged object
 * for each node. Reading loads the whole stream into a string, parses it with the nested
 * JsonParser into ordered key/value lists, plain lists and boxed primitives, and ToNode maps those
 * back to nodes. ToNode tells the kind of a JSON object by its first key only, so the writer must
 * emit the tag first, as every branch of WriteNode does. Numbers written bare come back as int,
 * long or double, and converting them to the member type is left to the reader of the nodes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// JSON encoding of <see cref="SerialNode"/>s (UTF-8). Strings, booleans, int and double values are plain
    /// JSON values; other values and all structures are JSON objects whose first key starts with '$':
    /// <c>{"$c":tag,"$id":n,"m":{key:value,...},"list":[...]}</c> or <c>"dict":[k,v,k,v,...]</c>,
    /// <c>{"$ref":n}</c>, <c>{"$a":elementType,"$id":n,"items":[...]}</c>, <c>{"$e":enumType,"v":n}</c>,
    /// <c>{"$p":code,"v":text}</c> (other primitives), <c>{"$b":base64}</c>, <c>{"$img":base64}</c>,
    /// <c>{"$type":name}</c>, <c>{"$parsed":tag,"bin":base64}</c> or <c>"text":text</c>.
    /// </summary>
    internal static class JsonNodeCodec
    {
        /// <summary>
        /// Invariant culture keeps '.' as decimal separator and fixed number formats regardless of
        /// the machine's locale.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        #region Writing
        public static void Write(Stream stream, SerialNode root)
        {
            var sb = new StringBuilder();
            WriteNode(sb, root);
            // UTF-8 without a byte order mark; the stream is written to but neither flushed nor
            // closed here.
            byte[] bytes = new UTF8Encoding(false).GetBytes(sb.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteNode(StringBuilder sb, SerialNode node)
        {
            switch (node.Kind)
            {
                case SerialNodeKind.Null:
                    sb.Append("null");
                    break;
                case SerialNodeKind.Value:
                    // TypeImplied tells WriteValue that the reader will know the member type,
                    // which allows more numbers to be written bare.
                    WriteValue(sb, node.Value, node.TypeImplied);
                    break;
                case SerialNodeKind.Enum:
                    sb.Append("{\"$e\":");
                    WriteString(sb, node.TypeName);
                    // node.Value must be a boxed long, since the unboxing cast accepts no other
                    // type; ToNode reads it back with Convert.ToInt64.
                    sb.Append(",\"v\":").Append(((long)node.Value).ToString(Inv)).Append('}');
                    break;
                case SerialNodeKind.Bytes:
                case SerialNodeKind.Image:
                    // Bytes and Image share one layout and differ only in the tag key.
                    sb.Append(node.Kind == SerialNodeKind.Bytes ? "{\"$b\":" : "{\"$img\":");
                    WriteString(sb, Convert.ToBase64String((byte[])node.Value));
                    sb.Append('}');
                    break;
                case SerialNodeKind.Type:
                    sb.Append("{\"$type\":");
                    WriteString(sb, (string)node.Value);
                    sb.Append('}');
                    break;
                case SerialNodeKind.Ref:
                    sb.Append("{\"$ref\":").Append(node.Id.ToString(Inv)).Append('}');
                    break;
                case SerialNodeKind.Array:
                    sb.Append("{\"$a\":");
                    WriteString(sb, node.TypeName);
                    // $id is written so that $ref nodes elsewhere in the document can point to
                    // this array.
                    sb.Append(",\"$id\":").Append(node.Id.ToString(Inv)).Append(",\"items\":");
                    WriteItems(sb, node.Items);
                    sb.Append('}');
                    break;
                case SerialNodeKind.Parsed:
                    sb.Append("{\"$parsed\":");
                    WriteString(sb, node.TypeName);
                    // A string value takes the "text" form; any other value is taken as a byte
                    // array and written base64 under "bin".
                    if (node.Value is string)
                    {
                        sb.Append(",\"text\":");
                        WriteString(sb, (string)node.Value);
                    }
                    else
                    {
                        sb.Append(",\"bin\":");
                        WriteString(sb, Convert.ToBase64String((byte[])node.Value));
                    }
                    sb.Append('}');
                    break;
                case SerialNodeKind.Object:
                    sb.Append("{\"$c\":");
                    WriteString(sb, node.TypeName);
                    // "m" is always written, even when empty, and members keep their list order.
                    sb.Append(",\"$id\":").Append(node.Id.ToString(Inv)).Append(",\"m\":{");
                    for (int i = 0; i < node.Members.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        WriteString(sb, node.Members[i].Key);
                        sb.Append(':');
                        WriteNode(sb, node.Members[i].Value);
                    }
                    sb.Append('}');
                    if (node.CollectionKind != SerialCollectionKind.None)
                    {
                        // Dictionary items are written as one flat array alternating key and
                        // value.
                        sb.Append(node.CollectionKind == SerialCollectionKind.List ? ",\"list\":" : ",\"dict\":");
                        WriteItems(sb, node.Items);
                    }
                    sb.Append('}');
                    break;
            }
        }

        private static void WriteItems(StringBuilder sb, List<SerialNode> items)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteNode(sb, items[i]);
            }
            sb.Append(']');
        }

        private static void WriteValue(StringBuilder sb, object value, bool implied)
        {
            // Order matters: strings first, then implied bare numbers, then bool and int (always
            // bare), then finite doubles; anything else becomes a tagged {"$p":...} object.
            if (value is string)
            {
                WriteString(sb, (string)value);
            }
            else if (implied && IsBareNumber(value))
            {
                // Float and double use "R" so that they read back unchanged; other number types
                // use their default format. The parser returns int, long or double, so a byte 7
                // reads back as int 7, which is why this is done only when the type is implied.
                sb.Append(((IFormattable)value).ToString(value is float || value is double ? "R" : null, Inv));
            }
            else if (value is bool)
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (value is int)
            {
                sb.Append(((int)value).ToString(Inv));
            }
            else if (value is double && !double.IsNaN((double)value) && !double.IsInfinity((double)value))
            {
                string s = ((double)value).ToString("R", Inv);
                // A suffix keeps the number a double when read back: 3.0 formats as "3" and is
                // written "3.0", while "1E+20" already has an 'E' and is left alone.
                sb.Append(s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? s + ".0" : s);
            }
            else
            {
                string code, text;
                ToCode(value, out code, out text);
                sb.Append("{\"$p\":\"").Append(code).Append("\",\"v\":");
                WriteString(sb, text);
                sb.Append('}');
            }
        }

        private static bool IsBareNumber(object value)
        {
            if (value is float)
            {
                return !float.IsNaN((float)value) && !float.IsInfinity((float)value);
            }
            if (value is double)
            {
                return !double.IsNaN((double)value) && !double.IsInfinity((double)value);
            }
            // ulong and decimal are not listed, so they always take the $p form.
            return value is byte || value is sbyte || value is short || value is ushort || value is uint || value is long;
        }

        /// <summary>
        /// Gives the $p code and text for a value; types without a special code use their TypeCode
        /// name, so a non-implied long 5 becomes {"$p":"Int64","v":"5"}.
        /// </summary>
        private static void ToCode(object value, out string code, out string text)
        {
            if (value is Guid)
            {
                code = "guid";
                text = ((Guid)value).ToString();
                return;
            }
            if (value is TimeSpan)
            {
                code = "ts";
                // TimeSpan is stored as its tick count.
                text = ((TimeSpan)value).Ticks.ToString(Inv);
                return;
            }
            if (value is DateTime)
            {
                code = "dt";
                // ToBinary packs ticks and DateTimeKind into one long, which FromBinary unpacks.
                text = ((DateTime)value).ToBinary().ToString(Inv);
                return;
            }
            if (value is char)
            {
                code = "ch";
                text = ((char)value).ToString();
                return;
            }
            if (value is float)
            {
                code = "f4";
                // "R" keeps every digit; NaN and the infinities come out as the invariant
                // culture's symbols, which float.Parse accepts.
                text = ((float)value).ToString("R", Inv);
                return;
            }
            if (value is double)
            {
                code = "f8";
                text = ((double)value).ToString("R", Inv);
                return;
            }
            code = Type.GetTypeCode(value.GetType()).ToString();
            text = Convert.ToString(value, Inv);
        }

        /// <summary>
        /// Inverse of ToCode: the special codes first, then any TypeCode name.
        /// </summary>
        private static object FromCode(string code, string text)
        {
            switch (code)
            {
                case "guid": return new Guid(text);
                case "ts": return new TimeSpan(long.Parse(text, Inv));
                case "dt": return DateTime.FromBinary(long.Parse(text, Inv));
                case "ch": return text[0];
                case "f4": return float.Parse(text, NumberStyles.Float, Inv);
                case "f8": return double.Parse(text, NumberStyles.Float, Inv);
                default:
                    TypeCode tc;
                    // Accepts the TypeCode names ToCode writes; any other code throws.
                    if (!Enum.TryParse(code, out tc))
                    {
                        throw new SerializationException("Unknown value code " + code);
                    }
                    // Converts the invariant text to that type, e.g. ("Decimal", "1.5") gives
                    // 1.5m.
                    return Convert.ChangeType(text, tc, Inv);
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            // A null string becomes JSON null, as for the type names of untyped nodes.
            if (s == null)
            {
                sb.Append("null");
                return;
            }
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", Inv));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
        #endregion

        #region Reading
        public static SerialNode Read(Stream stream)
        {
            string text;
            // Detects a byte order mark if present, and leaveOpen true leaves the caller's stream
            // open after reading.
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
            {
                text = reader.ReadToEnd();
            }
            return ToNode(new JsonParser(text).ParseValue());
        }

        /// <summary>
        /// JSON objects become typed nodes according to their first key; every other parsed value
        /// becomes a Value node as it is.
        /// </summary>
        private static SerialNode ToNode(object json)
        {
            if (json == null)
            {
                return SerialNode.Null;
            }
            var obj = json as List<KeyValuePair<string, object>>;
            if (obj == null)
            {
                return new SerialNode(SerialNodeKind.Value) { Value = json };
            }
            if (obj.Count == 0)
            {
                throw new SerializationException("Empty JSON object is no serialized value.");
            }
            // Only the first key is positional; the other keys are found by name through Get, in
            // any order.
            string first = obj[0].Key;
            switch (first)
            {
                case "$c":
                    {
                        var node = new SerialNode(SerialNodeKind.Object)
                        {
                            TypeName = (string)obj[0].Value,
                            Id = Convert.ToInt32(Get(obj, "$id"), Inv),
                            Members = new List<KeyValuePair<string, SerialNode>>()
                        };
                        var members = Get(obj, "m") as List<KeyValuePair<string, object>>;
                        if (members != null)
                        {
                            foreach (KeyValuePair<string, object> kvp in members)
                            {
                                node.Members.Add(new KeyValuePair<string, SerialNode>(kvp.Key, ToNode(kvp.Value)));
                            }
                        }
                        object list = Get(obj, "list");
                        object dict = Get(obj, "dict");
                        // When both "list" and "dict" are present, "list" wins.
                        if (list != null)
                        {
                            node.CollectionKind = SerialCollectionKind.List;
                            node.Items = ToNodes(list);
                        }
                        else if (dict != null)
                        {
                            node.CollectionKind = SerialCollectionKind.Dictionary;
                            node.Items = ToNodes(dict);
                        }
                        return node;
                    }
                case "$ref":
                    return new SerialNode(SerialNodeKind.Ref) { Id = Convert.ToInt32(obj[0].Value, Inv) };
                case "$a":
                    return new SerialNode(SerialNodeKind.Array)
                    {
                        TypeName = (string)obj[0].Value,
                        Id = Convert.ToInt32(Get(obj, "$id"), Inv),
                        Items = ToNodes(Get(obj, "items"))
                    };
                case "$e":
                    // The enum number is read as a long, the same type the writer casts to.
                    return new SerialNode(SerialNodeKind.Enum) { TypeName = (string)obj[0].Value, Value = Convert.ToInt64(Get(obj, "v"), Inv) };
                case "$p":
                    return new SerialNode(SerialNodeKind.Value) { Value = FromCode((string)obj[0].Value, (string)Get(obj, "v")) };
                case "$b":
                    return new SerialNode(SerialNodeKind.Bytes) { Value = Convert.FromBase64String((string)obj[0].Value) };
                case "$img":
                    return new SerialNode(SerialNodeKind.Image) { Value = Convert.FromBase64String((string)obj[0].Value) };
                case "$type":
                    return new SerialNode(SerialNodeKind.Type) { Value = (string)obj[0].Value };
                case "$parsed":
                    {
                        // "text" is preferred; only without it is "bin" decoded from base64.
                        object textValue = Get(obj, "text");
                        return new SerialNode(SerialNodeKind.Parsed)
                        {
                            TypeName = (string)obj[0].Value,
                            Value = textValue != null ? textValue : Convert.FromBase64String((string)Get(obj, "bin"))
                        };
                    }
                default:
                    throw new SerializationException("Unknown JSON node '" + first + "'");
            }
        }

        private static List<SerialNode> ToNodes(object json)
        {
            // The value must be a JSON array, which the parser returns as List<object>.
            var list = (List<object>)json;
            var nodes = new List<SerialNode>(list.Count);
            foreach (object item in list)
            {
                nodes.Add(ToNode(item));
            }
            return nodes;
        }

        /// <summary>
        /// Linear search that returns the first match, so with repeated keys the first one counts;
        /// a missing key gives null.
        /// </summary>
        private static object Get(List<KeyValuePair<string, object>> obj, string key)
        {
            foreach (KeyValuePair<string, object> kvp in obj)
            {
                if (kvp.Key == key)
                {
                    return kvp.Value;
                }
            }
            return null;
        }

        /// <summary>Minimal JSON parser: objects as ordered key/value lists, arrays as lists, numbers as int/long/double.</summary>
        private class JsonParser
        {
            /// <summary>
            /// The whole document and _p, the cursor into it, advance together through a recursive
            /// descent.
            /// </summary>
            private readonly string _s;
            private int _p;

            public JsonParser(string s)
            {
                _s = s;
            }

            /// <summary>
            /// Dispatches on the next character; the literals must match exactly, and anything else
            /// is parsed as a number.
            /// </summary>
            public object ParseValue()
            {
                SkipWs();
                if (_p >= _s.Length)
                {
                    throw new SerializationException("Unexpected end of JSON.");
                }
                char c = _s[_p];
                if (c == '{')
                {
                    return ParseObject();
                }
                if (c == '[')
                {
                    return ParseArray();
                }
                if (c == '"')
                {
                    return ParseString();
                }
                if (Match("true"))
                {
                    return true;
                }
                if (Match("false"))
                {
                    return false;
                }
                if (Match("null"))
                {
                    return null;
                }
                return ParseNumber();
            }

            private List<KeyValuePair<string, object>> ParseObject()
            {
                var obj = new List<KeyValuePair<string, object>>();
                // Skips the opening brace. Keys are kept in document order, repeats included,
                // which ToNode's first-key rule relies on.
                _p++;
                SkipWs();
                if (_s[_p] == '}')
                {
                    _p++;
                    return obj;
                }
                while (true)
                {
                    SkipWs();
                    string key = ParseString();
                    SkipWs();
                    Expect(':');
                    obj.Add(new KeyValuePair<string, object>(key, ParseValue()));
                    SkipWs();
                    if (_s[_p] == ',')
                    {
                        _p++;
                        continue;
                    }
                    Expect('}');
                    return obj;
                }
            }

            private List<object> ParseArray()
            {
                var list = new List<object>();
                _p++;
                SkipWs();
                if (_s[_p] == ']')
                {
                    _p++;
                    return list;
                }
                while (true)
                {
                    list.Add(ParseValue());
                    SkipWs();
                    if (_s[_p] == ',')
                    {
                        _p++;
                        continue;
                    }
                    Expect(']');
                    return list;
                }
            }

            private string ParseString()
            {
                Expect('"');
                var sb = new StringBuilder();
                while (_s[_p] != '"')
                {
                    char c = _s[_p++];
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    char e = _s[_p++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            sb.Append((char)int.Parse(_s.Substring(_p, 4), NumberStyles.HexNumber, Inv));
                            _p += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
                _p++;
                return sb.ToString();
            }

            private object ParseNumber()
            {
                int start = _p;
                // Takes the longest run of number characters and leaves checking its form to
                // Parse.
                while (_p < _s.Length && "+-0123456789.eE".IndexOf(_s[_p]) >= 0)
                {
                    _p++;
                }
                string num = _s.Substring(start, _p - start);
                if (num.Length == 0)
                {
                    throw new SerializationException("Invalid JSON at " + start);
                }
                // A '.', 'e' or 'E' gives a double, otherwise a long narrowed to int when it fits:
                // "42" gives int 42, "3000000000" gives a long, "1e3" gives double 1000.
                if (num.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0)
                {
                    return double.Parse(num, NumberStyles.Float, Inv);
                }
                long l = long.Parse(num, NumberStyles.Integer, Inv);
                return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
            }

            private bool Match(string word)
            {
                // With a length limit, a word cut off at the end of the text compares unequal, so
                // no match is reported.
                if (string.CompareOrdinal(_s, _p, word, 0, word.Length) == 0)
                {
                    _p += word.Length;
                    return true;
                }
                return false;
            }

            private void Expect(char c)
            {
                // Checks the next character, consumes it, and throws with the current position
                // when it is missing or different.
                if (_p >= _s.Length || _s[_p] != c)
                {
                    throw new SerializationException("Invalid JSON: '" + c + "' expected at " + _p);
                }
                _p++;
            }

            private void SkipWs()
            {
                // char.IsWhiteSpace accepts more characters than the JSON whitespace set.
                while (_p < _s.Length && char.IsWhiteSpace(_s[_p]))
                {
                    _p++;
                }
            }
        }
        #endregion
    }
}
