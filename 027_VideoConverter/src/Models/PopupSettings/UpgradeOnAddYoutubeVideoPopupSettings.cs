namespace VideoConverter.Models.PopupSettings
{
    /// <summary>
    /// Settings for the upgrade prompt shown when an online video is added; when IsEnabled is false
    /// the prompt is not used.
    /// </summary>
    public class UpgradeOnAddYoutubeVideoPopupSettings
    {
        public UpgradeOnAddYoutubeVideoPopupSettings(bool isEnabled, Resources resource)
        {
            this.IsEnabled = isEnabled;
            this.Resource = resource;
        }
        public bool IsEnabled { get; }
        public Resources Resource { get; }
        public class Resources
        {
            public string UpgradeDescriptionText { get; set; }
            public string UpgradeTitleText { get; set; }
            public string UpgradeButtonText { get; set; }
        }
    }
}
