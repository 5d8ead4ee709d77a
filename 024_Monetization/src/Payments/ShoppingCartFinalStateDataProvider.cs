/*
 * Builds the extra data attached to the shopping-cart link: an optional local server port, the
 * two-letter language of the configured culture and an app name. All three are fixed at
 * construction and returned on each Provide call.
 */
using System.Globalization;
using Common;

namespace Monetization.Payments
{
    public class ShoppingCartFinalStateDataProvider : IShoppingCartFinalStateDataProvider
    {
        private readonly int? _localServerPort;
        private readonly string _language;
        private readonly string _appName;

        public ShoppingCartFinalStateDataProvider(int? localServerPort, ApplicationSettings applicationSettings)
        {
            _localServerPort = localServerPort;
            // GetCultureInfo throws CultureNotFoundException for an unknown culture name; for
            // example "de-DE" gives "de".
            _language = CultureInfo.GetCultureInfo(applicationSettings.Culture).TwoLetterISOLanguageName;
            _appName = Toggling.Configuration.IsEnabled<Toggling.FoundlingBuildConfigToggle>()
                   ? "Foundling"
                   : applicationSettings.CurrentApplication.ToString();
        }

        /// <summary>
        /// The paymentInfo argument is not read, and localServerPort stays null when no port was
        /// given.
        /// </summary>
        public object Provide(IPaymentInfo paymentInfo) =>
            new
            {
                localServerPort = _localServerPort,
                language = _language,
                appName = _appName
            };
    }
}
