/*
 * Builds the steps of the subtitles pack install dialog: starting, waiting and key entry. Each
 * step gets this factory and the navigation callback, so it creates its successors through the
 * factory. All of them share the one activation view model passed in. Every step is titled with
 * the same subtitles pack window name.
 */
using System;
using Common.Tools;
using GAnalytics;
using GAnalytics.GAnalytics;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.ViewModels.Packs.Install
{
	public class SubtitlesPackInstallViewModelsFactory : IPackInstallViewModelsFactory
	{
		private readonly IProcessStarter _processStarter;
		private readonly IGAnalyticsCollector _bannedKeysAnalyticsCollector;

		private readonly ActivationViewModelBase _activationViewModel;
		private readonly Action<ViewModelBase> _changeViewModel;
		/// <summary>
		/// Static readonly, so it is read once when the type is first used, and the same string
		/// goes to every step of every dialog.
		/// </summary>
		private static readonly string _commonTitle = MiroVia.WndNameInstallSubtitlesPack;

		public SubtitlesPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel, Action<ViewModelBase> changeViewModel,
		                                             IProcessStarter processStarter, IGAnalyticsCollector bannedKeysAnalyticsCollector)
		{
			_processStarter = processStarter;
			_bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
			_activationViewModel = activationViewModel;
			_changeViewModel = changeViewModel;
		}

		public ViewModelBase CreateStartingViewModel()
		{
			return new InstallSubtitlesPackStartingViewModel(this, _changeViewModel)
			       	{
			       		Title = _commonTitle,
			       	};
		}

		public ViewModelBase CreateWaitingViewModel()
		{
			return new InstallSubtitlesPackWaitViewModel(this, _changeViewModel)
			       	{
			       		Title = _commonTitle
			       	};
		}

		public ViewModelBase CreateEnterKeyViewModel()
		{
			// Only the key-entry step receives the process starter and the banned-keys collector;
			// the factory otherwise just holds them for it.
			return new InstallPackEnterKeyViewModel(this, _changeViewModel, _processStarter, _bannedKeysAnalyticsCollector)
			       	{
			       		Title = _commonTitle
			       	};
		}

		public ActivationViewModelBase ActivationViewModel
		{
			get { return _activationViewModel; }
		}
	}
}
