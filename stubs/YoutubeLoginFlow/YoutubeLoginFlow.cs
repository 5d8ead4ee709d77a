// Stand-in for the YouTube sign-in (a browser login window, not in the tree): no login is asked for and none succeeds.
using System;
using Analytics;

namespace VideoConverter.Services
{
    public static class YoutubeLoginFlow
    {
        public class LoginResult
        {
            public bool IsLoginSuccess { get; set; }
            public string Cookie { get; set; }
        }

        public static bool IsNeedToShowLoginWindow => false;

        public static bool IsNeedToLogin => false;

        public static string Cookie => null;

        public static void Login(Action<LoginResult> callback, IAnalytics analytics)
        {
            callback(new LoginResult());
        }
    }
}
