namespace ValriNo
{
    using AlvaLin;

    /// <summary>
    /// Interface ISiteParser.
    /// </summary>
    public interface ISiteParser
    {
        /// <summary>
        /// Initializes the site.
        /// </summary>
        void GenerateSite();

        /// <summary>
        /// The parse site.
        /// </summary>
        /// <param name="error">
        /// The error.
        /// </param>
        /// <param name="errorMessage">
        /// The error message.
        /// </param>
        /// <returns>
        /// The <see cref="AbstractInfo"/>.
        /// </returns>
        AbstractInfo ParseSite(uint error, string errorMessage);

        /// <summary>
        /// Gets an error.
        /// </summary>
        uint Error { get;}

        /// <summary>
        /// Gets an error message.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Checks is need to process sniffer.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        bool NeedToProcessSniffer();

        /// <summary>
        /// Gets a site id.
        /// </summary>
        SiteID SiteID { get; }

        /// <summary>
        /// The path.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        string Path();
    }
}
