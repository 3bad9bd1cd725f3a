/*
 * Lists supported language keys and maps each to a display name and push topic. An unknown key
 * yields an info whose key and name are both unknown instead of throwing.
 */
using System.Collections.Generic;

public struct LanguageInfo
{
    public readonly string Key;
    public readonly string Name;

    public LanguageInfo(string key, string name)
    {
        Key = key;
        Name = name;
    }

    public string PushTopic
    {
        get
        {
            // English uses the plain global topic and others append their key, e.g. de gives
            // global_de.
            return Key == "en" ? "global" : "global_" + Key;
        }
    }
}

public static class SupportedLanguages
{
    static readonly List<string> allKeys = new List<string>
    {
        "en",
        "de"
    };

    static readonly Dictionary<string, LanguageInfo> languageInfos = new Dictionary<string, LanguageInfo>
    {
        { "en", new LanguageInfo("en", "English") },
        { "de", new LanguageInfo("de", "Deutsch") }
    };

    public static List<string> AllKeys { get { return allKeys; } }

    public static LanguageInfo GetInfo(string langKey)
    {
        // An unknown key gives PushTopic global_unknown.
        return languageInfos.ContainsKey(langKey) ? languageInfos[langKey] : new LanguageInfo("unknown", "unknown");
    }
}
