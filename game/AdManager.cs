using UnityEngine;
using System;
using GoogleMobileAds.Api;

/*Note*
 * Store reloads the banner in the ReloadAds method in case of Screen Rotation to update the Add size
 */

public class AdManager : MonoBehaviour
{

    /// <summary>
    /// PlayerPrefs flag holding 1 while ads are on and 0 once removed; a missing key reads as
    /// enabled.
    /// </summary>
    private const string AdsEnabledKey = "AdsEnabled";
    public Action OnInterstitialClosed;
    private string packageName;
    private string isrc;
    private string dp;
    private string ap;
    private string agsv;
    private string ampv;
    private string wti;

    private bool isOwned;
    /// <summary>
    /// Unix seconds of the last interstitial shown; it starts at 0, so the first cooldown check
    /// after launch passes.
    /// </summary>
    private int lastInterstitialTime;

    /// <summary>
    /// Read as 1 when absent, so the first call to TryToShowInterstitial on a fresh install shows
    /// nothing and clears the flag.
    /// </summary>
    private const string FIRST_LAUNCH_KEY = "first_game_launch";
    private const int ADS_SECONDS_COOLDOWN_DEFAULT = 180;
    public const string ADS_COOLDOWN_SECONDS_KEY = "ads_cooldown";
    private int _adsCooldownSeconds;

    public bool InterstitialAvailable { get { return _isInterstitialLoaded; } }
    public bool AdsEnabled { get { return PlayerPrefs.GetInt(AdsEnabledKey, 1) == 1; } }
    public bool IsOwned { get { return isOwned; } }

    /// <summary>
    /// Whole seconds since 1970 in UTC, truncated to int.
    /// </summary>
    private int GetCurrentTime()
    {
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// Example: last shown at 1000, now 1200, gives 200, which is past the 180 second default
    /// cooldown.
    /// </summary>
    public int SecondsSinceLastInterstitial
    {
        get { return GetCurrentTime() - lastInterstitialTime; }
    }
    BannerView bannerView;
    private InterstitialAd interstitial;
    private bool _isWaitingForInterstitial = false;
    private bool _isInterstitialLoaded = false;

    #region Singleton
    private static AdManager _instance;

    /// <summary>
    /// Falls back to a scene search when Awake has not run yet, and returns null if no AdManager
    /// exists.
    /// </summary>
    public static AdManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AdManager)) as AdManager;
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// Collects the install and partner details that go into every ad request, and reads the
    /// ownership flag, before Start loads any ad.
    /// </summary>
    void Awake()
    {
        _instance = this;
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // packageName
        packageName = activity.Call<string>("getPackageName");
        // isrc
        AndroidJavaObject am = activity.Call<AndroidJavaObject>("getPackageManager");
            // An empty or null installer name is stored as "na", which the wti rule below treats
            // as unset.
            isrc = am.Call<string>("getInstallerPackageName", packageName);
            if (isrc == null || isrc.Length == 0) isrc = "na";

        // get agsv and ampv
        agsv = getPackageVersion("com.valdefen.android", activity);
        ampv = getPackageVersion("com.ampsvc.android", activity);

        // dp and ap
        dp = getPartner("com.valdefen.android.provider.propertyprovider", activity);
        ap = getPartner("com.ampsvc.providers.propertyprovider", activity);

        // wti (isrc value IS unset AND use of WT platform partner (any platform partner) indicates user was referred by WT channels users, so value is "true"; otherwise "false"
        wti = isrc == "na" && (dp != "na" || ap != "na") ? "true" : "false";

        // parsing the URI that will allow us to query hg's content provider object:
        AndroidJavaClass JavaURI = new AndroidJavaClass("android.net.Uri");

        // Only when this provider holds a row for this package and its first column parses as a
        // boolean does isOwned become true; any exception leaves it false.
        AndroidJavaObject hgUserOwnershipURI = JavaURI.CallStatic<AndroidJavaObject>("parse", "content://com.valdefen.android.provider.propertyprovider/ownership");
        AndroidJavaObject cursor = null;
        isOwned = false;

        try
        {
            AndroidJavaObject contentResolverObject = activity.Call<AndroidJavaObject>("getContentResolver");

            // query hg's content provider (using its URI)
            string[] projection1 = new string[] { "package_name" };
            string[] arguments = new string[] {packageName};
            cursor = contentResolverObject.Call<AndroidJavaObject>("query", hgUserOwnershipURI, projection1, "package_name = ?", arguments, null);

            if (cursor != null && cursor.Call<bool>("moveToFirst"))
            {

                string val = cursor.Call<string>("getString", 0);
                // Convert.ToBoolean throws on text other than "true" or "false"; the catch below
                // keeps isOwned false in that case.
                isOwned = Convert.ToBoolean(val);
            }
        }
        catch (Exception e)
        {
            //doesn't exist
        }
    }

    /// <summary>
    /// Returns the "dp" column of the first row from the given provider, or "na" when the provider
    /// is missing, empty or throws.
    /// </summary>
    private string getPartner(string authority, AndroidJavaObject currentActivity)
    {
        AndroidJavaClass JavaURI = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject hgUserOwnershipURI = JavaURI.CallStatic<AndroidJavaObject>("parse", "content://"+authority+"/dp");

        AndroidJavaObject cursor = null;
        string res = "na";
        try
        {
            AndroidJavaObject resolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");

            // query hg's content provider (using its URI)
            string[] projection = new string[] { "dp" };                     //just need one column value, the partner value
            cursor = resolver.Call<AndroidJavaObject>("query", hgUserOwnershipURI, projection, null, null, null);

            if (cursor != null && cursor.Call<bool>("moveToFirst"))
            {
                int columnIndex = cursor.Call<int>("getColumnIndex", "dp");
                res = cursor.Call<string>("getString", columnIndex);
            }
        }
        catch (Exception e)
        {
            // doesn't exist
        }
        finally
        {
            if (cursor != null)
            {
                cursor.Call("close");
            }
        }
        return res;
    }

    /// <summary>
    /// Returns the installed versionCode of a package as text, or "na" when getPackageInfo throws
    /// because it is not installed.
    /// </summary>
    private string getPackageVersion(string package, AndroidJavaObject currentActivity)
    {
        AndroidJavaObject packman = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        string res = "na";
        try
        {
             AndroidJavaObject pi = packman.Call<AndroidJavaObject>("getPackageInfo", package, 0);
            int versionCode = pi.Get<int>("versionCode");
                return versionCode.ToString();
        }
        catch (Exception e)
        {
            // doesn't exist
        }
        
        return res;
    }

    // Use this for initialization
    void Start()
    {
        // Lets a screen rotation rebuild the banner so the smart banner size fits the new
        // orientation.
        GRScreenLayoutController.OnRotationChanged += ReloadAds;

        _adsCooldownSeconds = PlayerPrefs.GetInt(ADS_COOLDOWN_SECONDS_KEY, ADS_SECONDS_COOLDOWN_DEFAULT);
        
        // Verification runs only until the flag is first written; after that the stored value
        // decides on every launch.
        if (!PlayerPrefs.HasKey(AdsEnabledKey))
        {
            CheckRemovedAdsPurchase();
        }

        // loadInterstitial returns early when ads are already disabled.
        loadInterstitial();
    }

    /// <summary>
    /// Initialises the GRPurchaseManager and checks if ads have been removed on game-init.
    /// </summary>
    public void CheckRemovedAdsPurchase()
    {
        GRPurchaseManager.Instance.Initialize(OnPurchaseVerificationComplete);
    }

    /// <summary>
    /// Called once the PurchaseVerification is complete on game-init. Banner/Interstial load methods may have been called before
    /// the server has been contacted & purchase verified. We remove ads if needed after contacting the backend server.
    /// </summary>
    /// <param name="success">True if the purchase was verified with the backent, false if not.</param>
    void OnPurchaseVerificationComplete(bool success)
    {
        // A failed verification leaves the flag unset, so verification runs again on the next
        // launch.
        if (success)
        {
            if (GRPurchaseManager.Instance.AlreadyPurchased)
            {
                RemoveAds();
                GRSettingsController.Instance.UpdateBuyOptions();
            }
            else
            {
                PlayerPrefs.SetInt(AdsEnabledKey, 1);
            }
        }
        else
        {
            Debug.Log("PurchaseVerification Failed.");
        }
    }

    /// <summary>
    /// Sets the interstitial cooldown to a new value, in seconds.
    /// </summary>
    public int AdsCooldownSeconds
    {
        set
        {
            // Only a changed value is written to PlayerPrefs.
            if (value != _adsCooldownSeconds)
            {
                PlayerPrefs.SetInt(ADS_COOLDOWN_SECONDS_KEY, value);
                _adsCooldownSeconds = value;
                Debug.Log("Adscooldown seconds set to: " + _adsCooldownSeconds);
            }
        }
    }
    /// <summary>
    /// Does nothing while an interstitial object exists; DestroyInterstitial clears it and calls
    /// this again so a fresh ad is always being fetched.
    /// </summary>
    void loadInterstitial()
    {
        if (!AdsEnabled) return;

        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        if (interstitial == null)
        {
            interstitial = new InterstitialAd(adUnitId);

            // Called when an ad request has successfully loaded.
            interstitial.AdLoaded += HandleInterstitialLoaded;
            // Called when an ad request failed to load.
            interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
            // Called when an ad is shown.
            interstitial.AdOpened += HandleInterstitialOpened;
            // Called when the ad is closing.
            interstitial.AdClosing += HandleInterstitialClosing;
            // Called when the ad is closed.
            interstitial.AdClosed += HandleInterstitialClosed;
            // Called when the ad click caused the user to leave the application.
            interstitial.AdLeftApplication += HandleInterstitialLeftApplication;

            interstitial.LoadAd(createAdRequest());
        }
    }

    /// <summary>
    /// Each extra is one of the values gathered in Awake; any of them may be "na".
    /// </summary>
    AdRequest createAdRequest()
    {
        AdRequest.Builder builder = new AdRequest.Builder();
        builder.
            AddExtra("agsv", agsv).
            AddExtra("ampv", ampv).
            AddExtra("ap", ap).
            AddExtra("dp", dp).
            AddExtra("pkg", packageName).
            AddExtra("isrc", isrc).
            AddExtra("wti", wti);

        return builder.Build();
    }

    public void ShowInterstitial()
    {
        // Show mobile ad.
        if (!AdsEnabled) return;

        // When nothing has loaded yet, the request is remembered and HandleInterstitialLoaded
        // shows the ad as soon as it arrives.
        if (_isInterstitialLoaded)
        {
            _showingInterstitial = true;
            // The cooldown is measured from when the ad was shown, not from when it closed.
            lastInterstitialTime = GetCurrentTime();
            interstitial.Show();
        }
        else
        {
            _isWaitingForInterstitial = true;
        }
    }

    /// <summary>
    /// Tries to show an interstitial when we are not within the cooldown.
    /// Calls OnInterstitialClosed event handler even if no interstitial is shown
    /// </summary>
    public void TryToShowInterstitial()
    {
        // When no ad is shown, OnInterstitialClosed fires at once so callers waiting for the ad
        // continue.
        bool isFirstLaunch = PlayerPrefs.GetInt(FIRST_LAUNCH_KEY, 1) == 1;

        if (!isFirstLaunch && AdsEnabled && SecondsSinceLastInterstitial > _adsCooldownSeconds )
        {
            ShowInterstitial();
        }
        else
        {
            if (isFirstLaunch)
            {
                PlayerPrefs.SetInt(FIRST_LAUNCH_KEY, 0);
            }

            if (OnInterstitialClosed != null)
            {
                OnInterstitialClosed();
                // Cleared after firing so a callback runs at most once per request.
                OnInterstitialClosed = null;
            }
        }
    }

    /// <summary>
    /// Checks whether an interstitial can be shown, honours the cool-down
    /// </summary>
    /// <returns>True if an interstitial can be shown.</returns>
    public bool CanShowAnInterstitial()
    {
        // Unlike TryToShowInterstitial, this checks neither the first launch flag nor AdsEnabled.
        return SecondsSinceLastInterstitial > _adsCooldownSeconds;
    }

    private bool _showingInterstitial = false;
    public bool ShowingInterstitial
    {
        get { return _showingInterstitial; }
    }

    public void ShowBannerAds()
    {
        if (!AdsEnabled) return;
        // Only one banner is kept; a second call while one exists does nothing.
        if (bannerView == null)
        {
            string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
            bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);

            // Called when an ad request has successfully loaded.
            bannerView.AdLoaded += HandleAdLoaded;
            // Called when an ad request failed to load.
            bannerView.AdFailedToLoad += HandleAdFailedToLoad;
            // Called when an ad is clicked.
            bannerView.AdOpened += HandleAdOpened;
            // Called when the ad is closing.
            bannerView.AdClosing += HandleAdClosing;
            // Called when the ad is closed.
            bannerView.AdClosed += HandleAdClosed;
            // Called when the ad click caused the user to leave the application.
            bannerView.AdLeftApplication += HandleAdLeftApplication;

            bannerView.LoadAd(createAdRequest());
        }
    }
    void OnDisable()
    {
        if (bannerView != null)
        {
            bannerView.AdLoaded -= HandleAdLoaded;

            // Called when an ad request failed to load.
            bannerView.AdFailedToLoad -= HandleAdFailedToLoad;

            // Called when an ad is clicked.
            bannerView.AdOpened -= HandleAdOpened;

            // Called when the ad is closing.
            bannerView.AdClosing -= HandleAdClosing;

            // Called when the ad is closed.
            bannerView.AdClosed -= HandleAdClosed;

            // Called when the ad click caused the user to leave the application.
            bannerView.AdLeftApplication -= HandleAdLeftApplication;
        }

        if (interstitial != null)
        {
            interstitial.AdLoaded -= HandleInterstitialLoaded;
            interstitial.AdFailedToLoad -= HandleInterstitialFailedToLoad;
            interstitial.AdOpened -= HandleInterstitialOpened;
            interstitial.AdClosing -= HandleInterstitialClosing;
            interstitial.AdClosed -= HandleInterstitialClosed;
            interstitial.AdLeftApplication -= HandleInterstitialLeftApplication;
        }
    }

    public void HideBanners()
    {
            if (bannerView != null)
            {
                bannerView.Hide();
                bannerView.Destroy();
                bannerView = null;
            }
    }

    /// <summary>
    /// Reloads only a banner that is already up, so rotation never brings back a banner that was
    /// hidden.
    /// </summary>
    public void ReloadAds()
    {
        if (bannerView != null) {
            bannerView.Hide();
            bannerView.Destroy();
            bannerView = null;
            ShowBannerAds();
        }
    }
    /// <summary>
    /// The flag is saved at once so the removal holds even if the app is killed before PlayerPrefs
    /// is flushed.
    /// </summary>
    public void RemoveAds()
    {
        PlayerPrefs.SetInt(AdsEnabledKey, 0);
        PlayerPrefs.Save();
        if (bannerView != null)
        {
            bannerView.Hide();
            bannerView.Destroy();
            gameObject.SetActive(false);
            bannerView = null;
        }
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;
        }
    }

    /// <summary>
    /// Resets the loaded and showing state and starts the next load in the same step.
    /// </summary>
    private void DestroyInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;
        }
        _showingInterstitial = false;
        _isInterstitialLoaded = false;
        loadInterstitial();
    }

    #region Banner Callback handlers

    void HandleAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received.");
    }

    void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    void HandleAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosing event received");
    }

    void HandleAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
    }

    void HandleAdLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeftApplication event received");
    }

    #endregion

    #region Interstitial callback handlers

    void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLoaded event received.");
        _isInterstitialLoaded = true;
        // Shows the ad that ShowInterstitial asked for before it had loaded.
        if (_isWaitingForInterstitial)
        {
            lastInterstitialTime = GetCurrentTime();
            interstitial.Show();
            _showingInterstitial = true;
            _isWaitingForInterstitial = false;
        }
    }

    /// <summary>
    /// Fires the closed callback so callers waiting on an ad that will never show are not left
    /// hanging, and drops the request to show it, so a later load shows nothing unasked.
    /// </summary>
    void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        _isWaitingForInterstitial = false;
        if (OnInterstitialClosed != null)
        {
            OnInterstitialClosed();
            OnInterstitialClosed = null;
        }
        DestroyInterstitial();
        MonoBehaviour.print(
            "HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    void HandleInterstitialOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialOpened event received");
    }

    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialClosing event received");
    }

    void HandleInterstitialClosed(object sender, EventArgs args)
    {

        if (OnInterstitialClosed != null)
        {
            OnInterstitialClosed();
            OnInterstitialClosed = null;
        }

        MonoBehaviour.print("HandleInterstitialClosed event received");
        DestroyInterstitial();
    }

    void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLeftApplication event received");
        // The ad is destroyed here, so its closed event never comes: callers waiting for it go on now.
        if (OnInterstitialClosed != null)
        {
            OnInterstitialClosed();
            OnInterstitialClosed = null;
        }
        DestroyInterstitial();
    }
    #endregion
}
