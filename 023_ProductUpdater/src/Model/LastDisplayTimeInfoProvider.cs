/*
 * Stores and reads one last-display time as an invariant-culture string in the registry; a missing
 * or unparseable value reads back as null.
 */
using System;
using System.Globalization;
using Common.Tools;

namespace ProductUpdater.Model
{
	public class LastDisplayTimeInfoProvider : ILastDisplayTimeInfoProvider
	{
		private const string RegistryKey = "UnsubscribeOfferLastDisplayTime";
		private readonly IRegedit _regedit;

		public LastDisplayTimeInfoProvider(IRegedit regedit)
		{
			_regedit = regedit;
		}

		public DateTime? GetLastDisplayTime()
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

		public void SetLastDisplayTime()
		{
			using (var session = _regedit.OpenSession())
			{
				// Local time in the invariant general format keeps only whole seconds, so the
				// value read back may be up to a second earlier.
				session.SetValue(RegistryKey, DateTime.Now.ToString(CultureInfo.InvariantCulture));
			}
		}
	}
}
