namespace Common.Tools
{
    /// <summary>
    /// A pack's check whether it was paid for, handed on to the activation views.
    /// </summary>
    public interface IPackPaymentChecker
    {
        KeyValidationResult CheckKey(string key);
    }
}
