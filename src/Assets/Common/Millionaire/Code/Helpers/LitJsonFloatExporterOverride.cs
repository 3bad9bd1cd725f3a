using System.Globalization;
using VelrilixServices.LitJson;

// JsonMapper writes a float as the double it widens to (0.1f as 0.100000001490116); from Register on, a float is
// written with the shortest digits that read back as the same float (0.1).
public static class LitJsonFloatExporterOverride
{
	public static void Register()
	{
		JsonMapper.RegisterExporter<float>(Write);
	}

	// UnityTypeBindings' components too.
	internal static void Write(float value, JsonWriter writer)
	{
		writer.Write(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
	}
}
