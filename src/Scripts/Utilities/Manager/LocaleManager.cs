/*
 * Holds the active language key and locale string. The static constructor sets them on first use,
 * and SetLangKey sets them again after storing a new preference.
 */
using UnityEngine;
using System.Linq;
using System;
using Velrilix.Core;

public static class LocaleManager {
  public const string DEFAULT_LANG = "en";
  private static string LangKeySetting {
    get { return PlayerPrefs.GetString("lang_key", null); }
    set { PlayerPrefs.SetString("lang_key", value); }
  }

  public static string LangKey { get; private set; }
  public static string Locale { get; set; }
  public static string DeviceLocale { get {
      return new Device().Native.LocaleIdentifier;
    } }

  static LocaleManager() {
    UpdateLangKeyAndLocale();
  }

  public static string AppendLangKey(string original) {
    return original + '_' + LangKey;
  }

  public static void SetLangKey(string key) {
    LangKeySetting = key;
    UpdateLangKeyAndLocale();
  }

  public static void LogLocaleDetails() {
    Debug.Log("Language: " + LangKey + ", locale: " + Locale + ", device locale: " + DeviceLocale);
  }

  /// <summary>
  /// A stored key outside SupportedLanguages is dropped. The device locale's first two letters are
  /// then used if supported, otherwise en, and the choice is saved. Locale is the key plus the
  /// device locale from its third character when that locale has five characters, otherwise _xx.
  /// For example, stored de with device fr_CA gives de_CA.
  /// </summary>
  private static void UpdateLangKeyAndLocale() {
    LangKey = LangKeySetting;
    if (!SupportedLanguages.AllKeys.Contains(LangKey)) {
      LangKey = null;
    }
    
    Locale = DeviceLocale;
    string lang = Locale.Length >= 2 ? Locale.Substring(0, 2) : DEFAULT_LANG;

    if (LangKey == null) {
      LangKey = SupportedLanguages.AllKeys.Contains(lang) ? lang : DEFAULT_LANG;
      LangKeySetting = LangKey;
    }
    Locale = LangKey + (Locale.Length != 5 ? "_xx" : Locale.Substring(2));
  }
}
