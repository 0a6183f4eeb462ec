#region

using GoogleMobileAds.Api;

#endregion

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Interface that implements the common fire-and-forget event notifications 
    /// in the Google Mobile Ads plugin.
    /// </summary>
    internal interface IAdListener
    {
        /// <summary>Called when an ad is successfully received.</summary>
        void FireAdLoaded();

        /// <summary>
        /// Called when an ad request failed.
        /// </summary>
        void FireAdFailedToLoad(string message);

        /// <summary>Called when an ad opens an overlay that covers the screen.</summary>
        void FireAdOpened();

        /// <summary>
        /// Called before an ad closes an overlay that covers the screen.
        /// </summary>
        void FireAdClosing();

        /// <summary>
        /// Called when an ad closes an overlay that it opened.
        /// </summary>
        void FireAdClosed();

        /// <summary>
        /// Called when the user is about to return to the app after tapping on 
        /// an ad.
        /// </summary>
        void FireAdLeftApplication();
    }

    /// <summary>
    /// Interface that implements the Google Mobile Ads BannerView APIs.
    /// </summary>
    internal interface IGoogleMobileAdsBannerClient
    {
        /// <summary>
        /// Creates a client-side instance of DfpBannerView in Unity.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        /// <summary>Loads an ad.</summary>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Shows the ad.
        /// </summary>
        void ShowBannerView();

        /// <summary>
        /// Hides the ad.
        /// </summary>
        void HideBannerView();

        /// <summary>Destroys the banner view.</summary>
        void DestroyBannerView();
    }

    /// <summary>
    /// Interface that implements the Google Mobile Ads InterstitialAd APIs.
    /// </summary>
    internal interface IGoogleMobileAdsInterstitialClient
    {
        /// <summary>Creates a client-side instance of DFPInterstitial in Unity.</summary>
        void CreateInterstitialAd(string adUnitId);

        /// <summary>Loads an interstitial ad.</summary>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Returns true if the interstitial has loaded.
        /// </summary>
        bool IsLoaded();

        /// <summary>
        /// Shows the interstitial ad.
        /// </summary>
        void ShowInterstitial();

        /// <summary>Destroys the interstitial.</summary>
        void DestroyInterstitial();
    }
}
