/*
 * Static store for the UI language and its translated strings. On first use, the language comes
 * from PlayerPrefs or, if nothing is saved, from the system language. It then loads that
 * language's JSON dictionary from Resources and sets a matching CultureInfo. It also fills
 * LocalizationList with display names in enum order. SetLanguage switches language, reloads
 * strings, notifies subscribers and saves the choice. Lookups return the key itself when no
 * translation exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class LocalizationManager
{
    /// <summary>
    /// Integer values double as indices: SetLanguage casts an int to this enum, and
    /// LocalizationList is filled in value order. For example, index 3 means SimplifiedChinese.
    /// </summary>
    public enum Localization
    {
        English = 0,
        Japanese = 1,
        Korean = 2,

        [DisplayName("Simplified Chinese")]
        SimplifiedChinese = 3,
        German = 4,
        Spanish = 5,
        French = 6,
        Italian = 7
    }

    /// <summary>
    /// The value saved under this key is the enum member name, for example "German".
    /// </summary>
    private const string LocalizationKey = "Localization";

    public static Localization CurrentLocalization { get; set; } = Localization.English;

    /// <summary>
    /// Stays en-US if the first dictionary load fails, because SetCurrentCultureInfo runs only
    /// after a file loads successfully.
    /// </summary>
    public static CultureInfo CurrentCultureInfo { get; private set; } = new CultureInfo("en-US");

    /// <summary>
    /// Invoked only by SetLanguage, after the new dictionary and culture are in place, so handlers
    /// read the new strings.
    /// </summary>
    public static Action OnLocalizationChanged;

    public static List<string> LocalizationList;

    /// <summary>
    /// Null until a file loads. If a later language's file is missing, it keeps the previous
    /// language's entries.
    /// </summary>
    private static Dictionary<string, string> LocalizationCurrent;


    static LocalizationManager()
    {
        LocalizationList = new List<string>();
        // Must run before ReadCurrentLocalization, because the resource file name comes from
        // CurrentLocalization.
        SetCurrentLocalization();
        ReadCurrentLocalization();
        foreach (Localization item in Enum.GetValues(typeof(Localization)))
        {
            LocalizationList.Add(item.ToDisplayName().ToString());
        }
    }
    private static void SetCurrentLocalization()
    {
        // The empty default tells apart "never chosen", which uses the system language, from a
        // saved choice.
        var localizationValue = PlayerPrefs.GetString(LocalizationKey, string.Empty);
        if (string.IsNullOrEmpty(localizationValue))
        {
            // All three Chinese system languages, Traditional included, map to SimplifiedChinese.
            // Unlisted languages get English. A choice detected here is not written to
            // PlayerPrefs.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    CurrentLocalization = Localization.SimplifiedChinese;
                    break;
                case SystemLanguage.German:
                    CurrentLocalization = Localization.German;
                    break;
                case SystemLanguage.French:
                    CurrentLocalization = Localization.French;
                    break;
                case SystemLanguage.Japanese:
                    CurrentLocalization = Localization.Japanese;
                    break;
                case SystemLanguage.Korean:
                    CurrentLocalization = Localization.Korean;
                    break;
                case SystemLanguage.Spanish:
                    CurrentLocalization = Localization.Spanish;
                    break;
                case SystemLanguage.Italian:
                    CurrentLocalization = Localization.Italian;
                    break;
                default:
                    CurrentLocalization = Localization.English;
                    break;
            }

            return;
        }

        // Parses the member name that SetLanguage saved. A string that does not parse falls back
        // to English.
        if (Enum.TryParse(localizationValue, out Localization localization))
        {
            CurrentLocalization = localization;
            return;
        }

        CurrentLocalization = Localization.English;
    }

    private static void ReadCurrentLocalization()
    {
        // The file is named by the enum member name, not the display name. For example,
        // SimplifiedChinese loads "Localization/SimplifiedChinese".
        var textAsset = Resources.Load<TextAsset>("Localization/" + CurrentLocalization.ToString());

        if (textAsset == null)
        {
            AppLog.Log("Error. Localization file " + CurrentLocalization.ToString() + " was not found!");

            return;
        }

        // The file must be one flat JSON object of string keys to string values.
        LocalizationCurrent = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(textAsset.text);
        SetCurrentCultureInfo();
    }

    private static void SetCurrentCultureInfo()
    {
        // The default branch covers any value not named in the enum.
        switch (CurrentLocalization)
        {
            case Localization.English:
                CurrentCultureInfo = new CultureInfo("en-US");
                break;
            case Localization.Japanese:
                CurrentCultureInfo = new CultureInfo("ja");
                break;
            case Localization.Korean:
                CurrentCultureInfo = new CultureInfo("ko");
                break;
            case Localization.SimplifiedChinese:
                CurrentCultureInfo = new CultureInfo("zh-Hans");
                break;
            case Localization.German:
                CurrentCultureInfo = new CultureInfo("de-DE");
                break;
            case Localization.Spanish:
                CurrentCultureInfo = new CultureInfo("es-ES");
                break;
            case Localization.French:
                CurrentCultureInfo = new CultureInfo("fr-FR");
                break;
            case Localization.Italian:
                CurrentCultureInfo = new CultureInfo("it-IT");
                break;
            default:
                CurrentCultureInfo = new CultureInfo("en-US");
                break;
        }
    }

    public static void SetLanguage(int value)
    {
        // The int is not range-checked before the cast.
        var newLocalization = (Localization)value;

        // Picking the current language again does nothing: no reload, no event and no save.
        if (CurrentLocalization == newLocalization)
            return;

        CurrentLocalization = newLocalization;
        ReadCurrentLocalization();
        OnLocalizationChanged?.Invoke();
        // The choice is saved last, as the member name that SetCurrentLocalization parses on the
        // next start.
        PlayerPrefs.SetString(LocalizationKey, newLocalization.ToString());
    }

    /// <summary>
    /// A missing key returns the key itself, so text without a translation shows its key.
    /// </summary>
    internal static string GetLocalizedString(string localizationKey)
    {
        if (LocalizationCurrent.ContainsKey(localizationKey))
        {
            return LocalizationCurrent[localizationKey];
        }

        return localizationKey;
    }

    /// <summary>
    /// Reverse lookup by linear scan of the dictionary. If several keys share the value, the first
    /// one met is returned. Returns an empty string if none matches.
    /// </summary>
    internal static string GetLocalizedKeyByValue(string val)
    {
        foreach (var item in LocalizationCurrent)
        {
            if (item.Value.Equals(val))
            {
                return item.Key;
            }
        }

        return string.Empty;
    }
}
