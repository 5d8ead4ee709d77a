using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common.Advertising.Pages.ViewModel;
using Common.ViewModels;
using VideoConverter.Commands;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    /// <summary>
    /// Base for add-on pack banners: picks one random headline from the given list and leaves
    /// install, learn-more and show logic to each pack.
    /// </summary>
    public abstract class PackPageViewModelBase : ViewModelBase, IAdvertisingPage
    {
        private readonly List<string> _bannerTexts;
        private string _bannerText;
        private string _bannerDescription;
        private ICommand _installCommand;
        private ICommand _learnMoreCommand;
        private bool _learnMoreVisible;

        public bool LearnMoreVisible
        {
            get { return _learnMoreVisible; }
            set
            {
                if (_learnMoreVisible == value)
                    return;
                
                _learnMoreVisible = value;
                OnPropertyChanged("LearnMoreVisible");
            }
        }

        protected PackPageViewModelBase(List<string> bannerTexts, string bannerDescription)
        {
            _bannerDescription = bannerDescription;
            _bannerTexts = bannerTexts;
            // Set through the property so the change notification fires; its guard skips the call
            // if the value is already true.
            LearnMoreVisible = true;
            // Requires a non-empty list: with zero texts Random.Next(0, 0) returns 0 and the
            // indexer throws.
            UpdateBannerText();
        }

        public ICommand InstallCommand
        {
            get { return _installCommand ?? (_installCommand = new DelegateCommand(Install)); }
        }

        public ICommand LearnMoreCommand
        {
            get
            {
                return _learnMoreCommand ?? (_learnMoreCommand = new DelegateCommand(LearnMore));
            }
        }

        public string BannerText
        {
            get { return _bannerText; }
            private set
            {
                if (_bannerText == value)
                    return;
                _bannerText = value;
                OnPropertyChanged("BannerText");
            }
        }

        public string BannerDescription
        {
            get { return _bannerDescription; }
            private set
            {
                if (_bannerDescription == value)
                    return;
                _bannerDescription = value;
                OnPropertyChanged("BannerDescription");
            }
        }

        public void UpdateBannerText()
        {
            // A fresh Random per call is seeded from the clock, so rapid repeated calls can return
            // the same text. The upper bound is exclusive, so every index from 0 to Count-1 can be
            // picked.
            BannerText = _bannerTexts[new Random().Next(0, _bannerTexts.Count)];
        }

        public event EventHandler UpdateAdvertising;

        protected virtual void OnUpdateAdvertising()
        {
            // The handler is copied to a local first so an unsubscribe on another thread between
            // the null check and the call cannot cause a null invocation.
            EventHandler handler = UpdateAdvertising;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected abstract void Install();

        protected abstract void LearnMore();

        public abstract bool NeedToShow();

        public abstract void Show();

        public abstract void UnShow();
    }
}
