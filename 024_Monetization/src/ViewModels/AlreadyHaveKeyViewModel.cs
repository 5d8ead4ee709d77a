/*
 * Backs a dialog where the user types a key or an email address. The Key setter strips spaces and
 * raises OnKeyPropertyChanged with the cleaned key. Assigning KeyValidationResult picks the status
 * Text, refreshes the cross, checkmark and reactivation-link flags, and makes the Enter and Accept
 * commands re-check CanAcceptKey. Enter and Accept share one handler that marks the key as
 * accepted and raises OnAcceptButtonClicked. Close raises OnCancel only when no accept came since
 * the previous close, then clears that mark.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using Common.Tools;
using Monetization.ViewModels;
using Monetization.Services.TextProviders;

namespace Monetization.ViewModels
{
    public class AlreadyHaveKeyViewModel : ViewModelBase, IAlreadyHaveKeyViewModel
    {
        private readonly IAlreadyHaveKeyTextProvider _textProvider;
        private string _key;
        private string _text;
        /// <summary>
        /// Latest validation state; every computed flag and the Text choice read from it, so it
        /// must never be null after construction.
        /// </summary>
        private KeyValidationResult _keyValidationResult;
        private bool _isEnterKeyFieldDisabled;
        /// <summary>
        /// Set by an accept so that the next close is not reported as a cancel; every close resets
        /// it.
        /// </summary>
        private bool _keyAccepted;
        /// <summary>
        /// Commands are built on first read and cached, so the RaiseCanExecuteChanged calls reach
        /// the instance the view is bound to; until then they are null, hence the ?. calls in the
        /// result setter.
        /// </summary>
        private DelegateCommand _enterKeyCommand;
        private DelegateCommand _acceptCommand;
        private DelegateCommand _reactivateKeyCommand;
        private DelegateCommand _closeCommand;

        public AlreadyHaveKeyViewModel(IAlreadyHaveKeyTextProvider textProvider)
        {
            _textProvider = textProvider;
            Title = textProvider.Title;

            EnterKeyOrEmail = textProvider.EnterKeyOrEmailText;
            // Starts from a result built with every flag argument false and an empty string. Key
            // is still null at this point, so the setter's UpdateText picks KeyInstructionsText.
            KeyValidationResult = new KeyValidationResult(false, false, string.Empty, false, false, false);
            UpdateText();
        }

        /// <summary>
        /// Enter and Accept run the same handler under the same CanAcceptKey guard, so both set the
        /// accepted mark and pass Key to OnAcceptButtonClicked.
        /// </summary>
        public ICommand EnterKeyCommand => _enterKeyCommand ??
                                           (_enterKeyCommand =
                                               new DelegateCommand(ExecuteAcceptCommand, () => CanAcceptKey));

        public ICommand AcceptCommand => _acceptCommand ??
                                         (_acceptCommand =
                                             new DelegateCommand(ExecuteAcceptCommand, () => CanAcceptKey));

        public ICommand ReactivateKeyCommand =>
            _reactivateKeyCommand ?? (_reactivateKeyCommand = new DelegateCommand(ExecuteReactivateKeyCommand));

        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(ExecuteCloseCommand));

        /// <summary>
        /// The mark is set before the event fires, so if a subscriber closes the dialog while
        /// handling it, that close does not raise OnCancel.
        /// </summary>
        private void ExecuteAcceptCommand()
        {
            _keyAccepted = true;
            OnAcceptButtonClicked?.Invoke(Key);
        }

        private void ExecuteReactivateKeyCommand()
        {
            OnReactivateLinkClicked?.Invoke(Key);
        }

        /// <summary>
        /// Example: accept then close raises no OnCancel and resets the mark; a second close, or a
        /// close with no accept, raises OnCancel.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            if (!_keyAccepted)
            {
                OnCancel?.Invoke();
            }

            _keyAccepted = false;
        }

        public event Action<string> OnAcceptButtonClicked;
        public event Action<string> OnReactivateLinkClicked;
        public event Action<string> OnKeyPropertyChanged;
        public event Action OnCancel;

        public string EnterKeyOrEmail { get; }

        public string Key
        {
            get => _key;
            set
            {
                // value must not be null, because Replace would throw. Example: "AB CD 12" is
                // stored as "ABCD12". Setting Key does not change Text; Text only changes when a
                // new KeyValidationResult is assigned.
                _key = value.Replace(" ", string.Empty);
                OnPropertyChanged(nameof(Key));
                OnKeyPropertyChanged?.Invoke(Key);
            }
        }

        public string Title { get; }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// Text is updated first, then the computed flags are announced, then the commands re-query
        /// CanAcceptKey so the Accept and Enter buttons enable or disable at once.
        /// </summary>
        public KeyValidationResult KeyValidationResult
        {
            get => _keyValidationResult;
            set
            {
                _keyValidationResult = value;
                UpdateText();

                OnPropertyChanged(nameof(IsCrossVisible));
                OnPropertyChanged(nameof(IsCheckmarkVisible));
                OnPropertyChanged(nameof(KeyValidationResult));
                OnPropertyChanged(nameof(IsReactivationLinkLinkVisible));

                _acceptCommand?.RaiseCanExecuteChanged();
                _enterKeyCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// These are fixed at false, so this dialog never shows any get-key link.
        /// </summary>
        public bool IsGetKeyLinkVisible => false;
        public bool IsOldDesignGetKeyLinkVisible => false;

        public bool IsNewDesignGetKeyLinkVisible => false;

        /// <summary>
        /// Follows CanReactivate alone, with no check for an expired key.
        /// </summary>
        public bool IsReactivationLinkLinkVisible => KeyValidationResult.CanReactivate;

        public bool IsEnterKeyFieldDisabled
        {
            get => _isEnterKeyFieldDisabled;
            set
            {
                _isEnterKeyFieldDisabled = value;
                OnPropertyChanged(nameof(IsEnterKeyFieldDisabled));
            }
        }

        /// <summary>
        /// Accept is allowed only for a valid key that is not an email, not blacklisted and not
        /// activated on either PC. Example: IsKeyValid true with IsKeyActivatedOnThisPc true gives
        /// false.
        /// </summary>
        public bool CanAcceptKey => KeyValidationResult.IsKeyValid
                                    && !KeyValidationResult.IsMail
                                    && !KeyValidationResult.IsKeyBlackListed
                                    && !KeyValidationResult.IsKeyActivatedOnOtherPc
                                    && !KeyValidationResult.IsKeyActivatedOnThisPc;

        public bool IsCheckmarkVisible => CanAcceptKey;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so an invalid result shows the cross only when Key is
        /// non-empty. Each of the other four flags shows it on its own, whatever Key holds.
        /// </summary>
        public bool IsCrossVisible =>
            (!KeyValidationResult.IsKeyValid && !string.IsNullOrEmpty(Key) ||
             KeyValidationResult.IsMail ||
             KeyValidationResult.IsKeyBlackListed ||
             KeyValidationResult.IsKeyActivatedOnOtherPc ||
             KeyValidationResult.IsKeyActivatedOnThisPc);

        /// <summary>
        /// The checks run in priority order and the first match wins. An empty Key always shows the
        /// instructions, even with a stale result. A result that is both expired and blacklisted
        /// shows the expired text. Only when no flag matches does IsKeyValid choose between the
        /// thank-you text and the instructions for the unsuccessful case.
        /// </summary>
        private void UpdateText()
        {
            if (string.IsNullOrEmpty(Key))
            {
                Text = _textProvider.KeyInstructionsText;
                return;
            }

            if (KeyValidationResult.IsMail)
            {
                Text = _textProvider.KeyInstructionsText;
                return;
            }

            if (KeyValidationResult.IsKeyExpired)
            {
                Text = _textProvider.KeyHasExpiredText;
                return;
            }
            
            if (KeyValidationResult.IsKeyBlackListed)
            {
                Text = _textProvider.IllegalKeyText;
                return;
            }

            if (KeyValidationResult.IsKeyActivatedOnOtherPc)
            {
                Text = _textProvider.HasAlreadyBeenActivatedText;
                return;
            }

            if (KeyValidationResult.IsKeyActivatedOnThisPc)
            {
                Text = _textProvider.HasAlreadyInstalledOnCurrentPcText;
                return;
            }

            Text = KeyValidationResult.IsKeyValid
                ? _textProvider.ThankYouText
                : _textProvider.UnsuccessfulCaseHandlingInstructionsText;
        }
    }
}
