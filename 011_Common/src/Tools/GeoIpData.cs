namespace Common.Tools
{
    /// <summary>
    /// Where the user is, as the geo-IP service reports it.
    /// </summary>
    public class GeoIpData
    {
        public string Country { get; set; }

        public string Region { get; set; }

        public string City { get; set; }
    }
}
