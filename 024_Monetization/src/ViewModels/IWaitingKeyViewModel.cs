/*
 * Waiting-for-key step that exposes two read-only status texts for binding.
 */
namespace Monetization.ViewModels
{
    public interface IWaitingKeyViewModel : IViewModelWithVisibility
    {
        string TryingToActivateText { get; }
        string KeyHasBeenSentText { get; }
    }
}
