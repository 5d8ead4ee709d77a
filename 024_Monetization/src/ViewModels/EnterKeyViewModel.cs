/*
 * Backs a key-entry panel. Key changes are taken only while IsVisible is true. An externally
 * assigned KeyValidationResult picks the status Text and decides the cross and checkmark icons,
 * the get-key link (old or new layout, depending on a split test), the reactivation link, the
 * free-key link, and whether Enter and Accept can run. Each command only raises an event: Accept
 * passes Key, the others pass EventArgs.Empty. The constructors chain: the one-argument one sets
 * the text and the initial result, and the others add the referral and get-key-link switches
 * afterwards.
 */
using Common.Commands;
using Common.Tools;
using Monetization.ViewModels;
using Monetization.Services.TextProviders;
using SplitTesting;
using SplitTesting.Tests;
using System;
using System.Windows.Input;

namespace Monetization.ViewModels
{
    public class EnterKeyViewModel : ViewModelBase, IEnterKeyViewModel
    {
        private readonly IKeyValidationTextProvider _keyValidationTextProvider;
        /// <summary>
        /// Gates GetFreeKeyVisibility. It stays false when the one-argument constructor is used.
        /// </summary>
        private readonly bool _isReferralSystemEnabled;
        private bool _isVisible;
        private string _key;
        private string _text;
        private KeyValidationResult _keyValidationResult;
        private bool _isEnterKeyFieldDisabled;
        private bool _getFreeKeyVisibility;
        private DelegateCommand _enterKeyCommand;
        private DelegateCommand _getKeyCommand;
        private DelegateCommand _acceptCommand;
        private DelegateCommand _reactivateKeyCommand;
        private DelegateCommand _getFreeKeyCommand;

        /// <summary>
        /// The chained constructor runs first, so the initial UpdateGetFreeKeyVisibility saw this
        /// field as false. The free-key link is only reconsidered on the next KeyValidationResult
        /// assignment.
        /// </summary>
        public EnterKeyViewModel(IKeyValidationTextProvider keyValidationTextProvider, bool isReferralSystemEnabled)
            : this(keyValidationTextProvider)
        {
            _isReferralSystemEnabled = isReferralSystemEnabled;
        }

        /// <summary>
        /// Master switch for IsGetKeyLinkVisible. It defaults to true, and only the three-argument
        /// constructor changes it.
        /// </summary>
        private bool _isGetKeyLinkVisible = true;
        public bool AllowPressKey
        {
            get; set;
        } = true;
        public EnterKeyViewModel(IKeyValidationTextProvider keyValidationTextProvider)
        {
            _keyValidationTextProvider = keyValidationTextProvider;

            // Key is still null here, so the setter's UpdateText chooses KeyInstructionsText and
            // the free-key link starts hidden.
            KeyValidationResult = new KeyValidationResult(false, false, string.Empty, false, false, false);
            EnterKeyOrEmail = keyValidationTextProvider.EnterKeyOrEmailText;
            UpdateText();
        }

        public EnterKeyViewModel(IKeyValidationTextProvider keyValidationTextProvider, bool isReferralSystemEnabled, bool isGetKeyLinkVisible)
            : this(keyValidationTextProvider, isReferralSystemEnabled)
        {
            _isGetKeyLinkVisible = isGetKeyLinkVisible;
        }
        /// <summary>
        /// Gated like Accept, but it raises OnEnterKeyButtonClicked without the key, so subscribers
        /// must read Key themselves.
        /// </summary>
        public ICommand EnterKeyCommand => _enterKeyCommand ??
                                           (_enterKeyCommand =
                                               new DelegateCommand(EnterKeyCommandExecute, () => CanAcceptKey));

        public ICommand GetKeyCommand =>
            _getKeyCommand ?? (_getKeyCommand = new DelegateCommand(GetKeyCommandExecute));

        /// <summary>
        /// The only command that hands the current Key to its event.
        /// </summary>
        public ICommand AcceptCommand => _acceptCommand ??
                                         (_acceptCommand = new DelegateCommand(() => OnAcceptButtonClicked?.Invoke(Key),
                                             () => CanAcceptKey));

        public ICommand ReactivateKeyCommand => _reactivateKeyCommand ??
                                                (_reactivateKeyCommand =
                                                    new DelegateCommand(ReactivateKeyCommandExecute));

        public ICommand GetFreeKeyCommand => _getFreeKeyCommand ?? (_getFreeKeyCommand = new DelegateCommand(GetFreeKeyCommandExecute));

        public event Action<string> OnAcceptButtonClicked;
        public event EventHandler OnEnterKeyButtonClicked;
        public event EventHandler OnGetKeyLinkClicked;
        public event EventHandler OnReactivateKeyClicked;
        public event EventHandler OnGetFreeKeyClicked;

        public string EnterKeyOrEmail { get; }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>
        /// While IsVisible is false, an assignment is dropped silently and Key keeps its old value.
        /// While visible, a null value would make Replace throw. Spaces are removed, e.g. "AB CD"
        /// becomes "ABCD".
        /// </summary>
        public string Key
        {
            get => _key;
            set
            {
                if (_isVisible)
                {
                    _key = value.Replace(" ", string.Empty);
                    OnPropertyChanged(nameof(Key));
                }
            }
        }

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
        /// Text and the free-key flag are recomputed before the notifications go out. Every
        /// computed link and icon flag is announced because none of them raise their own change.
        /// Last, the commands re-query CanAcceptKey.
        /// </summary>
        public KeyValidationResult KeyValidationResult
        {
            get => _keyValidationResult;
            set
            {
                _keyValidationResult = value;
                UpdateText();
                UpdateGetFreeKeyVisibility();

                OnPropertyChanged(nameof(IsCrossVisible));
                OnPropertyChanged(nameof(IsCheckmarkVisible));
                OnPropertyChanged(nameof(KeyValidationResult));
                OnPropertyChanged(nameof(IsGetKeyLinkVisible));
                OnPropertyChanged(nameof(IsOldDesignGetKeyLinkVisible));
                OnPropertyChanged(nameof(IsNewDesignGetKeyLinkVisible));
                OnPropertyChanged(nameof(IsReactivationLinkLinkVisible));
                
                _acceptCommand?.RaiseCanExecuteChanged();
                _enterKeyCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Both parts must hold. The key must be invalid or activated on another PC, and it must be
        /// either not blacklisted or expired. Example: an invalid, non-blacklisted key returns
        /// _isGetKeyLinkVisible. A valid key not activated elsewhere returns false. A blacklisted
        /// but expired key passes the second part.
        /// </summary>
        public bool IsGetKeyLinkVisible
        {
            get
            {
                return (!KeyValidationResult.IsKeyValid ||
                        KeyValidationResult.IsKeyActivatedOnOtherPc) &&
                       (!KeyValidationResult.IsKeyBlackListed || KeyValidationResult.IsKeyExpired) ? _isGetKeyLinkVisible : false;
            }
        }
        /// <summary>
        /// Exactly one of the old and new layouts is true whenever IsGetKeyLinkVisible is true,
        /// chosen by IsBuyTheKeyButtonAvailable.
        /// </summary>
        public bool IsOldDesignGetKeyLinkVisible => IsGetKeyLinkVisible && !IsBuyTheKeyButtonAvailable;

        public bool IsNewDesignGetKeyLinkVisible => IsGetKeyLinkVisible && IsBuyTheKeyButtonAvailable;

        /// <summary>
        /// Evaluated on every read. It is true only when the split test is added and rolled into
        /// its Enabled group.
        /// </summary>
        public bool IsBuyTheKeyButtonAvailable => SplitTests.Get<StayOpenThreePriceOfferV2SplitTest>().
                                                                                AddedAndRolledWith(StayOpenThreePriceOfferV2SplitTest.Groups.Enabled);

        /// <summary>
        /// Hidden for an expired key even when the result allows reactivation.
        /// </summary>
        public bool IsReactivationLinkLinkVisible => KeyValidationResult.CanReactivate && !KeyValidationResult.IsKeyExpired;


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
        /// Delegates to the result's own rule rather than combining flags here.
        /// </summary>
        public bool CanAcceptKey => KeyValidationResult.CanAcceptKey;

        public bool IsCheckmarkVisible => CanAcceptKey;

        /// <summary>
        /// Unlike the other flags, activation on this PC does not show the cross, and an invalid
        /// result shows it only once Key is non-empty.
        /// </summary>
        public bool IsCrossVisible =>
            ((!KeyValidationResult.IsKeyValid && !string.IsNullOrEmpty(Key)) ||
             KeyValidationResult.IsMail ||
             KeyValidationResult.IsKeyBlackListed ||
             KeyValidationResult.IsKeyActivatedOnOtherPc);

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool GetFreeKeyVisibility
        {
            get => _getFreeKeyVisibility;
            set
            {
                if (_getFreeKeyVisibility == value)
                    return;

                _getFreeKeyVisibility = value;
                OnPropertyChanged(nameof(GetFreeKeyVisibility));
            }
        }

        private void EnterKeyCommandExecute()
        {
            OnEnterKeyButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        private void GetKeyCommandExecute()
        {
            OnGetKeyLinkClicked?.Invoke(this, EventArgs.Empty);
        }

        private void ReactivateKeyCommandExecute()
        {
            OnReactivateKeyClicked?.Invoke(this, EventArgs.Empty);
        }

        private void GetFreeKeyCommandExecute()
        {
            OnGetFreeKeyClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same first-match priority as the dialog version, but with no branch for activation on
        /// this PC, so such a result falls through to the IsKeyValid choice at the end.
        /// </summary>
        private void UpdateText()
        {
            if (string.IsNullOrEmpty(Key))
            {
                Text = _keyValidationTextProvider.KeyInstructionsText;
                return;
            }

            if (KeyValidationResult.IsMail)
            {
                Text = _keyValidationTextProvider.KeyInstructionsText;
                return;
            }

            if (KeyValidationResult.IsKeyExpired)
            {
                Text = _keyValidationTextProvider.KeyHasExpiredText;
                return;
            }

            if (KeyValidationResult.IsKeyBlackListed)
            {
                Text = _keyValidationTextProvider.IllegalKeyText;
                return;
            }

            if (KeyValidationResult.IsKeyActivatedOnOtherPc)
            {
                Text = _keyValidationTextProvider.HasAlreadyBeenActivatedText;
                return;
            }

            Text = KeyValidationResult.IsKeyValid
                ? _keyValidationTextProvider.ThankYouText
                : _keyValidationTextProvider.UnsuccessfulCaseHandlingInstructionsText;
        }

        /// <summary>
        /// Example: blacklisted, not expired, with referral enabled gives true. If the same key is
        /// also expired, it gives false.
        /// </summary>
        private void UpdateGetFreeKeyVisibility()
        {
            GetFreeKeyVisibility = KeyValidationResult.IsKeyBlackListed && !KeyValidationResult.IsKeyExpired && _isReferralSystemEnabled;
        }
    }
}
