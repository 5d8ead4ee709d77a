// Stands in for the vendor's migration/activation server that MigrationTool posts to (used as http_proxy on 127.0.0.1).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MigrationServer
{
    /// <summary>
    /// Answers every request sent to it as a proxy: a GET (the internet check) with 200, an analytics hit with 200,
    /// and every migration request with a refusal, as a licence server does here.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 8087);
            listener.Start();
            Console.WriteLine("MigrationServer listening on http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var first = (reader.ReadLine() ?? string.Empty).Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (var line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                {
                    var colon = line.IndexOf(':');
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                var body = new char[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
                for (var read = 0; read < body.Length;)
                    read += reader.Read(body, read, body.Length - read);
                var url = first.Length > 1 ? first[1] : string.Empty;
                var answer = first[0] == "POST" && url.IndexOf("/Migration/", StringComparison.OrdinalIgnoreCase) >= 0
                    ? "{\"Status\":\"Error\",\"ErrorMessage\":\"Migration refused: licence server stand-in\",\"ActivatedPacks\":null}"
                    : string.Empty;
                Console.WriteLine(first[0] + " " + url + " " + new string(body) + " -> " + (answer.Length > 0 ? answer : "200"));
                var bytes = Encoding.UTF8.GetBytes(answer);
                var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " +
                                                   bytes.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
