// Stand-in for the maker's LitJson fork's JsonWriter (VelrilixServices.LitJson, not available here): what a
// registered exporter writes its value with; hands on to Newtonsoft.Json's writer.
namespace VelrilixServices.LitJson
{
	public class JsonWriter
	{
		readonly Newtonsoft.Json.JsonWriter writer;

		internal JsonWriter(Newtonsoft.Json.JsonWriter writer)
		{
			this.writer = writer;
		}

		public void WriteObjectStart() { writer.WriteStartObject(); }

		public void WriteObjectEnd() { writer.WriteEndObject(); }

		public void WritePropertyName(string propertyName) { writer.WritePropertyName(propertyName); }

		public void Write(double number) { writer.WriteValue(number); }
	}
}
