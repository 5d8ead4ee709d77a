/*
 * Holds YouTube upload settings. Three of them are loaded from the Regedit store when an instance
 * is built, and saved back when the process exits or, failing that, when the finalizer runs. The
 * chosen account is kept as an index into the YouTube account list of ConverterOptions.Instance,
 * and CurrentYoutubeAccount reads or replaces that entry. Static helpers turn text into Base64
 * protected for the current Windows user and back again, and LoadPreset picks a starting preset.
 */
using ConverterCommon.Models;
using NLog;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using Common.Presets;

namespace VideoConverter.Models {
	public class YoutubSettings :FormatSettings {
		#region Members
		private static Logger _logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Passed as the optional entropy to both Protect and Unprotect; text protected with one
		/// byte sequence cannot be unprotected with another.
		/// </summary>
		public static readonly byte[] Key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

		public const string RememberLoginPasswordString = "RememberLoginPassword";
		public const string ExportToiTunesString = "ExportToiTunes";
		public const string YoutubeLoginIndexString = "YoutubeLoginIndex";

		/// <summary>
		/// ReadFromRegistry assigns this field directly, so it can hold an index the setter would
		/// refuse.
		/// </summary>
		private int _currentYoutubeAccountIndex;
		#endregion Members

		#region public Properties
		#region Serialized in Regedit
		public bool YoutubeIsPrivate {
			get;
			set;
		}

		public bool RememberLoginPassword {
			get;
			set;
		}

		public int CurrentYoutubeAccountIndex {
			get {
				return _currentYoutubeAccountIndex;
			}
			set {
				// An out-of-range value is dropped without error, and the previous index stays.
				if (0 <= value && value < ConverterOptions.Instance.GetAccounts(AlvaLin.SiteID.Youtube).Count) {
					_currentYoutubeAccountIndex = value;
				}
			}
		}

		public bool ExportToiTunes {
			get;
			set;
		}



		#endregion Serialized in Regedit

		#endregion public Properties

		#region Constructors

		public YoutubSettings()
			: base("Youtube") {
			YoutubeIsPrivate = false;

			// YoutubeIsPrivate is not among the registry values, so it is false on every new
			// instance.
			ReadFromRegistry();
			// On a normal exit the values are saved here and the finalizer is suppressed, so the
			// write happens only once.
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => {
				GC.SuppressFinalize(this);
				WriteToRegistry();
			};
		}

		~YoutubSettings() {
			WriteToRegistry();
		}
		#endregion Constructors

		private void ReadFromRegistry() {
			// Locking on Regedit keeps each Open, read, Close sequence from overlapping another
			// one that locks the same object.
			lock (Regedit) {
				Regedit.Open(false);

				RememberLoginPassword = Regedit.GetValue(RememberLoginPasswordString, true);
				_currentYoutubeAccountIndex = Regedit.GetValue(YoutubeLoginIndexString, 0);
				ExportToiTunes = Regedit.GetValue(ExportToiTunesString, false);

				Regedit.Close();
			}
		}

		private void WriteToRegistry() {
			lock (Regedit) {
				Regedit.Open(true);

				Regedit.SetValue(RememberLoginPasswordString, RememberLoginPassword);
				Regedit.SetValue(YoutubeLoginIndexString, _currentYoutubeAccountIndex);
				Regedit.SetValue(ExportToiTunesString, ExportToiTunes);

				Regedit.Close();
			}
		}

		public Account CurrentYoutubeAccount {
			get {
				// An index outside the list gives a new empty Account rather than throwing, for
				// example a stored index of 5 with two accounts.
				if (0 <= CurrentYoutubeAccountIndex && CurrentYoutubeAccountIndex < ConverterOptions.Instance.GetAccounts(AlvaLin.SiteID.Youtube).Count) {
					return ConverterOptions.Instance.GetAccounts(AlvaLin.SiteID.Youtube)[CurrentYoutubeAccountIndex];
				} else {
					return new Account();
				}
			}
			set {
				// When the index is invalid the value is appended and the index moves to it: with
				// two accounts, the new one lands at index 2.
				if (0 <= CurrentYoutubeAccountIndex && CurrentYoutubeAccountIndex < ConverterOptions.Instance.GetAccounts(AlvaLin.SiteID.Youtube).Count) {
					ConverterOptions.Instance.GetAccounts(AlvaLin.SiteID.Youtube)[CurrentYoutubeAccountIndex] = value;
				} else {
					ConverterOptions.Instance.GetAccounts(AlvaLin.SiteID.Youtube).Add(value);
					_currentYoutubeAccountIndex = ConverterOptions.Instance.GetAccounts(AlvaLin.SiteID.Youtube).Count - 1;
				}
			}
		}

		public static string EncodeString(string text) {
			// Null, empty or whitespace text passes through unchanged; any failure is logged and
			// gives an empty string.
			if (string.IsNullOrWhiteSpace(text)) {
				return text;
			}

			try {
				return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), Key, DataProtectionScope.CurrentUser));
			} catch (Exception e) {
				_logger.Error(e.ToString());
				return "";
			}
		}

		public static string DecodeString(string text) {
			if (string.IsNullOrWhiteSpace(text)) {
				return text;
			}
			try {
				// Only text made by EncodeString for the same Windows user can be unprotected; any
				// other input, including bad Base64, ends in the catch.
				return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), Key, DataProtectionScope.CurrentUser));
			} catch (Exception e) {
				_logger.Error(e.ToString());
				return "";
			}
		}

        public override Preset LoadPreset()
        {
            _logger.Debug("LoadPreset function");
            var presets = ConverterCommon.Models.Presets.PresetsByGroup("Youtube");
            // Prefers the first preset of the Youtube group, then the first preset of the first
            // group. First throws on an empty sequence, and the empty catch swallows that, so a
            // new Preset is returned.
            if ((presets != null) && (presets.Count > 0))
            {
                return presets.First();
            }
            else
            {
                // here we better to create input equal to the first from list
                try
                {
                    return ConverterCommon.Models.Presets.PresetsByGroup(ConverterCommon.Models.Presets.PresetGroupNames().First()).First();
                }
                catch
                {
                }
            }
            return new Preset();
        }

	}
}
