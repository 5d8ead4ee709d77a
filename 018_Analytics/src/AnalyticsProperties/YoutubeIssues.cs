namespace Analytics.AnalyticsProperties
{
    /// <summary>
    /// Whether page content and the base script may go with a parsing issue report.
    /// </summary>
    public class YoutubeIssues
    {
        public bool AllowToSendDetails { get; set; }
    }
}
