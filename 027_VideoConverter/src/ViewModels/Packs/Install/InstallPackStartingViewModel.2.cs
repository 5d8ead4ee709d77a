using System;
using System.Windows.Input;
using Common.Commands;
using Common.Tools;
using GAnalytics;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install.Wizard;

namespace VideoConverter.ViewModels.Packs.Install
{
	/// <summary>
	/// First step of a pack offer (the two-price generation): pay by PayPal or card, or go to key entry. The chosen payment is
	/// handed to the shared activation view model, which opens it; the dialog then moves to key entry through the change
	/// callback or the legacy wizard.
	/// </summary>
	public abstract class InstallPackStartingViewModel : InstallPackContentViewModelBase
	{
		private readonly IPackInstallViewModelsFactory _viewModelFactory;
		private readonly Action<ViewModelBase> _changeViewModel;
		private readonly ILegacyPackWizard _legacyPackWizard;
		private ICommand _activatePackCommand;
		private ICommand _activatePackByCardCommand;
		private ICommand _insertKeyCommand;

		protected InstallPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel,
			AnalyticsCollectorBase analyticsCollector, int windowWidth, int windowHeight)
			: base(windowWidth, windowHeight)
		{
			_viewModelFactory = viewModelFactory;
			_changeViewModel = changeViewModel;
			AnalyticsCollector = analyticsCollector;
		}

		protected InstallPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory, ILegacyPackWizard legacyPackWizard,
			AnalyticsCollectorBase analyticsCollector, int windowWidth, int windowHeight)
			: base(windowWidth, windowHeight)
		{
			_viewModelFactory = viewModelFactory;
			_legacyPackWizard = legacyPackWizard;
			AnalyticsCollector = analyticsCollector;
		}

		protected AnalyticsCollectorBase AnalyticsCollector { get; }

		public ActivationViewModelBase ActivationViewModel
		{
			get { return _viewModelFactory.ActivationViewModel; }
		}

		public string PackTitle { get; set; }

		public bool IsFiveFeatureEnabledForCurrentLanguage { get; protected set; }

		public virtual bool IsExtraFeaturesVisible
		{
			get { return true; }
		}

		public ICommand ActivatePackCommand
		{
			get { return _activatePackCommand ?? (_activatePackCommand = new DelegateCommand(() => Activate(false))); }
		}

		public ICommand ActivatePackByCardCommand
		{
			get { return _activatePackByCardCommand ?? (_activatePackByCardCommand = new DelegateCommand(() => Activate(true))); }
		}

		public ICommand InsertKeyCommand
		{
			get { return _insertKeyCommand ?? (_insertKeyCommand = new DelegateCommand(InsertKey)); }
		}

		protected abstract void SendActivateStatistics();

		protected abstract void SendActivateByCardStatistics();

		protected abstract IWebPayment GetPayPalPayment();

		protected abstract IWebPayment GetFastSpringPayment();

		private void Activate(bool byCard)
		{
			if (byCard)
			{
				SendActivateByCardStatistics();
			}
			else
			{
				SendActivateStatistics();
			}

			ActivationViewModel.WebPayment = byCard ? GetFastSpringPayment() : GetPayPalPayment();
			ActivationViewModel.Activate();

			if (_legacyPackWizard != null)
			{
				_legacyPackWizard.HandlePaymentButtonPressed();
			}
			else
			{
				_changeViewModel(_viewModelFactory.CreateEnterKeyViewModel());
			}
		}

		private void InsertKey()
		{
			if (_legacyPackWizard != null)
			{
				_legacyPackWizard.HandleAlreadyHaveKey();
			}
			else
			{
				_changeViewModel(_viewModelFactory.CreateEnterKeyViewModel());
			}
		}
	}
}
