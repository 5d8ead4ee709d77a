using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Analytics;
using Common.DravotoDialogs;
using Common.Interfaces;
using Common.Tools;
using Common.Tools.Web;
using Monetization.Services;

namespace VideoConverter.Tests.Monetization
{
    internal class ProductionEnvironment : IEnvironmentProvider
    {
        public ApplicationEnvironment GetEnvironment() => ApplicationEnvironment.Production;
    }

    internal class MemoryLicenseStorage : ILicenseStorage
    {
        public string Key;
        public void Save(string key) => Key = key;
        public void Delete() => Key = null;
        public string Read() => Key;
    }

    internal class RecordingAnalytics : IAnalytics
    {
        public readonly List<IEvent> Events = new List<IEvent>();
        public void HandleEvent(IEvent @event) => Events.Add(@event);
        public long GetElapsedMillis() => 0;
    }

    internal class RecordingDialogs : IDravotoDialogShower
    {
        public readonly List<string> Captions = new List<string>();
        public DravotoDialogResult Show(string caption, string text) => Record(caption);
        public DravotoDialogResult Show(string caption, string text, DravotoDialogIcon icon) => Record(caption);
        public DravotoDialogResult Show(string caption, string text, DravotoDialogButton button) => Record(caption);
        public DravotoDialogResult Show(string caption, string text, DravotoDialogButton button, DravotoDialogIcon icon) => Record(caption);
        private DravotoDialogResult Record(string caption) { Captions.Add(caption); return default(DravotoDialogResult); }
    }

    internal class RecordingUrlOpener : IUrlOpener
    {
        public readonly List<Uri> Opened = new List<Uri>();
        public void OpenUrl(Uri uri) => Opened.Add(uri);
    }

    /// <summary>
    /// Sends the requests the code addresses to the vendor's hosts to a local stand-in over plain http.
    /// </summary>
    internal class LocalHostHandler : DelegatingHandler, IHttpClientFactory
    {
        private readonly int _port;

        public LocalHostHandler(int port) : base(new HttpClientHandler { UseProxy = false })
        {
            _port = port;
        }

        public HttpClient CreateClient() => new HttpClient(new LocalHostHandler(_port));

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = "http", Host = "127.0.0.1", Port = _port }.Uri;
            return base.SendAsync(request, cancellationToken);
        }
    }

    /// <summary>
    /// The program's web client, with the vendor's host swapped for the local stand-in.
    /// </summary>
    internal class LocalWebClient : IWebClient
    {
        private readonly int _port;
        private readonly WebClient _client = new WebClient();

        public LocalWebClient(int port) { _port = port; }

        public string GetString(Uri uri) => _client.GetString(Local(uri));

        public System.Net.WebResponse Post(Uri uri, byte[] data, bool isJson) => _client.Post(Local(uri), data, isJson);

        private Uri Local(Uri uri) => new UriBuilder(uri) { Scheme = "http", Host = "127.0.0.1", Port = _port }.Uri;
    }
}
