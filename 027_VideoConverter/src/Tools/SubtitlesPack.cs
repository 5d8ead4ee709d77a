/*
 * Describes a subtitles pack with two static entry points: one opens its info page and one starts
 * the shared install flow. Install hands the base class a factory that builds the payment view
 * model from a remote default price, a PayPal payment in the current culture and a minimum
 * donation.
 */
using ConverterCommon.Statistics;
using System;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install;

namespace VideoConverter.Tools
{
    public class SubtitlesPack : Pack
    {
        static readonly Uri _defaultPriceUri = new Uri(
            "http://www.videoconverter.example/files/fvc_subtitles_pack/default_subtitles_pack_price");
        private const string _learnMoreUrl = "http://www.videoconverter.example/packs/subtitles";
        private const string _subtitlesPackPayPalButton = "YOUR_PAYPAL_BUTTON_ID";
        /// <summary>
        /// Smallest donation, in dollars, that the payment view model is given.
        /// </summary>
        private const int _minimalDonateInDollars = 4;

        public static void LearnMore()
        {
            LearnMore(MiroVia.SubtitlesLearnMoreUrl, _learnMoreUrl);
        }

        public static void Install(object owner = null)
        {
            // The lambda builds the factory only when the base Install calls it with
            // setNextViewModel, and owner, possibly null, is passed through unchanged.
            Install(LearnMore, setNextViewModel
                => new SubtitlesPackInstallViewModelsFactory(new PaymentActivationViewModelSubtitlesPack(
                    new PackPriceLoader(_defaultPriceUri, 5),
                    new ConverterCommon.Tools.PayPalPayment(_subtitlesPackPayPalButton,
                        ConverterCommon.Models.Options.Instance.CultureInfo.Name),
                    _minimalDonateInDollars),
                    setNextViewModel,
                    new Common.Tools.DefaultProcessStarter(),
                    PacksBansGAnalyticsCollector.Get()),
                owner);
        }
    }
}
