namespace ValriNo
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;

    using ValriNo.SupportedSite;

    using AlvaLin;

    using GlobalSettings;

    using NLog;

    /// <summary>
    /// The html parser.
    /// </summary>
    public class HtmlParser : IParser
    {
        #region Constants
        /// <summary>
        /// The log.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Fields
        /// <summary>
        /// The site parser parameters.
        /// </summary>
        private ISiteParser _parameters;

        /// <summary>
        /// The factory.
        /// </summary>
        private readonly ISiteParserFactory _factory;

        /// <summary>
        /// The error.
        /// </summary>
        private uint _error;

        /// <summary>
        /// The error message.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// The is completed.
        /// </summary>
        private bool _isCompleted;

        /// <summary>
        /// The info.
        /// </summary>
        private AbstractInfo _info;

        /// <summary>
        /// The worker.
        /// </summary>
        private BackgroundWorker _worker;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlParser"/> class.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        public HtmlParser(ISiteParser parameters)
            : this(parameters, new SiteParserFactory())
        {
            // nothing
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlParser"/> class.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <param name="factory">
        /// The factory.
        /// </param>
        public HtmlParser(ISiteParser parameters, ISiteParserFactory factory)
        {
            _parameters = parameters;
            _factory = factory;
        }

        /// <summary>
        /// The open.
        /// </summary>
        public void Open()
        {
            // A new worker is made per call; calling Open twice without Close leaves the first
            // worker undisposed.
            _worker = new BackgroundWorker();
            _worker.DoWork += WorkerDoOpen;
            _worker.RunWorkerCompleted += WorkerOpenCompleted;
            _worker.WorkerSupportsCancellation = true;
            // The work runs on a pool thread, so CreateInfo writes _error and _errorMessage off
            // the caller's thread.
            _worker.RunWorkerAsync(_parameters);
        }

        /// <summary>
        /// The close.
        /// </summary>
        public void Close()
        {
            // Throws if Open was never called or Close already ran.
            _worker.Dispose();
            _worker = null;
        }

        /// <summary>
        /// The cancel.
        /// </summary>
        public void Cancel()
        {
            // Only sets the cancellation flag; CreateInfo never checks it, so a running parse
            // still finishes.
            _worker.CancelAsync();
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
        /// Gets isCompleted.
        /// </summary>
        public bool isCompleted
        {
            get
            {
                return _isCompleted;
            }
        }

        /// <summary>
        /// Gets media info.
        /// </summary>
        public AbstractInfo MediaInfo
        {
            get
            {
                return _info;
            }
        }

        /// <summary>
        /// Gets a current site.
        /// </summary>
        public SiteID CurrentSite
        {
            get
            {
                return _parameters == null ? SiteID.Error : _parameters.SiteID;
            }
        }

        #region Private Methods
        /// <summary>
        /// The worker open completed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void WorkerOpenCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A thrown exception inside the worker leaves Result unreadable; CreateInfo catches
            // its own errors so the result is normally available, possibly null.
            _info = e.Result as AbstractInfo;
            // Set last, after _info, so a poller seeing true reads the final info.
            _isCompleted = true;
        }

        /// <summary>
        /// The worker do open.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void WorkerDoOpen(object sender, DoWorkEventArgs e)
        {
            e.Result = CreateInfo((ISiteParser)e.Argument);
        }

        /// <summary>
        /// The create info.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <returns>
        /// The <see cref="AbstractInfo"/>.
        /// </returns>
        private AbstractInfo CreateInfo(ISiteParser parameters)
        {
            // Reset here because this method calls itself for redirects and the previous pass may
            // have left an error set.
            _error = 0;
            // Cookies from an earlier site would otherwise carry into this request, including the
            // redirect target.
            HttpGen.Instance().ClearCookie();
            try
            {
                parameters.GenerateSite();
            }
            catch (UnsupportedSiteException ex)
            {
                _errorMessage = "Exeption in DoOpen: " + ex.Message + " " + ex.StackTrace;
                Logger.Warn(_errorMessage);
                _error = (uint)GeneralError.NotSupportedSite;
            }
            catch (SocketException ex)
            {
                _errorMessage = "Exeption in DoOpen: " + ex.Message + " " + ex.StackTrace;
                Logger.Warn(_errorMessage);
                _error = ConnectionError.FromSocketException(ex);
            }
            catch (InternetNotConnectedException ex)
            {
                _errorMessage = "Exeption in DoOpen: " + ex.Message + " " + ex.StackTrace;
                Logger.Warn(_errorMessage);
                _error = (uint)GeneralError.ConnectionError;
            }
            catch (ProxyErrorException ex)
            {
                _errorMessage = "Exeption in DoOpen: " + ex.Message + " " + ex.StackTrace;
                Logger.Warn(_errorMessage);
                _error = (uint)GeneralError.ProxyError;
            }
            catch (Exception ex)
            {
                _errorMessage = "Exeption in DoOpen: " + ex.Message + " " + ex.StackTrace;
                Logger.Warn(_errorMessage);
                // Any other failure while choosing the site or checking the connection ends up as
                // code 67.
                _error = 67;
            }

            // If site selection failed, nothing is parsed and null is returned with the error
            // kept.
            if (_error == 0)
            {
                var info = ProcessSite(parameters);

                if (_error == (uint)GeneralError.RedirectUrl)
                {
                    // Follows the redirect with a fresh parser keeping the same sniffer setting;
                    // info is assumed non-null here. Each hop recurses with no depth limit.
                    var result = CreateInfo(_factory.CreateWith(info.m_redirectUrl, parameters.NeedToProcessSniffer()));
                    if (result != null)
                    {
                        // The caller sees the first page's address and site id, with the redirect
                        // target recorded alongside.
                        result.m_redirectUrl = info.m_redirectUrl;
                        result.m_url = info.m_url;
                        result.m_siteID = info.m_siteID;
                        return result;
                    }
                }

                // Falls back to capture on any error, or on a single video with no links; a null
                // info with error 0 is returned as is.
                if (_error != 0 || (_error == 0 && info is SingleVideoInfo && (info as SingleVideoInfo).VideoLink.Count == 0))
                {
                    if (parameters.NeedToProcessSniffer())
                    {
                        // This swaps _parameters, so CurrentSite afterwards reports the capture
                        // site.
                        return ProcessSniffer();
                    }
                }

                return info;
            }

            return null;
        }

        /// <summary>
        /// The process site.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <returns>
        /// The <see cref="AbstractInfo"/>.
        /// </returns>
        private AbstractInfo ProcessSite(ISiteParser parameters)
        {
            try
            {
                // The current error is passed in so a parser can skip work when an earlier step
                // failed.
                AbstractInfo info = parameters.ParseSite(_error, _errorMessage);
                _error = parameters.Error;
                _errorMessage = parameters.ErrorMessage;
                return info;
            }
            catch (SupportedSite.ParserException ex)
            {
                _errorMessage = "Exeption in ProcessSite: " + ex.Message + " " + ex.StackTrace;
                Logger.Warn(_errorMessage);
                // A parser exception may carry its own code; without one it counts as a parse
                // error.
                _error = ex.Error == null ? (uint)SiteError.ParseError : ex.Error.Value;
            }
            catch (WebException ex)
            {
                _errorMessage = "Exeption in ProcessSite: " + ex.Message + " " + ex.StackTrace;
                Logger.Warn(_errorMessage);
                _error = ConnectionError.FromWebException(ex);
            }
            catch (SocketException ex)
            {
                _errorMessage = "Exeption in ProcessSite: " + ex.Message + " " + ex.StackTrace;
                Logger.Warn(_errorMessage);
                _error = ConnectionError.FromSocketException(ex);
            }
            catch (Exception ex)
            {
                _errorMessage = "Exeption in ProcessSite: " + ex.Message + ex.StackTrace;
                Logger.Warn(_errorMessage);
                // Anything unexpected while parsing counts as a match error, unlike the 67 used
                // during site selection.
                _error = (uint)SiteError.MatchError;
            }

            return null;
        }

        /// <summary>
        /// The process sniffer.
        /// </summary>
        /// <returns>
        /// The <see cref="AbstractInfo"/>.
        /// </returns>
        private AbstractInfo  ProcessSniffer()
        {
            // Clears the failure that triggered the fallback, because SnifferSiteParser only
            // parses when given error 0.
            _error = 0;
            // Uses _parameters, not the redirect parser passed to CreateInfo, so after a redirect
            // the capture runs on the original path.
            _parameters = _factory.CreateSnifferCheckerParameters(_parameters.Path());
            return ProcessSite(_parameters);
        }
        #endregion
    }

    /// <summary>
    /// The unsupported site exception.
    /// </summary>
    internal class UnsupportedSiteException : Exception
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UnsupportedSiteException"/> class.
        /// </summary>
        public UnsupportedSiteException()
            : base()
        {
            // nothing
        }
        #endregion
    }

    /// <summary>
    /// The internet not connected exception.
    /// </summary>
    internal class InternetNotConnectedException : Exception
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="InternetNotConnectedException"/> class.
        /// </summary>
        public InternetNotConnectedException()
            : base()
        {
            // nothing
        }
        #endregion
    }

    /// <summary>
    /// The proxy error exception.
    /// </summary>
    internal class ProxyErrorException : Exception
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyErrorException"/> class.
        /// </summary>
        public ProxyErrorException()
            : base()
        {
            // nothing
        }
        #endregion
    }
}
