/*
 * Adds a settable IsVisible flag, and this is the type the SwitchTo methods accept.
 */
using Common.ViewModels;

namespace Monetization.ViewModels
{
    public interface IViewModelWithVisibility : IViewModelBase
    {
        bool IsVisible { get; set; }
    }
}
