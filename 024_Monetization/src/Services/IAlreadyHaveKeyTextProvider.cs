/*
 * Key-validation texts plus a title and a settable pack name.
 */
namespace Monetization.Services
{
    public interface IAlreadyHaveKeyTextProvider : IKeyValidationTextProvider
    {
        string Title { get; }

        string PackName { get; set; }
    }
}
