using System.Globalization;
using Common.Services;

namespace VideoConverter.Tools
{
    /// <summary>
    /// The page that tells which system update the YouTube sign-in needs, in the user's language.
    /// The vendor's address is not in the tree: a placeholder host stands for it.
    /// </summary>
    public static class PatchUrlHelper
    {
        private const string AdvicePatchPage = "https://support.example/{0}/patch";

        public static string AdvicePatchUrl(CultureInfo culture)
        {
            return string.Format(AdvicePatchPage, LanguageMapper.ResolveLanguage(culture));
        }
    }
}
