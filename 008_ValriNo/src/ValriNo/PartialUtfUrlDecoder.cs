using System;
using System.Text.RegularExpressions;

namespace ValriNo
{
    public interface IUrlDecoder
    {
        String Decode(string source);
    }

    /// <summary>
    /// Replaces each \xHH escape with the char of that code, so \x41 gives "A". Bytes above 0x7F
    /// become single chars and are not joined as UTF-8.
    /// </summary>
    public class PartialUtfUrlDecoder : IUrlDecoder
    {
        public String Decode(string source)
        {
           return Regex.Replace(source, @"\\x([0-9A-Fa-f][0-9A-Fa-f])", ConvertSymbol);
        }

        private string ConvertSymbol(Match m)
        {
            string hex = m.Groups[1].Value;
            int symbol = int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
            return ((char) symbol).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
