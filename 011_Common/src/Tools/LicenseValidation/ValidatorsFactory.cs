using Common.Tools.License;

namespace Common.Tools.LicenseValidation
{
    /// <summary>
    /// Key validators per pack. The program's start hands in each pack's licence checker.
    /// </summary>
    public static class ValidatorsFactory
    {
        public static ILicenseChecker GoldPackLicenseChecker { get; set; }

        public static ILicenseChecker SuperSalePackLicenseChecker { get; set; }

        public static IValidator CreateGoldPackKeyValidator()
        {
            return new KeyValidator(GoldPackLicenseChecker);
        }

        public static IValidator CreateSuperSalePackKeyValidator()
        {
            return new KeyValidator(SuperSalePackLicenseChecker);
        }
    }
}
