namespace VideoConverter.Models
{
    /// <summary>
    /// The HTTP proxy the user set: address, port and the optional sign-in.
    /// </summary>
    public class Proxy
    {
        public Proxy(string address, int port)
        {
            Address = address;
            Port = port;
        }

        public string Address { get; set; }

        public int Port { get; set; }

        public bool AuthorizationRequired { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }
    }
}
