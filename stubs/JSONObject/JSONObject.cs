// Stand-in for the JSONObject library (global namespace): a JSON tree that parses and prints real JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// One JSON value. Objects and arrays keep their values in <see cref="list"/> (objects: names in <see cref="keys"/>);
/// <see cref="str"/> is set only for JSON strings, <see cref="n"/>/<see cref="i"/> for numbers, <see cref="b"/> for booleans.
/// ToString() prints compact JSON, so a string node keeps its quotes. Text that does not parse gives a NULL node.
/// </summary>
public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public float n;
	public long i;
	bool useInt;
	public bool b;

	public JSONObject() { }
	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.ARRAY || t == Type.OBJECT)
			list = new List<JSONObject>();
		if (t == Type.OBJECT)
			keys = new List<string>();
	}
	/// <summary>Parses JSON text (the depth and strictness arguments of the library are accepted and not needed).</summary>
	public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		if (string.IsNullOrEmpty(str))
			return;
		try
		{
			int pos = 0;
			JSONObject parsed = Parse(str, ref pos);
			SkipSpace(str, ref pos);
			if (pos != str.Length)
				throw new FormatException("text after the JSON value");
			type = parsed.type;
			list = parsed.list;
			keys = parsed.keys;
			this.str = parsed.str;
			n = parsed.n;
			i = parsed.i;
			useInt = parsed.useInt;
			b = parsed.b;
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException) { }
	}

	public bool IsNull => type == Type.NULL;
	public int Count => list == null ? 0 : list.Count;
	public JSONObject this[int index] => list[index];
	public JSONObject this[string name] => GetField(name);
	/// <summary>
	/// The cast here is explicit and reads the node's b field, throwing on a null reference; the
	/// library's bool operator is implicit and tells only whether the reference is non-null.
	/// </summary>
	public static explicit operator bool(JSONObject o) => o.b;

	public bool HasField(string name) => keys != null && keys.Contains(name);
	public JSONObject GetField(string name)
	{
		int index = keys == null ? -1 : keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	public void AddField(string name, JSONObject obj)
	{
		// Any node that is not an object, an array too, starts over as an empty object, so its
		// earlier items are dropped; the library instead keeps an array's items, keyed by their
		// index as text.
		if (type != Type.OBJECT)
		{
			type = Type.OBJECT;
			list = new List<JSONObject>();
			keys = new List<string>();
		}
		keys.Add(name);
		list.Add(obj ?? new JSONObject());
	}
	public void AddField(string name, string val) => AddField(name, val == null ? null : new JSONObject(Type.STRING) { str = val });
	public void AddField(string name, bool val) => AddField(name, new JSONObject(Type.BOOL) { b = val });
	public void AddField(string name, int val) => AddField(name, (long)val);
	public void AddField(string name, long val) => AddField(name, new JSONObject(Type.NUMBER) { i = val, n = val, useInt = true });
	public void AddField(string name, float val) => AddField(name, new JSONObject(Type.NUMBER) { n = val, i = (long)val });

	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY)
		{
			type = Type.ARRAY;
			list = list ?? new List<JSONObject>();
			keys = null;
		}
		list.Add(obj ?? new JSONObject());
	}

	/// <summary>Empties the node: it becomes NULL until something is added again.</summary>
	public void Clear()
	{
		type = Type.NULL;
		list?.Clear();
		keys?.Clear();
		str = null;
		n = 0;
		i = 0;
		b = false;
	}

	public string Print() => ToString();
	public override string ToString()
	{
		var sb = new StringBuilder();
		Write(sb);
		return sb.ToString();
	}

	void Write(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING:
				Quote(sb, str);
				break;
			case Type.NUMBER:
				sb.Append(useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL:
				sb.Append(b ? "true" : "false");
				break;
			case Type.OBJECT:
			case Type.ARRAY:
				sb.Append(type == Type.OBJECT ? '{' : '[');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0)
						sb.Append(',');
					if (type == Type.OBJECT)
					{
						Quote(sb, keys[k]);
						sb.Append(':');
					}
					list[k].Write(sb);
				}
				sb.Append(type == Type.OBJECT ? '}' : ']');
				break;
			default:
				sb.Append("null");
				break;
		}
	}

	static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s ?? "")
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
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					else
						sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}

	// ---- parsing (bad text throws FormatException or an out-of-range index) ----
	static void SkipSpace(string s, ref int pos)
	{
		while (pos < s.Length && char.IsWhiteSpace(s[pos]))
			pos++;
	}
	static void Expect(string s, ref int pos, char c)
	{
		SkipSpace(s, ref pos);
		if (s[pos++] != c)
			throw new FormatException("expected " + c);
	}

	static JSONObject Parse(string s, ref int pos)
	{
		SkipSpace(s, ref pos);
		char c = s[pos];
		if (c == '{' || c == '[')
		{
			bool isObject = c == '{';
			var node = new JSONObject(isObject ? Type.OBJECT : Type.ARRAY);
			pos++;
			SkipSpace(s, ref pos);
			if (s[pos] == (isObject ? '}' : ']'))
			{
				pos++;
				return node;
			}
			while (true)
			{
				if (isObject)
				{
					SkipSpace(s, ref pos);
					if (s[pos] != '"')
						throw new FormatException("expected a name");
					node.keys.Add(ReadString(s, ref pos));
					Expect(s, ref pos, ':');
				}
				node.list.Add(Parse(s, ref pos));
				SkipSpace(s, ref pos);
				char next = s[pos++];
				if (next == (isObject ? '}' : ']'))
					return node;
				if (next != ',')
					throw new FormatException("expected ,");
			}
		}
		if (c == '"')
			return new JSONObject(Type.STRING) { str = ReadString(s, ref pos) };
		foreach (string word in new[] { "true", "false", "null" })
			if (string.CompareOrdinal(s, pos, word, 0, word.Length) == 0)
			{
				pos += word.Length;
				return word == "null" ? new JSONObject() : new JSONObject(Type.BOOL) { b = word == "true" };
			}
		int start = pos;
		while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
			pos++;
		string num = s.Substring(start, pos - start);
		if (long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long whole))
			return new JSONObject(Type.NUMBER) { i = whole, n = whole, useInt = true };
		double d = double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
		return new JSONObject(Type.NUMBER) { n = (float)d, i = (long)d };
	}

	static string ReadString(string s, ref int pos)
	{
		var sb = new StringBuilder();
		pos++;
		while (true)
		{
			char c = s[pos++];
			if (c == '"')
				return sb.ToString();
			if (c != '\\')
			{
				sb.Append(c);
				continue;
			}
			char e = s[pos++];
			switch (e)
			{
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u':
					sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					pos += 4;
					break;
				default: sb.Append(e); break; // \" \\ \/
			}
		}
	}
}
