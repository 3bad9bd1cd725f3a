using System.Globalization;
using UnityEngine;
using VelrilixServices.LitJson;

// Teaches JsonMapper Unity's value types: vectors and colours are written as their components only (their derived
// properties, such as a vector's normalized copy, would nest without end), and a colour is also read from an HTML
// hex string ("#RRGGBB" or "#RRGGBBAA") as the reference data may give it.
public static class UnityTypeBindings
{
	public static void Register()
	{
		JsonMapper.RegisterExporter<Vector2>((value, writer) => WriteObject(writer, "x", value.x, "y", value.y));
		JsonMapper.RegisterExporter<Vector3>((value, writer) => WriteObject(writer, "x", value.x, "y", value.y, "z", value.z));
		JsonMapper.RegisterExporter<Color>((value, writer) => WriteObject(writer, "r", value.r, "g", value.g, "b", value.b, "a", value.a));
		JsonMapper.RegisterImporter<string, Color>(ColorFromHex);
	}

	private static void WriteObject(JsonWriter writer, params object[] namesAndValues)
	{
		writer.WriteObjectStart();
		for (int i = 0; i < namesAndValues.Length; i += 2)
		{
			writer.WritePropertyName((string)namesAndValues[i]);
			LitJsonFloatExporterOverride.Write((float)namesAndValues[i + 1], writer);
		}
		writer.WriteObjectEnd();
	}

	private static Color ColorFromHex(string hex)
	{
		string digits = hex.TrimStart('#');
		if (digits.Length != 6 && digits.Length != 8)
		{
			throw new JsonException("Not a colour: " + hex);
		}
		uint value;
		if (!uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
		{
			throw new JsonException("Not a colour: " + hex);
		}
		if (digits.Length == 6)
		{
			value = (value << 8) | 0xFF;
		}
		return new Color((value >> 24) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
	}
}
