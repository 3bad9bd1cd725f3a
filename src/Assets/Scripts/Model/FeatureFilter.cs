/*
 * Applies a language or locale rule to a Feature. Arguments is compared with the current language
 * key or the device locale, as either an allow list or a block list.
 */
using VelrilixServices.LitJson;

namespace Model {
  public class FeatureFilter {
    [JsonAlias("type", false)]
    public readonly FilterType Type;

    [JsonAlias("arguments", false)]
    public readonly string[] Arguments;

    public enum FilterType {
      None,
      LangWhiteList,
      LangBlackList,
      LocaleWhiteList,
      LocaleBlackList
    }

    public FeatureFilter() {

    }

    public FeatureFilter(FilterType type, string[] arguments) {
      Type = type;
      Arguments = arguments;
    }

    [JsonIgnore]
    public bool CriteriaMet {
      get {
        // A white list passes only when the current value is listed, and a black list passes
        // unless it is listed. None, or any other type, returns false, which makes
        // Feature.FilterCriteriaMet false.
        switch (Type) {
          case FilterType.LangWhiteList: 
            return ArrayExtensions.Contains(Arguments, LocaleManager.LangKey);
          case FilterType.LangBlackList:
            return !ArrayExtensions.Contains(Arguments, LocaleManager.LangKey);
          case FilterType.LocaleWhiteList: 
            return ArrayExtensions.Contains(Arguments, LocaleManager.DeviceLocale);
          case FilterType.LocaleBlackList:
            return !ArrayExtensions.Contains(Arguments, LocaleManager.DeviceLocale);
          default:
            return false;
        }
      }
    }
  }
}
