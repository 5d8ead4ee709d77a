using System;
using System.Windows.Input;
using Common;
using Common.Commands;
using GAnalytics;
using GAnalytics.GAnalytics;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.ViewModels.Packs.Install
{
#if false
	/// <summary>
	/// Shared first step of a pack dialog: one command starts buying, the other goes straight to
	/// key entry. Subclasses choose which analytics hits the clicks send.
	/// </summary>
	public abstract class InstallPackStartingViewModel : ViewModelBase
	{
		private readonly IPackInstallViewModelsFactory _viewModelFactory;
		private readonly Action<ViewModelBase> _changeViewModel;

		protected InstallPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel)
		{
			_viewModelFactory = viewModelFactory;
			_changeViewModel = changeViewModel;
		}

		protected abstract void SendActivateStatistics();

		protected abstract void SendInsertKeyStatistics();

		private ICommand _activatePackCommand;
		private ICommand _insertKeyCommand;

		public ICommand ActivatePackCommand
		{
			// Created once and cached, so every binding gets the same command instance.
			get { return _activatePackCommand ?? (_activatePackCommand = new DelegateCommand(Activate)); }
		}

		public ICommand InsertKeyCommand
		{
			get { return _insertKeyCommand ?? (_insertKeyCommand = new DelegateCommand(InsertKey)); }
		}

		private void Activate()
		{
			// Statistics go out before activation and navigation, so the click is reported even if
			// either of them throws.
			SendActivateStatistics();

			ActivationViewModel.Activate();
			// After starting activation the dialog moves to key entry, the same step InsertKey
			// reaches without activating.
			_changeViewModel(_viewModelFactory.CreateEnterKeyViewModel());
		}

		private void InsertKey()
		{
			SendInsertKeyStatistics();

			_changeViewModel(_viewModelFactory.CreateEnterKeyViewModel());
		}

		/// <summary>
		/// Always the factory's shared instance, so every step of one dialog works on the same
		/// activation state.
		/// </summary>
		public ActivationViewModelBase ActivationViewModel
		{
			get { return _viewModelFactory.ActivationViewModel; }
		}

		public string Title { get; set; }

		public bool IsFiveFeatureEnabledForCurrentLanguage { get; protected set; }
	}

	public class InstallGoldPackStartingViewModel : InstallPackStartingViewModel
	{
		protected readonly IGAnalyticsCollector _gAnalyticsCollector;
		private readonly Func<string, string> _differentOriginEventActionStringBuilder;

		public InstallGoldPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory,
		                                        Action<ViewModelBase> changeViewModel,
		                                        IGAnalyticsCollector gAnalyticsCollector,
		                                        Func<string, string> differentOriginEventActionStringBuilder)
			: base(viewModelFactory, changeViewModel)
		{
			_gAnalyticsCollector = gAnalyticsCollector;
			_differentOriginEventActionStringBuilder = differentOriginEventActionStringBuilder;

			// False only for pt-BR, ja-JP and es-ES; any other culture gives true. Read once here,
			// so a later culture change does not update it.
			IsFiveFeatureEnabledForCurrentLanguage = ApplicationSettings.Instance.Culture != "pt-BR" &&
			                                         ApplicationSettings.Instance.Culture != "ja-JP" &&
			                                         ApplicationSettings.Instance.Culture != "es-ES";
		}

		protected override void SendActivateStatistics()
		{
			_gAnalyticsCollector.Send(
				new Common.Statistics.GoldPackSalesPipelineEventHit(_differentOriginEventActionStringBuilder("Gold Pack Donate Button Click")));
		}

		protected override void SendInsertKeyStatistics()
		{
			_gAnalyticsCollector.Send(
				new Common.Statistics.GoldPackSalesPipelineEventHit(_differentOriginEventActionStringBuilder("Already have Gold Pack key clicked")));
		}
	}

	public class InstallSubtitlesPackStartingViewModel : InstallPackStartingViewModel
	{
		public InstallSubtitlesPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel)
			: base(viewModelFactory, changeViewModel)
		{
		}

		/// <summary>
		/// The subtitles pack sends no analytics for either click.
		/// </summary>
		protected override void SendActivateStatistics()
		{
		}

		protected override void SendInsertKeyStatistics()
		{
		}
	}
#endif


	public class InstallPackWaitViewModel : ViewModelBase
	{
		private readonly IPackInstallViewModelsFactory _viewModelFactory;
		private readonly Action<ViewModelBase> _changeViewModel;

		public InstallPackWaitViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel)
		{
			_viewModelFactory = viewModelFactory;
			_changeViewModel = changeViewModel;

			// Moves to key entry 5000 ms after construction, whatever step is shown by then, since
			// nothing here cancels it. The callback runs on a thread-pool thread, not the UI
			// thread.
			System.Threading.ThreadPool.QueueUserWorkItem(state =>
			                                              {
			                                              	System.Threading.Thread.Sleep(5000);
			                                              	_changeViewModel(_viewModelFactory.CreateEnterKeyViewModel());
			                                              });
		}

		public string Title { get; set; }
	}

	public class InstallGoldPackWaitViewModel : InstallPackWaitViewModel
	{
		public InstallGoldPackWaitViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel)
			: base(viewModelFactory, changeViewModel)
		{
		}
	}

	public class InstallSubtitlesPackWaitViewModel : InstallPackWaitViewModel
	{
		public InstallSubtitlesPackWaitViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel)
			: base(viewModelFactory, changeViewModel)
		{
		}
	}
}
