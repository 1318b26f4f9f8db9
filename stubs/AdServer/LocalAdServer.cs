// Stand-in for the maker's ad server, which cannot be had here: a small HTTP server on this machine's
// loopback address, on a free port, that serves the files of its www/ folder (the mediation config with
// cross-promo zones beside the AdMob ones, the cross-promo config with a default and a Russian zone, and
// blank images). While it runs, the web-request stand-in sends the requests for the ad server's host name
// to it. Not part of any real library.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace AdServerStandIn
{
    public sealed class LocalAdServer : IDisposable
    {
        /// <summary>The ad server's host name in the game's URLs (Advertisment/Mediation/MediationUtils.cs).</summary>
        public const string HostName = "ads-server.example";

        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string _root = Path.Combine(AppContext.BaseDirectory, "AdServer", "www");

        private LocalAdServer()
        {
            _listener.Start();
            BaseAddress = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";
            new Thread(AcceptLoop) { IsBackground = true, Name = "LocalAdServer" }.Start();
        }

        /// <summary>Where the server answers, e.g. "http://127.0.0.1:40123/".</summary>
        public string BaseAddress { get; }

        /// <summary>Starts serving and points the ad server's host name at this server until it is disposed.</summary>
        public static LocalAdServer Start()
        {
            var server = new LocalAdServer();
            UnityWebRequest.HostRedirects[HostName] = server.BaseAddress;
            return server;
        }

        public void Dispose()
        {
            UnityWebRequest.HostRedirects.Remove(HostName);
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        /// <summary>Answers one GET with the file at the request's path, or 404 when there is none.</summary>
        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII, false, 1024, true);
                    string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    string relative = requestLine.Length > 1 ? Uri.UnescapeDataString(requestLine[1].Split('?')[0]).TrimStart('/') : string.Empty;
                    string path = Path.GetFullPath(Path.Combine(_root, relative));
                    bool found = path.StartsWith(_root + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(path);
                    byte[] body = found ? File.ReadAllBytes(path) : Encoding.ASCII.GetBytes("Not found");
                    string type = !found ? "text/plain" : path.EndsWith(".png", StringComparison.Ordinal) ? "image/png" : "application/json";
                    byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: " + type
                        + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
            }
            catch (IOException)
            {
                // The client went away; nothing to answer.
            }
        }
    }
}
