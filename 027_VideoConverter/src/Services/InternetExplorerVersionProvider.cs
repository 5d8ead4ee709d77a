using System;
using Common.Tools;

namespace VideoConverter.Services
{
	class InternetExplorerVersionProvider : IVersionProvider
	{
		private readonly IRegedit _internetExplorerRegedit;

		public InternetExplorerVersionProvider(IRegedit internetExplorerRegedit)
		{
			_internetExplorerRegedit = internetExplorerRegedit;
		}

		/// <summary>
		/// Prefers "svcVersion" and falls back to "Version"; yields 0.0 when neither holds a
		/// parseable version.
		/// </summary>
		public Version GetVersion()
		{
			using (IReadonlyRegistrySession session = _internetExplorerRegedit.OpenReadonlySession())
			{
				const string valueName1 = "svcVersion";
				string value1 = session.GetValue(valueName1, string.Empty);
				const string valueName2 = "Version";
				string value2 = session.GetValue(valueName2, string.Empty);

				var defaultValue = new Version();
				Version result = defaultValue;

				// A non-empty but malformed svcVersion does not fall back to "Version"; parsing
				// just returns 0.0.
				if (IsCorrectVersion(value1))
				{
					result = ParseVersionString(value1, defaultValue);
				}
				else if (IsCorrectVersion(value2))
				{
					result = ParseVersionString(value2, defaultValue);
				}

				return result;
			}
		}

		/// <summary>
		/// Returns the default for text such as "11" alone (one component) or "abc" instead of
		/// throwing.
		/// </summary>
		private Version ParseVersionString(string versionString, Version defaultValue)
		{
			try
			{
				return new Version(versionString);
			}
			catch (Exception exception)
				when (exception is ArgumentException || exception is FormatException || exception is OverflowException)
			{
				return defaultValue;
			}
		}

		internal static bool IsCorrectVersion(string versionValue)
		{
			return !String.IsNullOrEmpty(versionValue);
		}
	}
}
