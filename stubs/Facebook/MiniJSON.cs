// Stand-in for Facebook.MiniJSON's Json (the JSON reader/writer shipped with the Facebook SDK for Unity, not available here): it really
// parses and writes, through Newtonsoft.Json, in MiniJSON's shapes: objects as Dictionary<string, object>, arrays as List<object>,
// whole numbers as long, others as double; null for text that is not JSON.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				return Plain(JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		static object Plain(JToken token)
		{
			switch (token == null ? JTokenType.Null : token.Type)
			{
				case JTokenType.Object:
					return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
				case JTokenType.Array:
					return token.Select(Plain).ToList();
				case JTokenType.Integer:
					object value = ((JValue)token).Value;
					return value is long ? value : (object)(double)token;
				case JTokenType.Float:
					return (double)token;
				case JTokenType.Boolean:
					return (bool)token;
				case JTokenType.String:
					return (string)token;
				default:
					return null;
			}
		}
	}
}
