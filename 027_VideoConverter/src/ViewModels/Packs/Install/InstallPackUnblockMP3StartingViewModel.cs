/*
 * Purchase form for the MP3 unlock pack on the single-offer base. A default payment serves the
 * PayPal path and a card payment serves the card path, and each choice sends its own start event.
 */
using GAnalytics;
using GAnalytics.Common;
using Common.ViewModels;
using Common.Tools;
using System;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallPackUnblockMP3StartingViewModel : InstallGoldPackStartingViewModelBase
    {
        private readonly IWebPayment _defaultWebPayment;
        private readonly IWebPayment _cardWebPayment;

        public InstallPackUnblockMP3StartingViewModel(
            IPackInstallViewModelsFactory viewModelFactory,
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase analyticsCollector,
            IWebPayment defaultWebPayment,
            IWebPayment cardWebPayment)
                : base(viewModelFactory, changeViewModel, analyticsCollector)
        {
            _defaultWebPayment = defaultWebPayment;
            _cardWebPayment = cardWebPayment;
        }

        protected override IWebPayment GetPayPalPayment()
        {
            return _defaultWebPayment;
        }

        protected override IWebPayment GetFastSpringPayment()
        {
            return _cardWebPayment;
        }

        /// <summary>
        /// Both statistics hooks use the collector held by the base class rather than a reference
        /// kept here.
        /// </summary>
        protected override void SendActivateStatistics()
        {
            AnalyticsCollector.Send(ApplicationEvents.VC_MP3_UNLOCK_PACK_BUY_PACK_START);
        }

        protected override void SendActivateByCardStatistics()
        {
            AnalyticsCollector.Send(ApplicationEvents.VC_MP3_UNLOCK_PACK_BUY_PACK_START_BY_CARD);
        }
    }
}
