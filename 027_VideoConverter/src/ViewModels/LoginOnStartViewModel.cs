using System;
using System.Windows.Input;
using Common.Tools.Utils;
using VideoConverter.Services.EmailGathering;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// Start-up e-mail prompt. Accepts a typed address or one from Google or Facebook sign-in,
    /// raises outcome events, and posts valid addresses with the opt-in choice and country.
    /// </summary>
    public sealed class LoginOnStartViewModel : Common.ViewModels.ViewModelBase
    {
        #region Constants

        /// <summary>
        /// Tags every submitted contact so the contacts service can tell it came from the start-up
        /// prompt.
        /// </summary>
        private const string Source = "FVC_startup";

        #endregion


        #region Fields

        private readonly IEmailGatheringService _emailGatheringService;
        private readonly string _userId;

        private string _country;
        private string _email;
        /// <summary>
        /// Opt-in defaults to true, so the address is sent as allowing mail unless the user clears
        /// it.
        /// </summary>
        private bool _isUserAllowToEmailReceived = true;

        private ICommand _continueCommand;
        private ICommand _loginViaGoogleCommand;
        private ICommand _userDoesntWantToConvert;
        private ICommand _loginViaFacebookCommand;
        private ICommand _closeCommand;

        #endregion
        #region Ctor

        public LoginOnStartViewModel(IEmailGatheringService emailGatheringService, string userId, string country)
        {
            _emailGatheringService = emailGatheringService;
            _userId = userId;
            _country = country;
        }

        #endregion


        #region Event

        /// <summary>
        /// Takes login details plus the exception, not the usual sender/args pair.
        /// </summary>
        public event Action<UserLoginEventArgs, Exception> ErrorOccured;
        public event EventHandler<UserLoginEventArgs> UserLoggedIn;
        public event EventHandler<EventArgs> UserClickedDontWantToConvert;
        public event EventHandler<EventArgs> ContinueWithValidEmail;
        public event EventHandler<EventArgs> InvalidEmailEntered;
        public event EventHandler<EventArgs> UserClickedCloseButton;

        #endregion

        #region Properties

        /// <summary>
        ///     This command brings the application window to the foreground
        /// </summary>
        public ICommand ActivateAppCommand { get; set; }

        public ICommand LoginViaGoogleCommand => _loginViaGoogleCommand ?? (_loginViaGoogleCommand = new Commands.DelegateCommand(LoginViaGoogleAsync));

        public ICommand LoginViaFacebookCommand => _loginViaFacebookCommand ?? (_loginViaFacebookCommand = new Commands.DelegateCommand(LoginViaFacebookAsync));

        public ICommand ContinueCommand => _continueCommand ?? (_continueCommand = new Commands.DelegateCommand(Continue));

        public ICommand UserDoesntWantToConvertCommand =>
            _userDoesntWantToConvert ?? (_userDoesntWantToConvert = new Commands.DelegateCommand(UserDoesntWantToConvert));
        
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new Commands.DelegateCommand(Close));
        
        public bool IsUserAllowToEmailReceived
        {
            get { return _isUserAllowToEmailReceived; }
            set
            {
                _isUserAllowToEmailReceived = value;
                OnPropertyChanged(nameof(IsUserAllowToEmailReceived));
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
                
                // Revalidation runs on every set, so IsEmailValid always reflects the current text
                // when Continue runs.
                EmailUpdated();
            }
        }

        public bool IsEmailValid { get; set; }

        #endregion

        #region Methods

        private void UserDoesntWantToConvert()
        {
            UserClickedDontWantToConvert?.Invoke(this, EventArgs.Empty);
        }

        private void EmailUpdated()
        {
            IsEmailValid = EmailValidator.IsEmailValid(_email);
            OnPropertyChanged(nameof(IsEmailValid));
        }

        private void Continue()
        {
            if (IsEmailValid)
            {
                // Listeners are told before the send starts.
                ContinueWithValidEmail?.Invoke(this, EventArgs.Empty);
                _emailGatheringService.SendEmail(Email, _userId, IsUserAllowToEmailReceived, _country, Source);
            }
            else
            {
                InvalidEmailEntered?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// async void: the catch below is the only place a fault is seen; anything escaping it
        /// would surface on the dispatcher.
        /// </summary>
        private async void LoginViaGoogleAsync()
        {
            try
            {
                var googleAuthenticator = new GoogleAuthenticator();

                var isLoginSuccessful = await googleAuthenticator.Login();

                // Runs after the browser sign-in returns, whether it succeeded or not, to pull the
                // app back to the front.
                ActivateAppCommand?.Execute(null);

                if (isLoginSuccessful)
                {
                    var email = await googleAuthenticator.GetUserEmail();

                    // A provider address that fails validation is reported as an unsuccessful
                    // login and is not sent.
                    if (EmailValidator.IsEmailValid(email))
                    {
                        UserLoggedIn?.Invoke(this, UserLoginEventArgs.GoogleLogin(true));
                        _emailGatheringService.SendEmail(email, _userId, IsUserAllowToEmailReceived, _country,
                            Source);
                    }
                    else
                        UserLoggedIn?.Invoke(this, UserLoginEventArgs.GoogleLogin(false));
                    // Returning here keeps the failure report below for the case where Login
                    // returned false.
                    return;
                }

                ErrorOccured?.Invoke(UserLoginEventArgs.GoogleLogin(false), new Exception("Failed to obtain users email"));
            }
            catch (Exception ex)
            {
                ActivateAppCommand?.Execute(null);

                ErrorOccured?.Invoke(UserLoginEventArgs.GoogleLogin(false), ex);
            }
        }

        private async void LoginViaFacebookAsync()
        {
            try
            {
                var authenticator = new FacebookAuthenticator();

                var isLoginSuccessful = await authenticator.Login();

                ActivateAppCommand?.Execute(null);

                if (isLoginSuccessful)
                {
                    // Set by the authenticator's PerformLogin only after the posted status was
                    // "OK".
                    var email = authenticator.UserEmail;

                    if (EmailValidator.IsEmailValid(email))
                    {
                        UserLoggedIn?.Invoke(this, UserLoginEventArgs.FacebookLogin(true));
                        _emailGatheringService.SendEmail(email, _userId, IsUserAllowToEmailReceived, _country, Source);
                    }
                    else
                    {
                        UserLoggedIn?.Invoke(this, UserLoginEventArgs.FacebookLogin(false));
                    }

                    return;
                }

                ErrorOccured?.Invoke(UserLoginEventArgs.FacebookLogin(false), new Exception("Failed to obtain users email"));
            }
            catch (Exception ex)
            {
                ActivateAppCommand?.Execute(null);

                ErrorOccured?.Invoke(UserLoginEventArgs.FacebookLogin(false), ex);
            }           
        }

        private void Close()
        {
            UserClickedCloseButton?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
