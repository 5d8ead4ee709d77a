/*
 * Purchase form for the king level pack, built on the single-offer base. It holds two stored
 * payments, one for the PayPal path and one for the card path. It sends its own analytics events
 * for each payment choice and for closing the form.
 */
using GAnalytics;
using GAnalytics.Common;
using Common.ViewModels;
using VideoConverter.Commands;
using Common.Tools;
using System;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallKingLevelPackStartingViewModel : InstallGoldPackStartingViewModelBase
    {
        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;

        public InstallKingLevelPackStartingViewModel(
            IPackInstallViewModelsFactory viewModelFactory,
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase analyticsCollector,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment)
                : base(viewModelFactory, changeViewModel, analyticsCollector)
        {
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;

            // Overrides the 505 height from the base and keeps the 629 width; going through the
            // setter raises a change notification.
            WindowHeight = 395;
        }

        protected override IWebPayment GetPayPalPayment()
        {
            return _unlimitedPayPalWebPayment;
        }

        protected override IWebPayment GetFastSpringPayment()
        {
            return _unlimitedCardWebPayment;
        }

        protected override void SendActivateStatistics()
        {
            AnalyticsCollector.Send(ApplicationEvents.KL_PACK_BUY_PACK_START);
        }

        protected override void SendActivateByCardStatistics()
        {
            AnalyticsCollector.Send(ApplicationEvents.KL_PACK_BUY_PACK_START_BY_CARD);
        }

        /// <summary>
        /// Reached through the inherited AfterCloseCommand, whose hook does nothing in the content
        /// base unless a class overrides it, as here.
        /// </summary>
        protected override void AfterCloseCommandExecute()
        {
            AnalyticsCollector.Send(ApplicationEvents.KL_PACK_BUY_PACK_AFTER_CLOSE);
        }
    }
}
