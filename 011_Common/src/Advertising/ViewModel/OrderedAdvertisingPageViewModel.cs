using System;
using System.Collections.Generic;
using System.Linq;
using Common.Advertising.Pages.ViewModel;
using Common.ViewModels;

namespace Common.Advertising.ViewModel
{
    /// <summary>
    /// Shows the first of its pages, in their order, that needs to be shown; a page asking to be shown again is told on.
    /// </summary>
    public class OrderedAdvertisingPageViewModel : ViewModelBase, IAdvertisingPage
    {
        private readonly List<IAdvertisingPage> _pages;
        private IAdvertisingPage _currentPage;

        public OrderedAdvertisingPageViewModel(List<IAdvertisingPage> pages)
        {
            _pages = pages;
            foreach (var page in pages)
                page.UpdateAdvertising += (sender, args) => UpdateAdvertising?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler UpdateAdvertising;

        public IAdvertisingPage CurrentPage
        {
            get { return _currentPage; }
            private set
            {
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        public bool NeedToShow()
        {
            return _pages.Any(p => p.NeedToShow());
        }

        public void Show()
        {
            var page = _pages.FirstOrDefault(p => p.NeedToShow());
            if (page == _currentPage)
                return;
            _currentPage?.UnShow();
            CurrentPage = page;
            page?.Show();
        }

        public void UnShow()
        {
            _currentPage?.UnShow();
            CurrentPage = null;
        }
    }
}
