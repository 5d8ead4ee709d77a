/*
 * Event carrying one language string, fixed at construction and read-only afterward.
 */
namespace Analytics.Events.FVC
{
    public class ClickChangeLanguageOKEvent : IEvent
    {
        #region Constructors

        public ClickChangeLanguageOKEvent(string language)
        {
            Language = language;
        }

        #endregion

        public string Language { get; }
    }
}
