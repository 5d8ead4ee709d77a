/*
 * Backs a dialog for entering a license key. The constructor loads the stored key through the
 * LicenseKey setter, so IsKeyValid and IsKeyEmpty are computed at once. Each later edit repeats
 * the validation through LicenseChecker. OK saves and activates the key only when it is valid, and
 * both OK and Cancel raise CloseRequest for the view to act on.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using ConverterCommon.Models;
using ConverterCommon.Tools;

namespace VideoConverter.ViewModels
{
    internal class LicenseKeyViewModel : ViewModelBase
    {
        private string _licenseKey;
        private bool _isKeyValid;
        private bool _isKeyEmpty;
        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand _howToGetKeyCommand;

        public LicenseKeyViewModel()
        {
            LicenseKey = Options.Instance.LicenseKey;
        }

        public string LicenseKey
        {
            get { return _licenseKey; }
            set
            {
                // An unchanged value returns before validation and notifications, so setting the
                // same key twice raises nothing.
                if (_licenseKey == value) return;
                _licenseKey = value;
                UpdateIsKeyValid();
                // Null and "" both count as empty; a key made only of spaces does not.
                IsKeyEmpty = string.IsNullOrEmpty(_licenseKey);
                OnPropertyChanged("LicenseKey");
            }
        }
        public bool IsKeyValid
        {
            get { return _isKeyValid; }
            private set
            {
                if (_isKeyValid == value) return;
                _isKeyValid = value;
                OnPropertyChanged("IsKeyValid");
            }
        }
        public bool IsKeyEmpty
        {
            get { return _isKeyEmpty; }
            private set
            {
                if (_isKeyEmpty == value) return;
                _isKeyEmpty = value;
                OnPropertyChanged("IsKeyEmpty");
            }
        }

        /// <summary>
        /// Starts with an empty delegate so the commands can invoke it without a null check.
        /// </summary>
        public event EventHandler CloseRequest = delegate { };

        public ICommand OkCommand
        {
            get { return _okCommand ?? (_okCommand = new DelegateCommand(OkCommandExecute)); }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelCommandExecute));
            }
        }

        public ICommand HowToGetKeyCommand
        {
            get
            {
                return _howToGetKeyCommand ?? (_howToGetKeyCommand = new DelegateCommand(HowToGetKeyCommandExecute));
            }
        }

        private void OkCommandExecute()
        {
            if (IsKeyValid)
            {
                // The key is stored in Options and written to the registry, and only then is
                // LicenseChecker told to refresh the license.
                Options.Instance.LicenseKey = LicenseKey;
                Options.Instance.WriteToRegistry();
                LicenseChecker.UpdateLicense();
            }
            CloseRequest(this, EventArgs.Empty);
        }

        private void CancelCommandExecute()
        {
            // Closes without touching the stored key, whatever has been typed.
            CloseRequest(this, EventArgs.Empty);
        }

        private void HowToGetKeyCommandExecute() { }
        
        private void UpdateIsKeyValid()
        {
            IsKeyValid = LicenseChecker.CheckKey(LicenseKey);
        }
    }
}
