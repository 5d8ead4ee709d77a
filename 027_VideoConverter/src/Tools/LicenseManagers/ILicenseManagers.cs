namespace VideoConverter.Tools.LicenseManagers
{
    public interface ILicenseManagers
    {
        GoldPackLicenseManager GoldPackLicenseManager { get; }

        RemoveBrandingLicenseManager RemoveBrandingLicenseManager { get; }

        SubtitlePackLicenseManager SubtitlePackLicenseManager { get; }

        SuperSalePackLicenseManager SuperSalePackLicenseManager { get; }

        SuperSpeedPackLicenseManager SuperSpeedPackLicenseManager { get; }

        WebPackLicenseManager WebPackLicenseManager { get; }
    }
}
