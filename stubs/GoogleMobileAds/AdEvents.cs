// Stand-in for the Google Mobile Ads Unity plug-in: the ad events that BannerView and InterstitialAd
// raise when the stand-in client (StandInAdClient) fires them.
using System;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public abstract class AdEvents : IAdListener
    {
        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
        public event EventHandler<EventArgs> AdOpened;
        public event EventHandler<EventArgs> AdClosing;
        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<EventArgs> AdLeftApplication;

        void IAdListener.FireAdLoaded()
        {
            Fire(AdLoaded, EventArgs.Empty);
        }

        void IAdListener.FireAdFailedToLoad(string message)
        {
            Fire(AdFailedToLoad, new AdFailedToLoadEventArgs { Message = message });
        }

        void IAdListener.FireAdOpened()
        {
            Fire(AdOpened, EventArgs.Empty);
        }

        void IAdListener.FireAdClosing()
        {
            Fire(AdClosing, EventArgs.Empty);
        }

        void IAdListener.FireAdClosed()
        {
            Fire(AdClosed, EventArgs.Empty);
        }

        void IAdListener.FireAdLeftApplication()
        {
            Fire(AdLeftApplication, EventArgs.Empty);
        }

        private void Fire<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
