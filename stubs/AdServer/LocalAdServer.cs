// Stand-in for the maker's ad server, which cannot be had here: a small HTTP server on this machine's
// loopback address, on a free port (SdkCommon/LoopbackHttpServer.cs), that serves the files of its www/
// folder (the mediation config with cross-promo zones beside the AdMob ones, the cross-promo config with a
// default and a Russian zone, and blank images). While it runs, the web-request stand-in sends the requests
// for the ad server's host name to it. Not part of any real library.
using System;
using System.IO;
using SdkStandIns;

namespace AdServerStandIn
{
    public sealed class LocalAdServer : LoopbackHttpServer
    {
        /// <summary>The ad server's host name in the game's URLs (Advertisment/Mediation/MediationUtils.cs).</summary>
        public const string HostName = "ads-server.example";

        private readonly string _root = Path.Combine(AppContext.BaseDirectory, "AdServer", "www");

        private LocalAdServer() : base(HostName)
        {
        }

        /// <summary>Starts serving and points the ad server's host name at this server until it is disposed.</summary>
        public static LocalAdServer Start()
        {
            return new LocalAdServer();
        }

        /// <summary>The file at the request's path, or none.</summary>
        protected override bool Answer(string path, out string contentType, out byte[] body)
        {
            string file = Path.GetFullPath(Path.Combine(_root, path));
            bool found = file.StartsWith(_root + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(file);
            body = found ? File.ReadAllBytes(file) : null;
            contentType = file.EndsWith(".png", StringComparison.Ordinal) ? "image/png" : "application/json";
            return found;
        }
    }
}
