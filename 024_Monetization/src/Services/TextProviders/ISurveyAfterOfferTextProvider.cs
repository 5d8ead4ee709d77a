/*
 * Title and five fixed answer variants for the survey shown after an offer.
 */
namespace Monetization.Services.TextProviders
{
    public interface ISurveyAfterOfferTextProvider
    {
        string Title { get; }

        string Variant1 { get; }
        string Variant2 { get; }
        string Variant3 { get; }
        string Variant4 { get; }
        string Variant5 { get; }
    }
}
