// Stand-in for the same LitJson fork under its older namespace UkenServices.LitJson (the maker's library, not
// available here): the attributes derive from VelrilixServices.LitJson's, so one JsonMapper reads both, and
// JsonMapper hands on to VelrilixServices.LitJson.JsonMapper.
namespace UkenServices.LitJson
{
	public class JsonAlias : VelrilixServices.LitJson.JsonAlias
	{
		public JsonAlias(string alias, bool acceptOriginal = true) : base(alias, acceptOriginal) { }
	}

	public class JsonIgnore : VelrilixServices.LitJson.JsonIgnore { }

	public class JsonInclude : VelrilixServices.LitJson.JsonInclude { }

	public static class JsonMapper
	{
		public static T ToObject<T>(string json)
		{
			return VelrilixServices.LitJson.JsonMapper.ToObject<T>(json);
		}

		public static string ToJson(object obj)
		{
			return VelrilixServices.LitJson.JsonMapper.ToJson(obj);
		}
	}
}
