namespace Common.Tools.LicenseValidation
{
    public interface IValidator
    {
        bool Check(string key);
    }
}
