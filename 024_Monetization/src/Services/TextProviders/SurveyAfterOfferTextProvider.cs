/*
 * Supplies the title and the five answer variants of the survey shown after an offer. Every
 * property rereads its resource on each access instead of storing a value.
 */
namespace Monetization.Services.TextProviders
{
    public class SurveyAfterOfferTextProvider : ISurveyAfterOfferTextProvider
    {
        public string Title => Resources.Monetization.SurveyAfterOfferTitle;
        public string Variant1 => Resources.Monetization.SurveyAfterOfferVariant1;
        public string Variant2 => Resources.Monetization.SurveyAfterOfferVariant2;
        public string Variant3 => Resources.Monetization.SurveyAfterOfferVariant3;
        public string Variant4 => Resources.Monetization.SurveyAfterOfferVariant4;
        public string Variant5 => Resources.Monetization.SurveyAfterOfferVariant5;
    }
}
