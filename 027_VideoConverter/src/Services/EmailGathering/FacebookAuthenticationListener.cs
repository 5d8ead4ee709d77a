using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace VideoConverter.Services.EmailGathering
{
    /// <summary>
    /// One-shot loopback HTTP endpoint that waits for the sign-in page to post back the result.
    /// </summary>
    public class FacebookAuthenticationListener : IDisposable
    {
        private readonly HttpListener _listener;

        public FacebookAuthenticationListener()
        {
            _listener = new HttpListener();
        }

        public string EndpointUrl { get; private set; }

        public void Start()
        {
            var port = GetFreePort();
            // The 128-bit random path segment makes the URL unguessable, so only the page given
            // this URL can post to it. Example: a 16-byte token becomes 32 lowercase hex
            // characters.
            var url = $"http://localhost:{port}/{CreateToken()}/";
            EndpointUrl = url;

            _listener.Prefixes.Add(url);
            _listener.Start();
        }

        public void Dispose()
        {
            ((IDisposable) _listener)?.Dispose();
        }

        public async Task<string> WaitForPostAsync()
        {
            return await Task.Factory.StartNew(WaitForPostInternal);
        }

        private static string CreateToken()
        {
            var bytes = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }

            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }

        private static int GetFreePort()
        {
            // Port 0 lets the OS pick a free port; it is released again before HttpListener binds,
            // so another process could take it in between.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Blocks until a POST arrives; GetContext throws once the listener is disposed, which ends
        /// the wait.
        /// </summary>
        private string WaitForPostInternal()
        {
            while (true)
            {
                var context = _listener.GetContext();
                using (var response = context.Response)
                {
                    // CORS headers go on every response, including preflight OPTIONS, so the
                    // browser page may post cross-origin.
                    AddCorsHeadersToResponse(response);

                    // Non-POST requests, such as the preflight, get an empty reply and the loop
                    // keeps waiting.
                    if (context.Request.HttpMethod.ToUpper() != "POST")
                        continue;

                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        private static void AddCorsHeadersToResponse(HttpListenerResponse response)
        {
            response.Headers.Add("Access-Control-Allow-Origin: *");
            response.Headers.Add("Access-Control-Allow-Headers: Content-Type");
        }
    }
}
