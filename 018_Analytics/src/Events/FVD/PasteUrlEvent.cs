namespace Analytics.Events.FVD
{
    /// <summary>
    /// URL pasted by the user; the Dravoto sender posts it as paste_url.
    /// </summary>
    public class PasteUrlEvent : IEvent
    {
        public PasteUrlEvent(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
