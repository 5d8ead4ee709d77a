namespace ValriNo
{
    /// <summary>
    /// The i site parser factory.
    /// </summary>
    public interface ISiteParserFactory
    {
        /// <summary>
        /// The create with.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <param name="withSniffer">
        /// The with sniffer.
        /// </param>
        /// <returns>
        /// The <see cref="ISiteParser"/>.
        /// </returns>
        ISiteParser CreateWith(string url, bool withSniffer);
        
        /// <summary>
        /// The create with.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <param name="filename">
        /// The filename.
        /// </param>
        /// <returns>
        /// The <see cref="ISiteParser"/>.
        /// </returns>
        ISiteParser CreateWith(string url, string filename);

        /// <summary>
        /// The create sniffer checker parameters.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <returns>
        /// The <see cref="ISiteParser"/>.
        /// </returns>
        ISiteParser CreateSnifferCheckerParameters(string url);
    }
}
