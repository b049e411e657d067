// Stand-in for the JSONObject plugin (global namespace): a JSON value tree that parses and prints
// real JSON. An OBJECT keeps its field names in `keys` and the values in `list` (same order);
// a STRING keeps its unescaped text in `str`; a NUMBER keeps its value in `n` and its source text
// in `str`; a BOOL keeps `b`. A blank `new JSONObject()` is NULL and prints "null".
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL,
        BAKED
    }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public float n;
    public bool b;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
    }

    public JSONObject(string json)
    {
        Parse(json);
    }

    // maxDepth, storeExcessLevels and strict change nothing here: the whole text is parsed.
    public JSONObject(string json, int maxDepth, bool storeExcessLevels, bool strict)
    {
        Parse(json);
    }

    public int Count
    {
        get { return list.Count; }
    }

    public bool IsNull
    {
        get { return type == Type.NULL; }
    }

    public bool IsString
    {
        get { return type == Type.STRING; }
    }

    public bool IsNumber
    {
        get { return type == Type.NUMBER; }
    }

    public bool IsBool
    {
        get { return type == Type.BOOL; }
    }

    public bool IsObject
    {
        get { return type == Type.OBJECT; }
    }

    public bool IsArray
    {
        get { return type == Type.ARRAY; }
    }

    public JSONObject this[int index]
    {
        // An index past the end throws here, unlike the JSONObject plugin, which returns null when
        // the list has no element at that index.
        get { return list[index]; }
    }

    public JSONObject this[string name]
    {
        get { return GetField(name); }
    }

    public static JSONObject StringObject(string value)
    {
        if (value == null)
        {
            return new JSONObject();
        }
        JSONObject o = new JSONObject(Type.STRING);
        o.str = value;
        return o;
    }

    public static JSONObject NumberObject(double value)
    {
        JSONObject o = new JSONObject(Type.NUMBER);
        o.n = (float)value;
        o.str = value.ToString("R", CultureInfo.InvariantCulture);
        return o;
    }

    public static JSONObject BoolObject(bool value)
    {
        JSONObject o = new JSONObject(Type.BOOL);
        o.b = value;
        return o;
    }

    public void Add(string value)
    {
        Add(StringObject(value));
    }

    public void Add(int value)
    {
        Add(NumberObject(value));
    }

    public void Add(float value)
    {
        Add(NumberObject(value));
    }

    public void Add(bool value)
    {
        Add(BoolObject(value));
    }

    public void Add(JSONObject value)
    {
        if (type == Type.NULL)
        {
            type = Type.ARRAY;
        }
        list.Add(value ?? new JSONObject());
    }

    public void AddField(string name, string value)
    {
        AddField(name, StringObject(value));
    }

    public void AddField(string name, int value)
    {
        AddField(name, NumberObject(value));
    }

    public void AddField(string name, float value)
    {
        AddField(name, NumberObject(value));
    }

    public void AddField(string name, bool value)
    {
        AddField(name, BoolObject(value));
    }

    public void AddField(string name, JSONObject value)
    {
        if (type == Type.NULL)
        {
            type = Type.OBJECT;
        }
        keys.Add(name);
        list.Add(value ?? new JSONObject());
    }

    public void SetField(string name, JSONObject value)
    {
        int index = keys.IndexOf(name);
        if (index < 0)
        {
            AddField(name, value);
        }
        else
        {
            list[index] = value ?? new JSONObject();
        }
    }

    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT)
        {
            return null;
        }
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public bool HasField(string name)
    {
        return GetField(name) != null;
    }

    public override string ToString()
    {
        return print();
    }

    public string print(bool pretty = false)
    {
        StringBuilder sb = new StringBuilder();
        Print(sb, pretty, 0);
        return sb.ToString();
    }

    private void Print(StringBuilder sb, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.STRING:
                PrintString(sb, str);
                break;
            case Type.NUMBER:
                sb.Append(NumberText());
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.BAKED:
                sb.Append(str);
                break;
            case Type.OBJECT:
            case Type.ARRAY:
                bool isObject = type == Type.OBJECT;
                sb.Append(isObject ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    if (pretty)
                    {
                        sb.Append('\n').Append('\t', depth + 1);
                    }
                    if (isObject)
                    {
                        PrintString(sb, keys[i]);
                        sb.Append(pretty ? ": " : ":");
                    }
                    list[i].Print(sb, pretty, depth + 1);
                }
                if (pretty && list.Count > 0)
                {
                    sb.Append('\n').Append('\t', depth);
                }
                sb.Append(isObject ? '}' : ']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    private string NumberText()
    {
        double parsed;
        if (!string.IsNullOrEmpty(str) && double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
        {
            return str;
        }
        return n.ToString("R", CultureInfo.InvariantCulture);
    }

    private static void PrintString(StringBuilder sb, string text)
    {
        sb.Append('"');
        foreach (char c in text ?? string.Empty)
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
                    if (c < 0x20)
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
    }

    // Parsing: text that is not JSON leaves a NULL object.
    private void Parse(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return;
        }
        int pos = 0;
        JSONObject parsed = new Parser(json).ParseDocument(ref pos);
        if (parsed != null)
        {
            CopyFrom(parsed);
        }
    }

    private void CopyFrom(JSONObject other)
    {
        type = other.type;
        list = other.list;
        keys = other.keys;
        str = other.str;
        n = other.n;
        b = other.b;
    }

    private class Parser
    {
        private readonly string text;

        public Parser(string text)
        {
            this.text = text;
        }

        public JSONObject ParseDocument(ref int pos)
        {
            try
            {
                JSONObject value = ParseValue(ref pos);
                SkipSpace(ref pos);
                return pos == text.Length ? value : null;
            }
            catch (System.FormatException)
            {
                return null;
            }
        }

        private void SkipSpace(ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        private char Peek(int pos)
        {
            if (pos >= text.Length)
            {
                throw new System.FormatException("unexpected end of JSON");
            }
            return text[pos];
        }

        private void Expect(ref int pos, char c)
        {
            if (Peek(pos) != c)
            {
                throw new System.FormatException("expected '" + c + "' at " + pos);
            }
            pos++;
        }

        private JSONObject ParseValue(ref int pos)
        {
            SkipSpace(ref pos);
            char c = Peek(pos);
            if (c == '{')
            {
                return ParseObject(ref pos);
            }
            if (c == '[')
            {
                return ParseArray(ref pos);
            }
            if (c == '"')
            {
                return StringObject(ParseString(ref pos));
            }
            if (Word(ref pos, "true"))
            {
                return BoolObject(true);
            }
            if (Word(ref pos, "false"))
            {
                return BoolObject(false);
            }
            if (Word(ref pos, "null"))
            {
                return new JSONObject();
            }
            return ParseNumber(ref pos);
        }

        private bool Word(ref int pos, string word)
        {
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) == 0)
            {
                pos += word.Length;
                return true;
            }
            return false;
        }

        private JSONObject ParseObject(ref int pos)
        {
            JSONObject o = new JSONObject(Type.OBJECT);
            Expect(ref pos, '{');
            SkipSpace(ref pos);
            if (Peek(pos) == '}')
            {
                pos++;
                return o;
            }
            while (true)
            {
                SkipSpace(ref pos);
                string key = ParseString(ref pos);
                SkipSpace(ref pos);
                Expect(ref pos, ':');
                o.keys.Add(key);
                o.list.Add(ParseValue(ref pos));
                SkipSpace(ref pos);
                if (Peek(pos) == ',')
                {
                    pos++;
                    continue;
                }
                Expect(ref pos, '}');
                return o;
            }
        }

        private JSONObject ParseArray(ref int pos)
        {
            JSONObject o = new JSONObject(Type.ARRAY);
            Expect(ref pos, '[');
            SkipSpace(ref pos);
            if (Peek(pos) == ']')
            {
                pos++;
                return o;
            }
            while (true)
            {
                o.list.Add(ParseValue(ref pos));
                SkipSpace(ref pos);
                if (Peek(pos) == ',')
                {
                    pos++;
                    continue;
                }
                Expect(ref pos, ']');
                return o;
            }
        }

        private string ParseString(ref int pos)
        {
            Expect(ref pos, '"');
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                char c = Peek(pos++);
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                char e = Peek(pos++);
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > text.Length)
                        {
                            throw new System.FormatException("bad \\u escape");
                        }
                        sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
        }

        private JSONObject ParseNumber(ref int pos)
        {
            int start = pos;
            while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0)
            {
                pos++;
            }
            string number = text.Substring(start, pos - start);
            double value;
            if (number.Length == 0 || !double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new System.FormatException("bad JSON value at " + start);
            }
            JSONObject o = new JSONObject(Type.NUMBER);
            o.n = (float)value;
            o.str = number;
            return o;
        }
    }
}
