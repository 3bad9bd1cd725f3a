// Stand-in for the maker's LitJson fork's JsonException (VelrilixServices.LitJson, not available here): what
// JsonMapper throws for malformed JSON or a value that does not fit its member.
using System;

namespace VelrilixServices.LitJson
{
	public class JsonException : Exception
	{
		public JsonException(string message) : base(message) { }

		public JsonException(string message, Exception innerException) : base(message, innerException) { }
	}
}
