/*
 * Raises a barrier's accept and close events, with no arguments.
 */
using System;

namespace Monetization.ViewModels
{
    public interface IBarrierViewModel
    {
        event Action AcceptOfferPressed;

        event Action ClosePressed;
    }
}
