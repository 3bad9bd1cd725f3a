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

		public void WriteArrayStart() { writer.WriteStartArray(); }

		public void WriteArrayEnd() { writer.WriteEndArray(); }

		public void WritePropertyName(string propertyName) { writer.WritePropertyName(propertyName); }

		public void Write(bool boolean) { writer.WriteValue(boolean); }

		public void Write(int number) { writer.WriteValue(number); }

		public void Write(long number) { writer.WriteValue(number); }

		public void Write(double number) { writer.WriteValue(number); }

		public void Write(decimal number) { writer.WriteValue(number); }

		public void Write(string str) { writer.WriteValue(str); }
	}
}
