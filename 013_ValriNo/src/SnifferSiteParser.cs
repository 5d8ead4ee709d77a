namespace ValriNo
{
    using ValriNo.SupportedSite;

    using AlvaLin;

    /// <summary>
    /// The sniffer site parser.
    /// </summary>
    public class SnifferSiteParser : ISiteParser
    {
        /// <summary>
        /// The url.
        /// </summary>
        private readonly string _url;

        /// <summary>
        /// The site.
        /// </summary>
        private readonly ISite _site = new CaptureLibSite();

        /// <summary>
        /// Initializes a new instance of the <see cref="SnifferSiteParser"/> class.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        public SnifferSiteParser(string url)
        {
            // The capture site is fixed at construction; GenerateSite has nothing to choose.
            _url = url;
        }
        
        /// <summary>
        /// Initializes the site.
        /// </summary>   
        public void GenerateSite()
        {
            // sniffer site parser
        }
        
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
        public AbstractInfo ParseSite(uint error, string errorMessage)
        {
            AbstractInfo info = null;
            // Skips capture when a previous step failed, leaving Error at its last value and
            // returning null.
            if (error == 0)
            {
                Error = _site.Parse(_url, out info);
            }

            return info;
        }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        public uint Error { get; private set; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // Always null, so after a fallback the caller's error message is cleared.
                return null;
            }
        }

        /// <summary>
        /// Checks need to process sniffer.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool NeedToProcessSniffer()
        {
            // Returns true, but the capture path never asks again, so this cannot cause another
            // fallback.
            return true;
        }

        /// <summary>
        /// Gets a site id.
        /// </summary>
        public SiteID SiteID
        {
            get
            {
                return _site.SiteID;
            }
        }

        /// <summary>
        /// Gets a path.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string Path()
        {
            return _url;
        }
    }
}
