// Stand-in for Unity's JsonUtility, with Unity's rules: public and [SerializeField] fields only (no properties, statics,
// readonly or [NonSerialized]); Dictionaries, interfaces, delegates and Object references are skipped; a null string,
// list, array or class field is written and read back as an empty one (nesting stops at 10 levels).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) =>
			obj == null ? "" : Write(obj, obj.GetType(), 0).ToString(prettyPrint ? Formatting.Indented : Formatting.None);

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			JToken token;
			try
			{
				token = JToken.Parse(json);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
			if (!(token is JObject))
				throw new ArgumentException("JSON must represent an object type.");
			// A MonoBehaviour or ScriptableObject type is built here like any other; Unity's
			// FromJson throws ArgumentException for those.
			return Read(token, type, 0);
		}

		static FieldInfo[] Fields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
					return fields;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
					list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Supported(f.FieldType, true)));
				return fieldCache[type] = list.ToArray();
			}
		}

		static Type ElementType(Type t) =>
			t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

		static bool Supported(Type t, bool allowList)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object) || t.IsPointer)
				return false;
			Type e = ElementType(t);
			if (e != null)
				return allowList && Supported(e, false);
			return !t.IsArray && (!t.IsGenericType || !(t.Namespace ?? "").StartsWith("System"));
		}

		static object Blank(Type t, int depth)
		{
			if (t == typeof(string))
				return "";
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (ElementType(t) != null || (!t.IsValueType && depth < MaxDepth))
				return Serialization.New(t);
			return null;
		}

		static JToken Write(object value, Type type, int depth)
		{
			value ??= Blank(type, depth);
			if (value == null)
				return JValue.CreateNull();
			if (type.IsEnum)
				return new JValue(Convert.ToInt64(value));
			if (value is string || type.IsPrimitive || type == typeof(decimal))
				return new JValue(value);
			Type e = ElementType(type);
			if (e != null)
				return new JArray(((IEnumerable)value).Cast<object>().Select(x => Write(x, e, depth + 1)));
			var o = new JObject();
			if (depth <= MaxDepth)
				foreach (FieldInfo f in Fields(value.GetType()))
					o[f.Name] = Write(f.GetValue(value), f.FieldType, depth + 1);
			return o;
		}

		// Fields the JSON leaves out keep what the constructor gave them (then blank if null).
		static object Read(JToken token, Type type, int depth)
		{
			if (token == null || token.Type == JTokenType.Null)
				return type.IsValueType ? Activator.CreateInstance(type) : Blank(type, depth);
			if (type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(decimal))
			{
				try { return token is JValue ? token.ToObject(type) : Blank(type, depth); }
				catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException || ex is JsonException)
				{
					return type.IsValueType ? Activator.CreateInstance(type) : "";
				}
			}
			Type e = ElementType(type);
			if (e != null)
			{
				var items = (token as JArray ?? new JArray()).Select(x => Read(x, e, depth + 1)).ToList();
				if (type.IsArray)
				{
					Array a = Array.CreateInstance(e, items.Count);
					for (int i = 0; i < items.Count; i++)
						a.SetValue(items[i], i);
					return a;
				}
				var list = (IList)Serialization.New(type);
				items.ForEach(x => list.Add(x));
				return list;
			}
			object obj = Serialization.New(type);
			if (depth > MaxDepth)
				return obj;
			var json = token as JObject ?? new JObject();
			foreach (FieldInfo f in Fields(type))
			{
				if (json.TryGetValue(f.Name, out JToken v))
					f.SetValue(obj, Read(v, f.FieldType, depth + 1));
				else if (f.GetValue(obj) == null)
					f.SetValue(obj, Blank(f.FieldType, depth + 1));
			}
			return obj;
		}
	}
}
