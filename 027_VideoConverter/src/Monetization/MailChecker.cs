using System;
using System.Text.RegularExpressions;
using Common.Tools;
using Common.Tools.HashCalculators;

namespace VideoConverter.Monetization
{
    /// <summary>
    /// Tells an e-mail address entered in the key box from a key.
    /// </summary>
    public class MailChecker
    {
        private static readonly Regex MailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public MailChecker(string packName, IEnvironmentProvider environmentProvider, DateTime installationDate, string version,
            IHashCalculator hashCalculator)
        {
        }

        public bool IsMail(string key)
        {
            return !string.IsNullOrWhiteSpace(key) && MailPattern.IsMatch(key.Trim());
        }
    }
}
