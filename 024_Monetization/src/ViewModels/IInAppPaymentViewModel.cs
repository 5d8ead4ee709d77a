/*
 * Exposes the in-app window's title, target address and animation visibility.
 */
using System;

namespace Monetization.ViewModels
{
    public interface IInAppPaymentViewModel
    {
        string Title { get; }
        Uri TargetUrl { get; }
        bool IsAnimationVisible { get; set; }
    }
}
