// Stand-in for OpenCoding.Core's Json (the MiniJSON copy shipped with the Opencoding debug console, not available here): Serialize writes an object (dictionaries, lists, strings, numbers, booleans) as JSON, through Newtonsoft.Json.
using Newtonsoft.Json;

namespace OpenCoding.Core
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
