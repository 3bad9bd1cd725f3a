// Stand-in for Facebook.MiniJSON's Json (the JSON reader/writer shipped with the Facebook SDK for Unity, not available here): it really
// parses and writes, through Newtonsoft.Json, in MiniJSON's shapes: objects as Dictionary<string, object>, arrays as List<object>,
// whole numbers as long, others as double; null for text that is not JSON. Reading hands on to the LitJson stand-in's JsonMapper,
// which reads a value of type object in these same shapes.
using Newtonsoft.Json;
using VelrilixServices.LitJson;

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
				return JsonMapper.ToObject<object>(json);
			}
			catch (VelrilixServices.LitJson.JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
