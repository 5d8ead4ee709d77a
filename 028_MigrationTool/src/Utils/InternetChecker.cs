/*
 * Probes a fixed web address to decide whether the machine is online. An OK response is cached, so
 * later calls return true without a request. A failure or non-OK answer is rechecked on every
 * call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;


namespace MigrationTool.Utils
{
    [ExcludeFromCodeCoverage]
    public class InternetChecker : IInternetChecker
    {
        private bool _isInternetConnectionEnabled;


        private const string ConnectionTestUrl = "http://www.facebook.com";
        public bool CheckInternetConnection()
        {
            if (_isInternetConnectionEnabled)
            {
                return true;
            }

            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(ConnectionTestUrl);
                httpWebRequest.Timeout = 5000;
                httpWebRequest.Credentials = CredentialCache.DefaultNetworkCredentials;

                var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                _isInternetConnectionEnabled = httpWebResponse.StatusCode == HttpStatusCode.OK;
                httpWebResponse.Close();
                return _isInternetConnectionEnabled;
            }
            catch (Exception)
            {
                // Any exception counts as offline, including an error status or a timeout after
                // five seconds.
                return false;
            }
        }
    }
}
