using System;

namespace Common.Tools.Web
{
    public static class HelperUri
    {
        /// <summary>
        /// A query of one parameter, its value escaped for the address.
        /// </summary>
        public static string CreateQuery(string name, string value)
        {
            return name + "=" + Uri.EscapeDataString(value);
        }
    }
}
