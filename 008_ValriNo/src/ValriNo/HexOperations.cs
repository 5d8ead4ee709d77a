using System;
using System.Text.RegularExpressions;

namespace ValriNo
{
    public static class HexOperations
    {
        static MatchEvaluator _matchEv = delegate(Match m)
        {
            return char.ToString((char)(ushort.Parse(m.Groups[1].Value,
                                System.Globalization.NumberStyles.AllowHexSpecifier)));
        };

        /// <summary>
        /// Returns false and leaves str unchanged for null input or when unescaping throws.
        /// '+' becomes a space first, then percent-decoding runs, as in form encoding.
        /// </summary>
        public static bool fromUTF8toString(String hexCode, ref String str)
        {
            if (hexCode == null)
                return false;

            try
            {
                str = Uri.UnescapeDataString(hexCode.Replace('+',' '));
            }
            catch
            {
                return false;
            }
            return true;
        }
 

        public static String FromFacebookString(String str)
        {
            return Uri.UnescapeDataString(Uri.UnescapeDataString(str.Replace("\\u00", "%")));
        }

        public static string JSONDecode(string str)
        {
            return Regex.Replace(str, @"\\[Uu]([0-9A-Fa-f]{4})", _matchEv).Replace("\\/", "/");
        }
    }
}
