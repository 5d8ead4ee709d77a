namespace ValriNo
{
    /// <summary>
    /// The site parser factory.
    /// </summary>
    internal class SiteParserFactory : ISiteParserFactory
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
        public ISiteParser CreateWith(string url, bool withSniffer)
        {
            // Used both for the first address and for each redirect target.
            return new WebsiteParser(url, withSniffer);
        }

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
        public ISiteParser CreateWith(string url, string filename)
        {
            return new FileParser(url, filename);
        }

        /// <summary>
        /// The create sniffer checker parameters.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <returns>
        /// The <see cref="ISiteParser"/>.
        /// </returns>
        public ISiteParser CreateSnifferCheckerParameters(string url)
        {
            // The given path is parsed by stream capture regardless of site.
            return new SnifferSiteParser(url);
        }
    }
}
