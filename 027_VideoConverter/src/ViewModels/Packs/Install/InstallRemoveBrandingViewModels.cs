/*
 * Adapts the Gold Pack install flow for removing branding. The factory overrides only the starting
 * step and gives it a remove-branding title. That starting step replaces the analytics hit sent
 * for the activate click with a RemoveBrandingEventHit and keeps the rest of its base behaviour.
 */
using System;
using Common;
using Common.Statistics;
using GAnalytics;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.ViewModels.Packs.Install
{
	public class RemoveBrandingViewModelsFactory : GoldPackInstallViewModelsFactory
	{
		public RemoveBrandingViewModelsFactory(ActivationViewModelBase activationViewModel, Action<ViewModelBase> changeViewModel, IGAnalyticsCollector salesPipelineAnalyticsCollector, Func<string, string> differentOriginEventActionStringBuilder, Common.Tools.IProcessStarter processStarter, IGAnalyticsCollector bannedKeysAnalyticsCollector) : base(activationViewModel, changeViewModel, salesPipelineAnalyticsCollector, differentOriginEventActionStringBuilder, processStarter, bannedKeysAnalyticsCollector)
		{
			// Replaces the inherited title field, which the starting step created below takes as
			// its Title.
			_commonTitle = MiroVia.WndNameInstallRemoveBranding;
		}

		public override ViewModelBase CreateStartingViewModel()
		{
			// Passes this factory, so any later step the starting step asks for is built by this
			// subclass.
			return new InstallRemoveBrandingStartingViewModel(this, _changeViewModel, _salesPipelineAnalyticsCollector, _differentOriginEventActionStringBuilder)
			       	{ Title = _commonTitle };
		}
	}

	public class InstallRemoveBrandingStartingViewModel : InstallGoldPackStartingViewModel
	{
		public InstallRemoveBrandingStartingViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel, IGAnalyticsCollector gAnalyticsCollector, Func<string, string> differentOriginEventActionStringBuilder)
			: base(viewModelFactory, changeViewModel, gAnalyticsCollector, differentOriginEventActionStringBuilder)
		{
		}

		/// <summary>
		/// Only the activate click is replaced here; the insert-key click keeps the inherited hit.
		/// </summary>
		protected override void SendActivateStatistics()
		{
			_gAnalyticsCollector.Send(new RemoveBrandingEventHit("clicked_startnow"));
		}
	}
}
