using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VideoConverter.Tests.Helpers
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 for tests: answers each request (plain or sent to it as a proxy)
    /// through the given handler and records what it was sent.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Func<Request, (int Status, byte[] Body)> _handler;

        public LocalHttpServer(Func<Request, (int Status, string Body)> handler)
            : this(request =>
            {
                var (status, answer) = handler(request);
                return (status, Encoding.UTF8.GetBytes(answer ?? string.Empty));
            })
        {
        }

        /// <summary>A server answering with bytes, such as a media file.</summary>
        public LocalHttpServer(Func<Request, (int Status, byte[] Body)> handler)
        {
            _handler = handler;
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public int Port { get; }

        public string Address => "http://127.0.0.1:" + Port + "/";

        public List<Request> Requests { get; } = new List<Request>();

        /// <summary>Sends every web request to a non-local address through this server, as a proxy would, so a fixed URL reaches it.</summary>
        public IDisposable AsDefaultProxy()
        {
            var old = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy(Address, true);
            return new Restore(() => WebRequest.DefaultWebProxy = old);
        }

        private void Loop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    var b = stream.ReadByte();
                    if (b < 0) return;
                    head.Append((char)b);
                }
                var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var first = lines[0].Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (var i = 1; i < lines.Length; i++)
                {
                    var colon = lines[i].IndexOf(':');
                    headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                }
                var body = new byte[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
                for (var read = 0; read < body.Length;)
                    read += stream.Read(body, read, body.Length - read);
                var request = new Request(first[0], first[1], headers, Encoding.UTF8.GetString(body));
                lock (Requests) Requests.Add(request);
                var (status, bytes) = _handler(request);
                var header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " X\r\nContent-Length: " + bytes.Length +
                                                     "\r\nConnection: close\r\n\r\n");
                stream.Write(header, 0, header.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public void Dispose() => _listener.Stop();

        public sealed class Request
        {
            public Request(string method, string url, Dictionary<string, string> headers, string body)
            {
                Method = method;
                Url = url;
                Headers = headers;
                Body = body;
            }

            public string Method { get; }
            public string Url { get; }
            public Dictionary<string, string> Headers { get; }
            public string Body { get; }
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _action;
            public Restore(Action action) { _action = action; }
            public void Dispose() { _action(); }
        }
    }
}
