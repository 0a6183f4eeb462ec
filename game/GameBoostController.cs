using UnityEngine;
using System.Collections.Generic;
using ValdeFen.GameBoost;


public class GameBoostController : MonoBehaviour
{
    private const string SECURE_CONFIG_ADS_KEY = "sc-ad-config";
    private const string ADS_FREQUENCY_KEY = "ads_frequency";
    private List<string> Text = new List<string>();
    private bool ShowButton;
    private string AppVersionUpdateURL;
    private string AppVersionMessage;

    void AppVersionError(bool fromNetwork, int resultCode)
    {
        var r = System.Environment.NewLine + "The AppVersionError event occurred with the following data:";
        r += "\tfromNetwork: " + fromNetwork;
        string strError = System.Enum.GetName(typeof(GameBoostPluginCSharp.ResultCode), resultCode) ?? "no corresponding GameBoostPlugin.ResultCode";
        r += "\tresultCode: " + resultCode + " (" + strError + ")";
        Debug.Log(r);
    }

    void AppVersionFound(bool fromNetwork, string installedVersion, string bestVersion, 
        GameBoostCallbackHandler.EGameBoostAppVersionComparison comparison, string updateURL, string message)
    {   
        ShowButton = false;

        if (comparison == GameBoostCallbackHandler.EGameBoostAppVersionComparison.KGameBoostAppVersionSame)
        {
            Debug.Log("The installed version is the same as the server-reported version.");
        }
        else if (comparison == GameBoostCallbackHandler.EGameBoostAppVersionComparison.KGameBoostAppVersionLesser)
        {
            Debug.Log("The installed version is lesser than the server-reported version.");
            AppVersionUpdateURL = updateURL;
            AppVersionMessage = message;
            ShowButton = true;

            GRPopupsController.Instance.ShowUpdatePopup(updateURL);
        }
        else if (comparison == GameBoostCallbackHandler.EGameBoostAppVersionComparison.KGameBoostAppVersionGreater)
        {
            Debug.Log("The installed version is greater than the server-reported version.");
        }
        else
        {
            Debug.Log("The installed version differs from the server-reported version, but it's not clear which is greater.");
        }
    }

    void ParseAdsFrequencySecureConfig(bool fromNetwork, Dictionary<string, string> values)
    {
        string t;
        if (!values.TryGetValue(SECURE_CONFIG_ADS_KEY, out t))
        {
            return;
        }
        JSONReader tmp = new JSONReader(t);
        AdManager.Instance.AdsCooldownSeconds = tmp.GetInt(ADS_FREQUENCY_KEY);
    }

    void HandleSecureConfigErrorReceived(bool fromNetwork, int resultCode)
    {
        Debug.Log("Error receiving config JSON with error code: " + resultCode);
    }

    void OnEnable()
    {
        ((GameBoostPluginCSharp)GameBoostPlugin.Instance).CallbackHandler.AppVersionErrorEvent += AppVersionError;
        ((GameBoostPluginCSharp)GameBoostPlugin.Instance).CallbackHandler.AppVersionFoundEvent += AppVersionFound;

        ((GameBoostPluginCSharp)GameBoostPlugin.Instance).CallbackHandler.SecureConfigsFoundEvent += ParseAdsFrequencySecureConfig;

        ((GameBoostPluginCSharp)GameBoostPlugin.Instance).CallbackHandler.SecureConfigErrorEvent += HandleSecureConfigErrorReceived;

        string storageLocation = Application.persistentDataPath;
#if UNITY_ANDROID
        using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaObject extStorageFile =
                       currentActivity.Call<AndroidJavaObject>("getFilesDir"))
                {
                    storageLocation = extStorageFile.Call<string>("getAbsolutePath");
                }
            }
        }
#endif

        string overrideClientKey = "YOUR_CLIENT_KEY";
        string anId = string.Empty;
        int stagingLevel = 0;

        ((GameBoostPluginCSharp)GameBoostPlugin.Instance).BeginSession(storageLocation, overrideClientKey, anId, stagingLevel);
    }

    void OnDisable()
    {
        ((GameBoostPluginCSharp)GameBoostPlugin.Instance).EndSession();

        ((GameBoostPluginCSharp)GameBoostPlugin.Instance).CallbackHandler.AppVersionFoundEvent -= AppVersionFound;
        ((GameBoostPluginCSharp)GameBoostPlugin.Instance).CallbackHandler.AppVersionErrorEvent -= AppVersionError;

        ((GameBoostPluginCSharp)GameBoostPlugin.Instance).CallbackHandler.SecureConfigsFoundEvent -= ParseAdsFrequencySecureConfig;

        ((GameBoostPluginCSharp)GameBoostPlugin.Instance).CallbackHandler.SecureConfigErrorEvent -= HandleSecureConfigErrorReceived;
    }
}
