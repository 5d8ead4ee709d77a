namespace Common.Tools.AvailableDomain
{
    /// <summary>
    /// The domain of the update server.
    /// </summary>
    public static class AvailableDomain
    {
        private const string UpdateServerDomain = "www.update-server.example";

        public static string Get()
        {
            return UpdateServerDomain;
        }
    }
}
