/*
 * Reads the last key activation time from one registry string parsed with the invariant culture;
 * nothing here writes it, and a missing or unparseable value gives null.
 */
using System;
using System.Globalization;
using Common.Tools;

namespace ProductUpdater.Model
{
	public class LastKeyActivationInfoProvider : ILastKeyActivationInfoProvider
	{
		private const string RegistryKey = "LastKeyActivationTime";
		private readonly IRegedit _regedit;

		public LastKeyActivationInfoProvider(IRegedit regedit)
		{
			_regedit = regedit;
		}

		public DateTime? GetLastKeyActivationTime()
		{
			using (var session = _regedit.OpenReadonlySession())
			{
				var value = session.GetValue(RegistryKey, string.Empty);

				DateTime time;
				if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
				{
					return time;
				}
			}
			return null;
		}
	}
}
