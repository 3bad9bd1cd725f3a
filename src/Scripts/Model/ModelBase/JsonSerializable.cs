/*
 * Converts an object of type T to and from JSON using JsonMapper.
 */
using VelrilixServices.LitJson;

public class JsonSerializable<T> {
  public static T DeserializeFrom(string data) {
		return JsonMapper.ToObject<T>(data);
  }

  public string Serialize() {
		return JsonMapper.ToJson(this);
  }
}
