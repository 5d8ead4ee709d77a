// Stands in for the vendor's servers that 024 Monetization reaches (ready keys, key reactivation, web-offer prices page, static images, checkout pages): it never hands out a key, refuses every reactivation and answers every payment as unpaid.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MonetizationServer
{
    /// <summary>
    /// Listens on 127.0.0.1; the program reaches it as its proxy (the code's addresses are fixed).
    /// </summary>
    public sealed class MonetizationServer : IDisposable
    {
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYGBgAAAABQABpfZFQAAAAABJRU5ErkJggg==");

        private readonly TcpListener _listener;

        public MonetizationServer(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Address = new Uri("http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/");
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public Uri Address { get; }

        public static void Main(string[] args)
        {
            using (var server = new MonetizationServer(args.Length > 0 ? int.Parse(args[0]) : 8089))
            {
                Console.WriteLine("MonetizationServer listening on " + server.Address);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Loop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var request = (reader.ReadLine() ?? string.Empty).Split(' ');
                for (var line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                {
                }
                var url = request.Length > 1 ? request[1] : string.Empty;
                Answer(stream, url);
                Console.WriteLine(request[0] + " " + url);
            }
        }

        private static void Answer(Stream stream, string url)
        {
            if (url.IndexOf("/ReadyKeys", StringComparison.OrdinalIgnoreCase) >= 0)
                Write(stream, "404 Not Found", "text/plain", new byte[0]);
            else if (url.IndexOf("/Reactivation/", StringComparison.OrdinalIgnoreCase) >= 0)
                Write(stream, "200 OK", "application/json",
                    Encoding.UTF8.GetBytes("{\"IsSuccess\":false,\"DaysBeforeNextActivation\":-1,\"Message\":\"Reactivation refused: licence server stand-in\"}"));
            else if (url.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                Write(stream, "200 OK", "image/png", BlankPng);
            else
                Write(stream, "200 OK", "application/json", Encoding.UTF8.GetBytes("{\"paid\":false}"));
        }

        private static void Write(Stream stream, string status, string contentType, byte[] body)
        {
            var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " +
                                               body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
