using AlvaLin;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// A source of media info for one kind of address.
    /// </summary>
    public interface ISite
    {
        uint Parse(string url, out AbstractInfo info);

        SiteID SiteID { get; }
    }
}
