/*
 * Holds the YouTube output settings: a privacy flag, a remember-login flag, the selected account
 * index and an export-to-iTunes flag. The last three are read through the inherited Regedit store
 * in the constructor and written back when the process exits. The account index points into the
 * shared YouTube account list from ConverterOptions.Instance. Static helpers protect strings with
 * Windows DPAPI for the current user and store them as Base64. LoadPreset picks a default preset,
 * falling back step by step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using Common.Presets;
using AlvaLin;
using NLog;

namespace VideoConverter.Models.ConvertSettings
{
    public class YouTubeSettings : FormatSettings
    {
        public const string RememberLoginPasswordString = @"RememberLoginPassword";
        public const string ExportToiTunesString = @"ExportToiTunes";
        public const string YoutubeLoginIndexString = @"YoutubeLoginIndex";

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Passed as the DPAPI entropy in both EncodeString and DecodeString; Unprotect needs the
        /// same bytes that Protect used, so changing them makes earlier encoded strings decode to
        /// "".
        /// </summary>
        public static readonly byte[] Key = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public bool YoutubeIsPrivate { get; set; }
        public bool RememberLoginPassword { get; set; }

        private int _currentYoutubeAccountIndex = 0;
        public int CurrentYoutubeAccountIndex
        {
            get { return _currentYoutubeAccountIndex; }
            set
            {
                // Out-of-range values are ignored and the old index is kept: with 2 accounts,
                // setting 2 or -1 changes nothing.
                if (0 <= value && value < ConverterOptions.Instance.GetAccounts(SiteID.YOUTUBE_COM).Count)
                {
                    _currentYoutubeAccountIndex = value;
                }
            }
        }

        public bool ExportToiTunes { get; set; }

        public YouTubeSettings() : base("Youtube")
        {
            YoutubeIsPrivate = false;
            ReadFromRegistry();
            // The ProcessExit handler captures this instance, so it stays reachable and its values
            // are saved at exit.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => WriteToRegistry();
        }

        ~YouTubeSettings()
        {
            // Settings are saved when the process exits and also when the finalizer runs.
            WriteToRegistry();
        }

        void ReadFromRegistry()
        {
            // Locking on the shared Regedit object keeps one Open/Get/Close sequence from
            // interleaving with another, such as the exit-time write.
            lock (Regedit)
            {
                Regedit.Open(false);
                RememberLoginPassword = Regedit.GetValue(RememberLoginPasswordString, true);
                // Assigned to the field directly, skipping the property's range check, so a stored
                // index may be out of range; CurrentYoutubeAccount checks it again.
                _currentYoutubeAccountIndex = Regedit.GetValue(YoutubeLoginIndexString, 0);
                ExportToiTunes = Regedit.GetValue(ExportToiTunesString, false);
                Regedit.Close();
            }
        }

        void WriteToRegistry()
        {
            lock (Regedit)
            {
                Regedit.Open(true);
                Regedit.SetValue(RememberLoginPasswordString, RememberLoginPassword);
                Regedit.SetValue(YoutubeLoginIndexString, _currentYoutubeAccountIndex);
                Regedit.SetValue(ExportToiTunesString, ExportToiTunes);
                Regedit.Close();
            }
        }

        public Account CurrentYoutubeAccount
        {
            get
            {
                if (0 <= CurrentYoutubeAccountIndex && CurrentYoutubeAccountIndex < ConverterOptions.Instance.GetAccounts(SiteID.YOUTUBE_COM).Count)
                {
                    return ConverterOptions.Instance.GetAccounts(SiteID.YOUTUBE_COM)[CurrentYoutubeAccountIndex];
                }
                // Without a valid index a new Account is returned that is not in the list, so
                // edits to it are not kept.
                return new Account();
            }
            set
            {
                if (0 <= CurrentYoutubeAccountIndex && CurrentYoutubeAccountIndex < ConverterOptions.Instance.GetAccounts(SiteID.YOUTUBE_COM).Count)
                {
                    ConverterOptions.Instance.GetAccounts(SiteID.YOUTUBE_COM)[CurrentYoutubeAccountIndex] = value;
                }
                else
                {
                    // Without a valid index the value is appended and selected: an empty list gets
                    // the account at index 0.
                    ConverterOptions.Instance.GetAccounts(SiteID.YOUTUBE_COM).Add(value);
                    _currentYoutubeAccountIndex = ConverterOptions.Instance.GetAccounts(SiteID.YOUTUBE_COM).Count - 1;
                }
            }
        }
        public static string EncodeString(string text)
            {
                // Null, empty or whitespace text is returned as is, never protected; DecodeString
                // passes it back the same way.
                if (String.IsNullOrWhiteSpace(text))
                    return text;

                try
                {
                    byte[] byteText = Encoding.UTF8.GetBytes(text);
                    byte[] entrophyBytes = Key;

                    // CurrentUser scope means only the same Windows user can unprotect the result;
                    // Base64 turns the binary output into storable text.
                    return Convert.ToBase64String(ProtectedData.Protect(byteText, entrophyBytes, DataProtectionScope.CurrentUser));
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                    // Callers get "" both for a failure and for empty input.
                    return "";
                }
            }

        public static string DecodeString(string text)
        {
            if (String.IsNullOrWhiteSpace(text))
                return text;
            try
            {
                // Text that is not Base64, or data protected by another user or with other
                // entropy, throws and ends in the catch below.
                byte[] byteText = Convert.FromBase64String(text);
                byte[] entrophyBytes = Key;

                return Encoding.UTF8.GetString(ProtectedData.Unprotect(byteText, entrophyBytes, DataProtectionScope.CurrentUser));
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                return "";
            }
        }

        // Override methods
        public override Preset LoadPreset()
        {
            _logger.Debug(@"LoadPreset function");

            List<Preset> list = ConverterCommon.Models.Presets.PresetsByGroup(@"Youtube");
            if (list != null && list.Count > 0)
            {
                return list.First();
            }
            else
            {
                try
                {
                    // Falls back to the first preset of the first group; First throws on any empty
                    // sequence, and that case falls through to a new Preset.
                    return ConverterCommon.Models.Presets.PresetsByGroup(ConverterCommon.Models.Presets.PresetGroupNames().First()).First();
                }
                catch
                {
                }
                return new Preset();
            }
        }
    }
}
