/*
 * Creates the six product models at construction and exposes the ones currently detected as
 * installed. Each product is set up in its own factory with a settings registry path, a resource
 * icon, a distribution entry point for installer URLs and an installation detector. The
 * constructor then reads every factory's Value into a fixed list. Installation is not cached here:
 * InstalledApplications asks each product again whenever the sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElnoRia;
using Common.Tools;
using Common.Tools.Web;
using ProductUpdater.Model;
using ProductUpdater.Services;
using ProductUpdater.Tools;
using Microsoft.Win32;


namespace ProductUpdater.Model
{
	/// <summary>
	/// Builds one DravotoApplication per product, each with its own RegistryHelper, segment
	/// provider and installer URL provider tied to that product's entry point.
	/// </summary>
	public class InstalledApplicationProvider
	{
		private readonly ProductUpdater.Tools.Lazy<DravotoApplication> _videoConverter;
		private readonly ProductUpdater.Tools.Lazy<DravotoApplication> _foundling;
		private readonly ProductUpdater.Tools.Lazy<DravotoApplication> _videoDownloader;
		private readonly ProductUpdater.Tools.Lazy<DravotoApplication> _audioConverter;
		private readonly ProductUpdater.Tools.Lazy<DravotoApplication> _musicBox;
		private readonly ProductUpdater.Tools.Lazy<DravotoApplication> _youtubeToMp3Bom;
		private readonly IEnumerable<DravotoApplication> _allApplications;

		public InstalledApplicationProvider(IEnvironmentProvider environmentProvider, IHttpClient httpClient)
		{
			_videoConverter = new ProductUpdater.Tools.Lazy<DravotoApplication>(() =>
				{
					// A separate registry helper per product is shared by that product's segment
					// provider and application model.
					var registryHelper = new RegistryHelper();
					const string VideoConverterSettingsRegistryPath =
						@"Software\Dravoto\DravotoVideoConverter";
					// The segment provider reads from the same settings path the application uses
					// for version and culture.
					var segmentProvider = new SegmentProvider(registryHelper,
						VideoConverterSettingsRegistryPath);
					// Icon paths are relative URIs; each application turns them into an image only
					// when its Icon property is read.
					var iconUri = new Uri("Resources/fvc_logo.png", UriKind.Relative);
					const string EntryPointForFvc = "fvc";
					var urlProvider = new UrlDistributionOnlineInstallerUrlProvider(environmentProvider,
						EntryPointForFvc,
						httpClient, segmentProvider);
					var video = new DravotoApplication(AppType.DravotoVideoConverter,
						VideoConverterSettingsRegistryPath, iconUri, registryHelper, urlProvider,
						new AppPathsBasedInstallationDetector(AppType.DravotoVideoConverter), false);
					return video;
				});
			// Uses the video converter settings path and segment source, but its own AppType, icon
			// and the fvd entry point.
			_foundling = new ProductUpdater.Tools.Lazy<DravotoApplication>(() =>
				{
					var registryHelper = new RegistryHelper();
					const string VideoConverterSettingsRegistryPath =
						@"Software\Dravoto\DravotoVideoConverter";
					var segmentProvider = new SegmentProvider(registryHelper,
						VideoConverterSettingsRegistryPath);
					var iconUri = new Uri("Resources/fvd_logo.png", UriKind.Relative);
					const string EntryPointForFoundling = "fvd";
					var urlProvider = new UrlDistributionOnlineInstallerUrlProvider(environmentProvider,
						EntryPointForFoundling,
						httpClient, segmentProvider);
					var foundling = new DravotoApplication(AppType.Foundling,
						VideoConverterSettingsRegistryPath, iconUri, registryHelper, urlProvider,
						new AppPathsBasedInstallationDetector(AppType.Foundling), false);
					return foundling;
				});
			// The settings path here includes the SystemSettings subkey, and installation is found
			// with DravotoBasedInstallationDetector rather than app paths.
			_videoDownloader = new ProductUpdater.Tools.Lazy<DravotoApplication>(() =>
				{
					var registryHelper = new RegistryHelper();
					const string videoDownloaderSettingsRegistryPath =
						@"Software\Dravoto\DravotoVideoDownloader\SystemSettings";
					ISegmentProvider segmentProvider = new SegmentProvider(registryHelper,
						videoDownloaderSettingsRegistryPath);
					const string EntryPointForFvd = "fvd";
					var iconUri = new Uri("Resources/fvd_logo.png", UriKind.Relative);
					var video = new DravotoApplication(AppType.DravotoVideoDownloader,
						videoDownloaderSettingsRegistryPath, iconUri, registryHelper,
						new UrlDistributionOnlineInstallerUrlProvider(environmentProvider, EntryPointForFvd,
							httpClient, segmentProvider),
						new DravotoBasedInstallationDetector(AppType.DravotoVideoDownloader),
						new AppPathsBasedInstallationDetector(AppType.Foundling).IsInstalled());
					return video;
				});
			_audioConverter = new ProductUpdater.Tools.Lazy<DravotoApplication>(() =>
				{
					var registryHelper = new RegistryHelper();
					const string audioConverterSettingsRegistryPath =
						@"Software\Dravoto\DravotoAudioConverter";
					ISegmentProvider segmentProvider = new SegmentProvider(registryHelper,
						audioConverterSettingsRegistryPath);
					const string EntryPointForFac = "fac";
					var iconUri = new Uri("Resources/fac_logo.png", UriKind.Relative);
					var audio = new DravotoApplication(AppType.DravotoAudioConverter,
						audioConverterSettingsRegistryPath, iconUri, registryHelper,
						new UrlDistributionOnlineInstallerUrlProvider(environmentProvider, EntryPointForFac,
							httpClient, segmentProvider),
						new DravotoBasedInstallationDetector(AppType.DravotoAudioConverter), false);
					return audio;
				});
			_musicBox = new ProductUpdater.Tools.Lazy<DravotoApplication>(() =>
				{
					var registryHelper = new RegistryHelper();
					// The settings path includes the SystemSettings subkey, so version, culture
					// and segment data are read from there.
					const string musicBoxSettingsRegistryPath = @"Software\Dravoto\DravotoMusicBox\SystemSettings";
					ISegmentProvider segmentProvider = new SegmentProvider(registryHelper, musicBoxSettingsRegistryPath);
					const string EntryPointForFmb = "fmb";
					var iconUri = new Uri("Resources/fmb_logo.png", UriKind.Relative);
					var music = new DravotoApplication(AppType.DravotoMusicBox,
						musicBoxSettingsRegistryPath, iconUri, registryHelper,
						new UrlDistributionOnlineInstallerUrlProvider(environmentProvider, EntryPointForFmb,
							httpClient, segmentProvider),
						new DravotoBasedInstallationDetector(AppType.DravotoMusicBox), false);
					return music;
				});
			_youtubeToMp3Bom = new ProductUpdater.Tools.Lazy<DravotoApplication>(() =>
				{
					var registryHelper = new RegistryHelper();
					const string youtube2mp3SettingsRegistryPath =
						@"Software\Dravoto\DravotoYouTubeToMP3Boom\SystemSettings";
					ISegmentProvider segmentProvider = new SegmentProvider(registryHelper,
						youtube2mp3SettingsRegistryPath);
					const string EntryPointForFyb = "fyb";
					var iconUri = new Uri("Resources/fyb_logo.png", UriKind.Relative);
					var youtube2Mp3 = new DravotoApplication(AppType.DravotoYouTubeToMP3Boom,
						youtube2mp3SettingsRegistryPath, iconUri,
						registryHelper,
						new UrlDistributionOnlineInstallerUrlProvider(environmentProvider, EntryPointForFyb,
							httpClient, segmentProvider),
						new DravotoBasedInstallationDetector(AppType.DravotoYouTubeToMP3Boom), false);
					return youtube2Mp3;
				});
			// Every factory's Value is read here, so all six products are requested in the
			// constructor; this order is also the order InstalledApplications yields them in.
			_allApplications = new List<DravotoApplication>
			{
				_videoConverter.Value,
				_videoDownloader.Value,
				_audioConverter.Value,
				_musicBox.Value,
				_youtubeToMp3Bom.Value,
				_foundling.Value
			};
		}

		public IEnumerable<DravotoApplication> InstalledApplications
		{
			// Where is deferred, so every enumeration calls IsInstalled again on each product;
			// materialize the result if a stable snapshot is needed.
			get { return _allApplications.Where(a => a.IsInstalled); }
		}
	}
}
