/*
 * Holds the login and proxy settings the program shares. Init passes a GlobalInfo to the HttpGen
 * singleton, and GlobalInfo() reads it back from there, so the result is null until Init has run.
 */
using System.Collections.Generic;

namespace GlobalSettings
{
    public class LoginInfo
    {
        public string m_login;
        public string m_password;

        public LoginInfo(string login, string password)
        {
            m_login = login;
            m_password = password;
        }
    }

    public class GlobalInfo
    {
        public string m_proxy;
        public string m_username;
        public string m_password;
        public Dictionary<uint, LoginInfo> Logins = new Dictionary<uint, LoginInfo>();
    }

    public static class GlobalSettings
    {
        public static void Init(GlobalInfo info)
        {
            HttpGen.Instance().Init(info);
        }

        public static GlobalInfo GlobalInfo()
        {
            return HttpGen.Instance().GlobalInfo;
        }
    }
}
