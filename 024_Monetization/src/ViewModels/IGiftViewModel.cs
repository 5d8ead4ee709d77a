/*
 * Raises ContinuePressed, the gift's only event, with no arguments.
 */
using System;

namespace Monetization.ViewModels
{
    public interface IGiftViewModel
    {
        event Action ContinuePressed;
    }
}
