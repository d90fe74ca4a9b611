// Stand-in for JsonFx (JsonFx.Json): JSON text to objects and back, handed on to Newtonsoft.Json.
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public static class JsonReader
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

		public static T Deserialize<T>(string value) => JsonConvert.DeserializeObject<T>(value, settings);

		/// <summary>Objects become Dictionary&lt;string, object&gt;, arrays object[], and values string, long, double, bool or null.</summary>
		public static object Deserialize(string value)
		{
			using var reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None };
			return Plain(JToken.Load(reader));
		}
		static object Plain(JToken token) => token switch
		{
			JObject o => o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value)),
			JArray a => a.Select(Plain).ToArray(),
			_ => ((JValue)token).Value,
		};
	}

	public static class JsonWriter
	{
		public static string Serialize(object value) => JsonConvert.SerializeObject(value);
	}
}
