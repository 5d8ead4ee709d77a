/*
 * Supplies the texts of the mega pack exit offer window: headers, a three-part subheader, five
 * feature lines, a footer and two payment button captions. All of them are read once in the
 * constructor.
 */
using Monetization.Payments;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace Monetization.Services.TextProviders.KingLevel
{
    using Monetization.Resources;

    public class ExitOfferTextProvider : IExitOfferTextProvider
    {
        public ExitOfferTextProvider(Currency currency)
        {
            // Copies the UI culture of the application's dispatcher thread to the calling thread
            // before any resource is read, so the culture-dependent lookups below use it. The
            // change stays on the calling thread after the constructor returns. Without a running
            // application, the thread's culture is left as it is.
            if (Application.Current != null)
            {
                Thread.CurrentThread.CurrentUICulture = Application.Current.Dispatcher.Thread.CurrentUICulture;
            }
            
            PurchaseHeader = Monetization.FVCMegaPackPurchaseHeader;
            OfferHeader = Monetization.ExitOfferHeader;

            OfferSubheaderPart1 = Monetization.ExitOfferSubheaderPart1;
            // The second subheader part is a format template whose first placeholder receives the
            // sign of the given currency.
            OfferSubheaderPart2 = string.Format(Monetization.ExitOfferSubheaderPart2, currency.ToCurrencySign());
            OfferSubheaderPart3 = Monetization.ExitOfferSubheaderPart3;

            OfferFeatures = new List<string>()
            {
                Monetization.ExitOfferSubheaderFeature1,
                Monetization.ExitOfferSubheaderFeature2,
                Monetization.ExitOfferSubheaderFeature3,
                Monetization.ExitOfferSubheaderFeature4,
                Monetization.ExitOfferSubheaderFeature5
            };

            OfferFooterHeader = Monetization.ExitOfferFooterHeader;
            PayPalButtonText = Monetization.PayPalButtonText;
            PayWithCardButtonText = Monetization.BuyButtonText;
        }

        public string PurchaseHeader { get; }
        public string OfferHeader { get; }
        public string OfferSubheaderPart1 { get; }
        public string OfferSubheaderPart2 { get; }
        public string OfferSubheaderPart3 { get; }
        public List<string> OfferFeatures { get; }
        public string OfferFooterHeader { get; }
        public string PayPalButtonText { get; }
        public string PayWithCardButtonText { get; }
    }
}
