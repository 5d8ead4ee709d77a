namespace Analytics.AnalyticsProperties
{
    /// <summary>
    /// The user's consent to send behaviour data to the server.
    /// </summary>
    public class UserBehaviour
    {
        public bool AllowedSendToServer { get; set; }
    }
}
