namespace AlvaLin
{
    /// <summary>
    /// Something whose media info comes from a site parser.
    /// </summary>
    public interface IParseble
    {
        MediaSiteParser Parser { get; }
    }
}
