/*
 * Tray popup contract with a settable waiting time, change notification, and close and speed-up
 * events.
 */
using System;
using System.ComponentModel;

namespace Monetization.ViewModels
{
    public interface ITrayOfferPopupViewModel : INotifyPropertyChanged
    {
        TimeSpan WaitingTime { get; set; }

        event Action OfferClosed;
        event Action SpeedUp;
    }
}
