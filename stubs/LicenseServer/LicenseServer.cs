// Stands in for the vendor's licence server that Common.Tools.License.LicenseChecker asks about keys: it refuses every key.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    /// <summary>
    /// Listens on 127.0.0.1 and answers every request with a refused key.
    /// </summary>
    public sealed class LicenseServer : IDisposable
    {
        private const string Refusal = "{\"IsKeyValid\":false}";
        private readonly TcpListener _listener;

        public LicenseServer(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Address = new Uri("http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/");
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public Uri Address { get; }

        public static void Main(string[] args)
        {
            using (var server = new LicenseServer(args.Length > 0 ? int.Parse(args[0]) : 8088))
            {
                Console.WriteLine("LicenseServer listening on " + server.Address);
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
                for (var line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                {
                }
                var bytes = Encoding.UTF8.GetBytes(Refusal);
                var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " +
                                                   bytes.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
