using System.Globalization;

namespace Common.Services
{
    /// <summary>
    /// The short language name the program's localized images are named by; Portuguese is "br".
    /// </summary>
    public static class LanguageMapper
    {
        public static string ResolveLanguage(CultureInfo culture)
        {
            var language = culture.TwoLetterISOLanguageName;
            return language == "pt" ? "br" : language;
        }
    }
}
