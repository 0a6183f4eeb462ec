// Stand-in for the Google Mobile Ads Unity plug-in's AdRequest (GoogleMobileAds.Api): a request
// carrying the extras its Builder was given.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private Dictionary<string, string> extras;

        private AdRequest(Builder builder)
        {
            extras = new Dictionary<string, string>(builder.Extras);
        }

        public Dictionary<string, string> Extras
        {
            get { return extras; }
        }

        public class Builder
        {
            internal Dictionary<string, string> Extras = new Dictionary<string, string>();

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
