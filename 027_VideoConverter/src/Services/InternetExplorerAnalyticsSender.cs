using System;
using Analytics;
using static Analytics.Events.FVC.SplitTests.FvcInApp;
using Common.Tools;

namespace VideoConverter.Services
{
	public class InternetExplorerAnalyticsSender
	{
		private const string RegistryKeyName = "InternetExplorerVersion";
		private readonly IAnalytics _analytics;
		private readonly IRegedit _regedit;
		private readonly IVersionProvider _internetExplorerVersionProvider;

		public InternetExplorerAnalyticsSender(IAnalytics analytics, IRegedit regedit, 
			IVersionProvider internetExplorerVersionProvider)
		{
			_analytics = analytics;
			_regedit = regedit;
			_internetExplorerVersionProvider = internetExplorerVersionProvider;
		}

		/// <summary>
		/// The registry value acts as the "already sent" marker, so the event goes out once per
		/// installation.
		/// </summary>
		public void SendVersionOnce()
		{
			if (VersionExists())
			{
				return;
			}

			Version internetExplorerVersion = _internetExplorerVersionProvider.GetVersion();
			// The version is saved before the event is sent, so an exception in sending does not
			// cause a repeat later.
			SaveVersion(internetExplorerVersion);
			SendVersion(internetExplorerVersion);
		}

		private void SendVersion(Version internetExplorerVersion)
		{
			_analytics.HandleEvent(new InternetExplorerVersionEvent(internetExplorerVersion));
		}

		private bool VersionExists()
		{
			return _regedit.KeyExists(RegistryKeyName);
		}

		private void SaveVersion(Version internetExplorerVersion)
		{
			using (IRegistrySession session = _regedit.OpenSession())
			{
				session.SetValue(RegistryKeyName, internetExplorerVersion.ToString());
			}
		}
	}
}
