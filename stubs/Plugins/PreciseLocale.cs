// Stand-in for the PreciseLocale plug-in: the device locale, read from .NET's current culture.
using System;
using System.Globalization;

public static class PreciseLocale
{
    static CultureInfo Culture => CultureInfo.CurrentCulture;

    static bool Invariant => string.IsNullOrEmpty(Culture.Name);

    /// <summary>The region of the current culture, or null when it names none (invariant or neutral).</summary>
    static RegionInfo Region
    {
        get
        {
            if (Invariant || Culture.IsNeutralCulture) return null;
            try { return new RegionInfo(Culture.Name); }
            catch (ArgumentException) { return null; }
        }
    }

    public static string GetLanguageID() => Invariant ? "en" : Culture.TwoLetterISOLanguageName;

    public static string GetLanguage()
    {
        if (Invariant) return "English";
        CultureInfo language = Culture.IsNeutralCulture ? Culture : Culture.Parent;
        return string.IsNullOrEmpty(language.Name) ? Culture.EnglishName : language.EnglishName;
    }

    public static string GetRegion() => Region?.TwoLetterISORegionName ?? "US";

    public static string GetCurrencyCode() => Region?.ISOCurrencySymbol ?? "USD";

    public static string GetCurrencySymbol() => Region?.CurrencySymbol ?? "$";
}
