using System;

namespace Common.Advertising.Pages.ViewModel
{
    /// <summary>
    /// A banner page: shown when it needs to be, and asking to be shown again through UpdateAdvertising.
    /// </summary>
    public interface IAdvertisingPage
    {
        event EventHandler UpdateAdvertising;

        bool NeedToShow();

        void Show();

        void UnShow();
    }
}
