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
        var message = System.Environment.NewLine + "The AppVersionError event occurred with the following data:";
        message += "\tfromNetwork: " + fromNetwork;
        string strError = System.Enum.GetName(typeof(GameBoostPluginCSharp.ResultCode), resultCode) ?? "no corresponding GameBoostPlugin.ResultCode";
        message += "\tresultCode: " + resultCode + " (" + strError + ")";
        Debug.Log(message);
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
        string adsConfigJson;
        if (!values.TryGetValue(SECURE_CONFIG_ADS_KEY, out adsConfigJson))
        {
            return;
        }
        JSONReader adsConfigReader = new JSONReader(adsConfigJson);
        AdManager.Instance.AdsCooldownSeconds = adsConfigReader.GetInt(ADS_FREQUENCY_KEY);
    }

    void HandleSecureConfigErrorReceived(bool fromNetwork, int resultCode)
    {
        Debug.Log("Error receiving config JSON with error code: " + resultCode);
    }

    void OnEnable()
    {
        GameBoostPlugin.Instance.CallbackHandler.AppVersionErrorEvent += AppVersionError;
        GameBoostPlugin.Instance.CallbackHandler.AppVersionFoundEvent += AppVersionFound;

        GameBoostPlugin.Instance.CallbackHandler.SecureConfigsFoundEvent += ParseAdsFrequencySecureConfig;

        GameBoostPlugin.Instance.CallbackHandler.SecureConfigErrorEvent += HandleSecureConfigErrorReceived;

        string storageLocation = Application.persistentDataPath;
#if UNITY_ANDROID
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaObject filesDir =
                       currentActivity.Call<AndroidJavaObject>("getFilesDir"))
                {
                    storageLocation = filesDir.Call<string>("getAbsolutePath");
                }
            }
        }
#endif

        string overrideClientKey = "YOUR_CLIENT_KEY";
        string sku = string.Empty;
        int initFlags = 0;

        GameBoostPlugin.Instance.BeginSession(storageLocation, overrideClientKey, sku, initFlags);
    }

    void OnDisable()
    {
        GameBoostPlugin.Instance.EndSession();

        GameBoostPlugin.Instance.CallbackHandler.AppVersionFoundEvent -= AppVersionFound;
        GameBoostPlugin.Instance.CallbackHandler.AppVersionErrorEvent -= AppVersionError;

        GameBoostPlugin.Instance.CallbackHandler.SecureConfigsFoundEvent -= ParseAdsFrequencySecureConfig;

        GameBoostPlugin.Instance.CallbackHandler.SecureConfigErrorEvent -= HandleSecureConfigErrorReceived;
    }
}
