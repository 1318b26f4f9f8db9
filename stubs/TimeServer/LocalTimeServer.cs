// Stand-in for the world-clock web service that TimeService asks for the current UTC time
// (InAppPurchasing/TimeService.cs), which cannot be reached here: a small HTTP server on this machine's
// loopback address, on a free port (SdkCommon/LoopbackHttpServer.cs), that answers api/json/utc/now with
// this machine's current UTC time, computed on each request, in the fields WorldClockApiData reads. While it
// runs, the web-request stand-in sends the requests for the service's host name to it. Not part of any real library.
using System;
using System.Globalization;
using System.Text;
using Newtonsoft.Json.Linq;
using SdkStandIns;

namespace TimeServerStandIn
{
    public sealed class LocalTimeServer : LoopbackHttpServer
    {
        /// <summary>The service's host name in TimeService's TimeRequestUrl.</summary>
        public const string HostName = "worldclockapi.com";

        private LocalTimeServer() : base(HostName)
        {
        }

        /// <summary>Starts serving and points the service's host name at this server until it is disposed.</summary>
        public static LocalTimeServer Start()
        {
            return new LocalTimeServer();
        }

        /// <summary>The current UTC time (to the minute, as the service gives it) for api/json/utc/now, or none.</summary>
        protected override bool Answer(string path, out string contentType, out byte[] body)
        {
            contentType = "application/json";
            body = null;
            if (path != "api/json/utc/now") return false;

            DateTime now = DateTime.UtcNow;
            var answer = new JObject
            {
                ["$id"] = "1",
                ["currentDateTime"] = now.ToString("yyyy-MM-dd'T'HH:mm'Z'", CultureInfo.InvariantCulture),
                ["utcOffset"] = "00:00:00",
                ["isDayLightSavingsTime"] = false,
                ["dayOfTheWeek"] = now.DayOfWeek.ToString(),
                ["timeZoneName"] = "UTC",
                ["currentFileTime"] = now.ToFileTimeUtc(),
                ["ordinalDate"] = now.Year + "-" + now.DayOfYear,
                ["serviceResponse"] = null
            };
            body = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
            return true;
        }
    }
}
