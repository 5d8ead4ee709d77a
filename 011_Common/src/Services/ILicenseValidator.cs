namespace Common.Services
{
    /// <summary>
    /// A pack's licence check, handed on to the views that offer the pack.
    /// </summary>
    public interface ILicenseValidator
    {
    }
}
