/*
 * Models one installed product for the updater, answering version, culture, install-time and
 * notification-time questions by reading the registry on every property access. Two path roots are
 * used. The settings path passed in is read for version (local machine) and culture (current
 * user). A product path built from the app type is used for timestamps. Update checking and
 * downloading go through checker and downloader objects created here, while installation detection
 * and installer URLs come from injected providers. Only the new-version answer is cached.
 */
using System;
using System.Globalization;
using System.Windows.Media.Imaging;
using ElnoRia;
using Microsoft.Win32;
using ProductUpdater.Services;
using Version = System.Version;

namespace ProductUpdater.Model
{
	public class DravotoApplication : IDravotoApplication
	{
		private const string DefaultCulture = "en-US";
		private const string DefaultVersion = "0.0.0.0";
		private const string InstallationTimeStamp = "InstallationTimeStamp";
		private const string LastNotificationPopupTimeString = "LastNotificationPopupTime";

		private readonly string _applicationRegistryPath;
		private readonly string _applicationSettingsRegistryPath;
		private readonly IRegistryHelper _registryHelper;
		private readonly IUpdateChecker _updateChecker;
		private readonly IUpdateDownloader _updateDownloader;
		private readonly IOnlineInstallerUrlProvider _onlineInstallerUrlProvider;
		private readonly IInstallationDetector _installationDetector;
		private readonly Uri _iconUri;
		private bool? _isNewVersionAvailable;

		public DravotoApplication(AppType appType, string applicationSettingsRegistryPath, Uri iconUri, IRegistryHelper registryHelper, IOnlineInstallerUrlProvider onlineInstallerUrlProvider, IInstallationDetector installationDetector, bool isOverrideByOtherApplication)
		{
			AppType = appType;
			_applicationSettingsRegistryPath = applicationSettingsRegistryPath;
			_registryHelper = registryHelper;
			_onlineInstallerUrlProvider = onlineInstallerUrlProvider;
			_installationDetector = installationDetector;
			// Built from the app type, not the settings path; every timestamp read and write in
			// this class uses it.
			_applicationRegistryPath = @"Software\Dravoto\" + AppTypeExtension.GetRegistryPath(AppType);
			_iconUri = iconUri;
			_updateDownloader = new UpdateDownloader();
			_updateChecker = new UpdateChecker();
			IsOverrideByOtherApplication = isOverrideByOtherApplication;
		}

		public bool IsNewVersionAvailable
		{
			get
			{ 
				// Computed once per instance: a product that is not installed caches false and the
				// checker is never asked, even if the product is installed later.
				if (_isNewVersionAvailable == null)
				{
					_isNewVersionAvailable = IsInstalled && _updateChecker.IsNewVersionAvailable(this);
				}
				return _isNewVersionAvailable.Value;
			}
		}

		public bool IsOverrideByOtherApplication { get; }

		public AppType AppType { get; }

		/// <summary>
		/// Each read creates a new image object from the relative resource URI.
		/// </summary>
		public BitmapImage Icon => new BitmapImage(_iconUri);

		public bool IsInstalled
		{
			get { return _installationDetector.IsInstalled(); }
		}

		public Version CurrentVersion
		{
			get
			{
				return GetApplicationVersion(_applicationSettingsRegistryPath);
			}
		}

		public CultureInfo CultureInfo
		{
			get { return GetApplicationCulture(_applicationSettingsRegistryPath); }
		}

		public DateTime LastNotificationPopupTime
		{
			get
			{
				// Takes the later of the local-machine and current-user values. An unreadable one
				// comes back as 0 ticks, so the other always wins, and both unreadable gives
				// DateTime.MinValue.
				return new DateTime(Math.Max(LastNotificationPopupTimeProvidedByInstaller.Ticks, LastNotificationPopupTimeProvidedByApplication.Ticks));
			}
			set
			{
				// Writes to the current-user hive only, in the same fixed culture the reader
				// parses with; changing one culture without the other makes saved times
				// unreadable.
				_registryHelper.WriteDateTime(value, _applicationRegistryPath, LastNotificationPopupTimeString, new CultureInfo("ru-RU"));
			}
		}

		public DateTime LastNotificationPopupTimeProvidedByInstaller
		{
			get
			{
				return ReadLastNotificationPopupTime(Registry.LocalMachine);
			}
		}

		public DateTime LastNotificationPopupTimeProvidedByApplication
		{
			get
			{
				return ReadLastNotificationPopupTime(Registry.CurrentUser);
			}
		}

		public DateTime InstallationTimestamp
		{
			get { return ReadInstallationTimestamp(); }
		}

		private DateTime ReadInstallationTimestamp()
		{
			bool isSuccess;
			DateTime time;
			(isSuccess, time) = _registryHelper.ReadDateTime(Registry.LocalMachine, _applicationRegistryPath, InstallationTimeStamp, CultureInfo.InvariantCulture);
			// Falls back to the SystemSettings subkey of the product path when the first location
			// has no parseable value.
			if (!isSuccess)
			{
				(isSuccess, time) = _registryHelper.ReadDateTime(Registry.LocalMachine, String.Format("{0}\\SystemSettings",_applicationRegistryPath), InstallationTimeStamp,
					CultureInfo.InvariantCulture);
			}
			return isSuccess?time:new DateTime();
		}

		public void DownloadUpdate(string updateType)
		{
			// Resolves the installer URL through the injected provider at call time and passes the
			// app type name as text.
			_updateDownloader.Download(GetOnlineInstallerUrl(), updateType, AppType.ToString());
		}

		private DateTime ReadLastNotificationPopupTime(RegistryKey registryKey)
		{
			bool isSuccess;
			DateTime time;
			(isSuccess, time) = _registryHelper.ReadDateTime(registryKey, _applicationRegistryPath, LastNotificationPopupTimeString, new CultureInfo("ru-RU"));
			return isSuccess ? time : new DateTime();
		}

		private CultureInfo GetApplicationCulture(string applicationRegistryPath)
		{
			using (var registryKey = Registry.CurrentUser.OpenSubKey(applicationRegistryPath))
			{
				return registryKey != null
					? new CultureInfo(registryKey.GetValue("Culture", DefaultCulture) as string)
					: new CultureInfo(DefaultCulture);
			}
		}

		private Version GetApplicationVersion(string applicationRegistryPath)
		{
			using (var registryKey = Registry.LocalMachine.OpenSubKey(applicationRegistryPath))
			{
				return registryKey != null
					? new Version(registryKey.GetValue("FileVersion", DefaultVersion) as string)
					: new Version(DefaultVersion);
			}
		}

		private Uri GetOnlineInstallerUrl()
		{
			return _onlineInstallerUrlProvider.GetOnlineInstallerUrl(this);
		}
	}
}
