namespace ValriNo
{
    using ValriNo.SupportedSite;

    using AlvaLin;

    /// <summary>
    /// The file parser.
    /// </summary>
    public class FileParser : ISiteParser
    {
        /// <summary>
        /// URL file path.
        /// </summary>
        private readonly string _urlFilePath;

        /// <summary>
        /// URL
        /// </summary>
        private string _url;

        /// <summary>
        /// Error code.
        /// </summary>
        private uint _error;

        /// <summary>
        /// Error message.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// The site.
        /// </summary>
        private ISite _site;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileParser"/> class.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <param name="urlFilePath">
        /// The url file path.
        /// </param>
        public FileParser(string url, string urlFilePath)
        {
            // Only the constructor sets these; the file path is what gets parsed, and the address
            // is stamped onto the result afterwards.
            _url = url;
            _urlFilePath = urlFilePath;
        }

        /// <summary>
        /// Initializes the site.
        /// </summary>   
        public void GenerateSite()
        {
            // Replaces any earlier site on each call, so ParseSite returns null until this has run
            // once.
            _site = new UrlFile();
        }

        /// <summary>
        /// Parses the site.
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
            // The incoming error is stored before the null check, so with no site the caller still
            // reads back the error it passed in.
            _error = error;
            _errorMessage = errorMessage;
            if (_site == null)
            {
                return null;
            }
            AbstractInfo info;
            // Unlike WebsiteParser, parsing runs even when the incoming error is nonzero, and its
            // result overwrites it.
            _error = _site.Parse(_urlFilePath, out info);
            // Overrides whatever address the file yielded; if Parse leaves info null this line
            // throws.
            info.m_url = _url;
            return info;
        }

        /// <summary>
        /// Gets an error.
        /// </summary>
        public uint Error
        {       
            get
            {
                return _error;
            }
        }

        /// <summary>
        /// Gets an error message.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
        }
        
        /// <summary>
        /// Checks is need to process sniffer.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool NeedToProcessSniffer()
        {
            // A saved link file never falls back to stream capture.
            return false;
        }

        /// <summary>
        /// Gets a site id.
        /// </summary>
        public SiteID SiteID
        {
            get
            {
            // Before GenerateSite has run, reports SiteID.ERROR.
            return _site != null ? _site.SiteID : SiteID.ERROR;
            }
        }

        /// <summary>
        /// The url parameter.
        /// </summary>
        /// <returns>
        /// Url file path.
        /// </returns>
        public string Path()
        {
            return _urlFilePath;
        }
    }
}
