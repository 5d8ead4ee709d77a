/*
 * Event carrying a language string and a country string, both fixed at construction and read-only.
 */
namespace Analytics.Events.FVC
{
    public class ApplicationWithLanguageEvent : IEvent
    {
        public ApplicationWithLanguageEvent(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }
        public string Country { get; }
    }
}
