namespace ValriNo
{
    using ValriNo.SupportedSite;

    using AlvaLin;

    using NLog;

    /// <summary>
    /// The website parser.
    /// </summary>
    public class WebsiteParser : ISiteParser
    {
        #region Constants
        /// <summary>
        /// The log.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Fields
        /// <summary>
        /// The url.
        /// </summary>
        private string _url;

        /// <summary>
        /// The sniffer enabled flag.
        /// </summary>
        private readonly bool _snifferEnabled;

        /// <summary>
        /// The error code.
        /// </summary>
        private uint _error;

        /// <summary>
        /// The error message.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// The site.
        /// </summary>
        private ISite _site;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="WebsiteParser"/> class.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <param name="snifferEnabled">
        /// The sniffer enabled.
        /// </param>
        public WebsiteParser(string url, bool snifferEnabled)
        {
            _url = url;
            _snifferEnabled = snifferEnabled;
        }

        #region Public Properties

        /// <summary>
        /// Gets a last error.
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
        #endregion 

        /// <summary>
        /// Initializes the site.
        /// </summary>   
        public void GenerateSite()
        {
            var site = HtmlParserHelper.TryFind(ref _url, _snifferEnabled);
            // Runs before _site is set, so if the check throws, _site stays null and ParseSite
            // returns null.
            HtmlParserHelper.IsAlive(_url);
            _site = site;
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
            _error = error;
            _errorMessage = errorMessage;
            if (_site == null)
            {
                return null;
            }
            // Login runs even when an error was passed in, and a failure here stops parsing below.
            CheckLogin(_site, _url);
            AbstractInfo info = null;
            if (_error == 0)
            {
                // Parsing runs only with no error from earlier steps or from login.
                _error = _site.Parse(_url, out info);
            }
                
            return info;
        }
        
        /// <summary>
        /// Checks need to process sniffer.
        /// </summary>
        /// <returns>
        /// Flag.
        /// </returns>
        public bool NeedToProcessSniffer()
        {
            // Decides whether HtmlParser falls back to capture after an error or empty result.
            return _snifferEnabled;
        }

        /// <summary>
        /// Gets a site id.
        /// </summary>
        public SiteID SiteID
        {
            get
            {
                return _site != null ? _site.SiteID : SiteID.Error;
            }
        }

        #region Private Methods
        /// <summary>
        /// The check login.
        /// </summary>
        /// <param name="site">
        /// The site.
        /// </param>
        /// <param name="url">
        /// The url.
        /// </param>
        private void CheckLogin(ISite site, string url)
        {
            // Stored credentials are always tried; a failed login is an error even on sites where
            // login is optional.
            if (site.LoginInfoExists())
            {
                if (!site.Login(url))
                {
                    _errorMessage = "CheckLogin failed";
                    Logger.Warn(_errorMessage);
                    _error = (uint)GeneralError.LoginFailed;
                }
            }
            else
            {
                // Without credentials, only sites that require login fail.
                if (site.MandatoryLogin)
                {
                    _errorMessage = "CheckLogin auth needed";
                    Logger.Warn(_errorMessage);
                    _error = (uint)GeneralError.AuthNeeded;
                }
            }
        }

        /// <summary>
        /// The url parameter.
        /// </summary>
        /// <returns>
        /// Url.
        /// </returns>
        public string Path()
        {
            // Returns the address after any scheme was added, which the capture fallback then
            // uses.
            return _url;
        }
        #endregion
    }
}
