using System;
using Common.Advertising.Pages.ViewModel;

namespace Common.Advertising.ViewModel
{
    /// <summary>
    /// The empty page: always there to show, shows nothing.
    /// </summary>
    public class NullAdvertisingPageViewModel : IAdvertisingPage
    {
        public event EventHandler UpdateAdvertising { add { } remove { } }

        public bool NeedToShow()
        {
            return true;
        }

        public void Show()
        {
        }

        public void UnShow()
        {
        }
    }
}
