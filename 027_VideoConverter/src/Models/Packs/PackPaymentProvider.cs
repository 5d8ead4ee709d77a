/*
 * Hands out the four payment routes for a two-price pack. PayPal payments come from separate
 * one-year and unlimited factories, while both card payments come from a single two-step
 * FastSpring factory. Each getter forwards to its factory on every call, with no caching.
 */
using Common.Monetization;
using Common.Tools.Web;
using VideoConverter.Monetization;
using VideoConverter.Services;
using Common.Tools;

namespace VideoConverter.Models.Packs
{
    public class PackPaymentProvider
    {
        private readonly IPaymentFactory _oneYearPaymentFactory;
        private readonly IPaymentFactory _unlimitedPaymentFactory;
        private readonly ITwoStepsFastSpringPaymentFactory _twoStepsFastSpringPaymentFactory;

        public PackPaymentProvider(IPaymentFactory oneYearPaymentFactory,
            IPaymentFactory unlimitedPaymentFactory,
            ITwoStepsFastSpringPaymentFactory twoStepsFastSpringPaymentFactory)
        {
            _oneYearPaymentFactory = oneYearPaymentFactory;
            _unlimitedPaymentFactory = unlimitedPaymentFactory;
            _twoStepsFastSpringPaymentFactory = twoStepsFastSpringPaymentFactory;
        }

        public IWebPayment GetOneYearPayPalWebPayment()
        {
            return _oneYearPaymentFactory.GetPayPalPayment();
        }

        public IWebPayment GetUnlimitedPayPalWebPayment()
        {
            return _unlimitedPaymentFactory.GetPayPalPayment();
        }

        /// <summary>
        /// Card payments skip the per-term factories and use the two-step factory's unlimited and
        /// one-year methods instead.
        /// </summary>
        public IWebPayment GetUnlimitedCardWebPayment()
        {
            return _twoStepsFastSpringPaymentFactory.GetUnlimitedWebPayment();
        }

        public IWebPayment GetOneYearCardWebPayment()
        {
            return _twoStepsFastSpringPaymentFactory.GetOneYearWebPayment();
        }
    }
}
