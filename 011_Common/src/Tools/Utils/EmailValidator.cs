using System.Net.Mail;

namespace Common.Tools.Utils
{
    public static class EmailValidator
    {
        /// <summary>
        /// True for a single plain address such as "name@example.com".
        /// </summary>
        public static bool IsEmailValid(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;
            try
            {
                return new MailAddress(email).Address == email;
            }
            catch (System.FormatException)
            {
                return false;
            }
        }
    }
}
