/*
 * String helpers for split test validation: one lowercases only the first character, and the other
 * checks each character against a fixed allow-list.
 */
using System;
using System.Linq;

namespace SplitTesting.Extensions
{
    public static class StringExtensions
    {
        public static string LowerizeFirstLetter(this string inputString)
        {
            // An empty string makes Substring(0, 1) throw.
            return inputString.Substring(0, 1).ToLower() + inputString.Substring(1, inputString.Length - 1);
        }

        public static bool ContainsOnlyAllowedCharacters(this string inputString)
        {
            const string allowedChars = "0123456789abcdefghijklmnopqrstuvwxyz_/\\";
            // The lookup ignores case, so "Gif_Button" passes; an empty string passes because All
            // over no characters is true.
            return inputString.All(x => allowedChars.IndexOf(x.ToString(), StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
