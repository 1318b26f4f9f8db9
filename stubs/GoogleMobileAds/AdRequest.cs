// Stand-in for Google Mobile Ads' AdRequest and its Builder (the real SDK cannot run here): it keeps
// what the builder was given.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest(Builder builder)
        {
            TestDevices = new List<string>(builder.TestDevices);
            Keywords = new List<string>(builder.Keywords);
            Extras = new Dictionary<string, string>(builder.Extras);
        }

        public List<string> TestDevices { get; }
        public List<string> Keywords { get; }
        public Dictionary<string, string> Extras { get; }

        public class Builder
        {
            internal readonly List<string> TestDevices = new List<string>();
            internal readonly List<string> Keywords = new List<string>();
            internal readonly Dictionary<string, string> Extras = new Dictionary<string, string>();

            public Builder AddTestDevice(string deviceId)
            {
                TestDevices.Add(deviceId);
                return this;
            }

            public Builder AddKeyword(string keyword)
            {
                Keywords.Add(keyword);
                return this;
            }

            public Builder AddExtra(string key, string value)
            {
                Extras[key] = value;
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(this);
            }
        }
    }
}
