/*
 * Polls a license server for a ready key identified by paramId. The staging or regular endpoint is
 * chosen from the current environment. Both methods send HTTP GET requests and return the body of
 * the first successful response. They return null if no request succeeds before they stop.
 * WaitForLicenseKey stops after a total time budget. WaitForLicenseKeyAsync runs until its
 * cancellation token is signalled.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Tools;
using Common.Tools.Web;
using Toolbox.UriTools;

namespace Monetization.Services
{
    public class LicenseKeyReceiver : ILicenseKeyReceiver
    {
        public async Task<string> WaitForLicenseKey( string paramId, TimeSpan waitTime )
        {
            string machineKey = _environmentProvider.GetEnvironment() == ApplicationEnvironment.Staging
                ? "https://staging-licenses.example/api/v1/ReadyKeys"
                : "https://licenses.example/api/v1/ReadyKeys";

            var uri = BuildUri
                .FromString( machineKey )
                .AddOrReplaceParam( "paramId", paramId )
                .Please();

            string result = null;
            // Counts the real time spent per round, request plus pause, and not just the pauses.
            var accumulator = TimeSpan.Zero;

            // A zero or negative waitTime sends no request and returns null. For example, with 10
            // s and rounds of about 3.2 s, requests go out at about 0, 3.2, 6.4 and 9.6 s, and the
            // loop stops once the total passes 10 s.
            while( accumulator < waitTime )
            {
                var before = DateTime.Now;

                using( var httpClient = _httpClientFactory.CreateClient() )
                {
                    var serverResponse = await httpClient.GetAsync( uri );

                    // A non-success status is not an error here; the loop simply waits and asks
                    // again. A success breaks out before the pause.
                    if( serverResponse.IsSuccessStatusCode )
                    {
                        result = await serverResponse.Content.ReadAsStringAsync();

                        break;
                    }
                }

                // The 3-second pause blocks a thread-pool thread rather than the caller's thread.
                await Task.Factory.StartNew( () => Thread.Sleep( 3000 ) );
                
                accumulator += DateTime.Now - before;
            }

            return result;
        }

        public async Task<string> WaitForLicenseKeyAsync( string paramId, CancellationToken cancellationToken )
        {
            string machineKey = _environmentProvider.GetEnvironment() == ApplicationEnvironment.Staging
                ? "https://staging-licenses.example/api/v1/ReadyKeys"
                : "https://licenses.example/api/v1/ReadyKeys";

            var uri = BuildUri
                .FromString( machineKey )
                .AddOrReplaceParam( "paramId", paramId )
                .Please();

            // Interval between requests.
            TimeSpan waitTime = TimeSpan.FromSeconds( 3 );
            string result = null;
            TimeSpan accumulator = TimeSpan.Zero;

            // On cancellation, this check returns the current result, null. Cancellation during a
            // request or pause may instead surface as an OperationCanceledException.
            while( !cancellationToken.IsCancellationRequested )
            {
                // The first request is sent only after about 3 s of 10 ms pauses, not at once. The
                // counter then resets, so requests go out roughly every 3 s plus request time.
                if( accumulator >= waitTime )
                {
                    accumulator = TimeSpan.Zero;

                    using( var httpClient = _httpClientFactory.CreateClient() )
                    {
                        var serverResponse = await httpClient.GetAsync( uri, cancellationToken );

                        if( serverResponse.IsSuccessStatusCode )
                        {
                            result = await serverResponse.Content.ReadAsStringAsync();
                            break;
                        }
                    }
                }

                var timeToSleep = TimeSpan.FromMilliseconds( 10 );

                await Task.Factory.StartNew( () =>
                {
                    Thread.Sleep( timeToSleep );
                    // The captured accumulator is updated inside the task. Awaiting the task makes
                    // the new value visible before the next check.
                    accumulator = accumulator.Add( timeToSleep );
                }, cancellationToken );
            }

            return result;
        }

        public LicenseKeyReceiver( IEnvironmentProvider environmentProvider, IHttpClientFactory httpClientFactory )
        {
            _environmentProvider = environmentProvider;
            _httpClientFactory = httpClientFactory;
        }

        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IHttpClientFactory _httpClientFactory;
    }
}
