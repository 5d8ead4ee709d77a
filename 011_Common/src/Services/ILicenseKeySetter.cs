namespace Common.Services
{
    public interface ILicenseKeySetter
    {
        void SetLicenseKey(string key);
    }
}
