// Stand-in support shared by the server stand-ins (the ad server, the time server): a small HTTP server on
// this machine's loopback address, on a free port, that answers one GET per connection with what the
// subclass gives for the request's path. While it runs, the web-request stand-in sends the requests for the
// stood-in server's host name to it. Not part of any real library.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace SdkStandIns
{
    public abstract class LoopbackHttpServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string _hostName;

        /// <summary>Starts serving and points <paramref name="hostName"/> at this server until it is disposed.</summary>
        protected LoopbackHttpServer(string hostName)
        {
            _hostName = hostName;
            _listener.Start();
            BaseAddress = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";
            new Thread(AcceptLoop) { IsBackground = true, Name = GetType().Name }.Start();
            UnityWebRequest.HostRedirects[hostName] = BaseAddress;
        }

        /// <summary>Where the server answers, e.g. "http://127.0.0.1:40123/".</summary>
        public string BaseAddress { get; }

        public void Dispose()
        {
            UnityWebRequest.HostRedirects.Remove(_hostName);
            _listener.Stop();
        }

        /// <summary>The answer to a GET of <paramref name="path"/> (unescaped, without query and leading '/'),
        /// or false for 404.</summary>
        protected abstract bool Answer(string path, out string contentType, out byte[] body);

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

        /// <summary>Answers one GET with the subclass's answer for the request's path, or 404 when there is none.</summary>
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
                    bool found = Answer(relative, out string type, out byte[] body);
                    if (!found)
                    {
                        type = "text/plain";
                        body = Encoding.ASCII.GetBytes("Not found");
                    }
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
