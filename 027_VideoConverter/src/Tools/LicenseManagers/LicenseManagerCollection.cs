namespace VideoConverter.Tools.LicenseManagers
{
    /// <summary>
    /// The program's licence managers, one per pack, as the start creates them.
    /// </summary>
    public class LicenseManagerCollection : ILicenseManagers
    {
        public LicenseManagerCollection(GoldPackLicenseManager goldPackLicenseManager, RemoveBrandingLicenseManager removeBrandingLicenseManager,
            SubtitlePackLicenseManager subtitlePackLicenseManager, SuperSalePackLicenseManager superSalePackLicenseManager,
            SuperSpeedPackLicenseManager superSpeedPackLicenseManager, WebPackLicenseManager webPackLicenseManager)
        {
            GoldPackLicenseManager = goldPackLicenseManager;
            RemoveBrandingLicenseManager = removeBrandingLicenseManager;
            SubtitlePackLicenseManager = subtitlePackLicenseManager;
            SuperSalePackLicenseManager = superSalePackLicenseManager;
            SuperSpeedPackLicenseManager = superSpeedPackLicenseManager;
            WebPackLicenseManager = webPackLicenseManager;
        }

        public GoldPackLicenseManager GoldPackLicenseManager { get; }

        public RemoveBrandingLicenseManager RemoveBrandingLicenseManager { get; }

        public SubtitlePackLicenseManager SubtitlePackLicenseManager { get; }

        public SuperSalePackLicenseManager SuperSalePackLicenseManager { get; }

        public SuperSpeedPackLicenseManager SuperSpeedPackLicenseManager { get; }

        public WebPackLicenseManager WebPackLicenseManager { get; }
    }
}
