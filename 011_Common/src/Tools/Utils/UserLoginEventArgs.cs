using System;

namespace Common.Tools.Utils
{
    /// <summary>
    /// Which sign-in the user took and whether it gave an address.
    /// </summary>
    public class UserLoginEventArgs : EventArgs
    {
        private UserLoginEventArgs(string provider, bool isSuccessful)
        {
            Provider = provider;
            IsSuccessful = isSuccessful;
        }

        public string Provider { get; }

        public bool IsSuccessful { get; }

        public static UserLoginEventArgs GoogleLogin(bool isSuccessful)
        {
            return new UserLoginEventArgs("Google", isSuccessful);
        }

        public static UserLoginEventArgs FacebookLogin(bool isSuccessful)
        {
            return new UserLoginEventArgs("Facebook", isSuccessful);
        }
    }
}
