/// <summary>
/// Gives the base config the Facebook picture size and app token from SettingsStore, plus a
/// translator that does a plain TranslationStore lookup when data is null and a formatted one
/// otherwise.
/// </summary>
public class MillionaireUtilitiesConfig : UtilitiesConfig
{
	public MillionaireUtilitiesConfig() : base(SettingsStore.GetInt("facebook_profile_picture_size_px"),
											   SettingsStore.GetString("facebook_app_token"),
	                                           delegate(string key, object[] data)
	                                           {
	                                               return data == null ? TranslationStore.Get(key) : TranslationStore.Format(key, data);
	                                           })
	{
	}
}
