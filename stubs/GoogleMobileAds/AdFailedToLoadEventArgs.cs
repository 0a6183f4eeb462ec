// Stand-in for the Google Mobile Ads Unity plug-in's AdFailedToLoadEventArgs (GoogleMobileAds.Api).
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
