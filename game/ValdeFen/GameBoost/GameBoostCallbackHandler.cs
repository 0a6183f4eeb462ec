/*
 * Pulls callback messages queued by the native plugin and turns each one into a .NET event, raised
 * on the thread that calls Update. Update drains the queue and splits each message into a method
 * name and a payload. It then uses reflection to invoke the public one-string-parameter method of
 * that name. Each On* method logs the payload, and parses the JSON only when its event has
 * subscribers. Parsing converts MiniJSON's long, list and dictionary values into the typed
 * arguments of the event's delegate. Error payloads share one shape and all go through
 * MarshalError. Nothing is raised until Update is called, so it has to be polled regularly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using ValdeFen.GameBoost.MiniJSON;

namespace ValdeFen.GameBoost
{
    public class GameBoostCallbackHandler : IGameBoostCallbackHandler
    {
        /// <summary>
        /// Signature shared by every error event. fromNetwork and resultCode come from the payload
        /// fields of the same names, decoded in MarshalError.
        /// </summary>
        public delegate void ErrorHandler(bool fromNetwork, int resultCode);

        /// <summary>
        /// Fixed to this class rather than GetType(), so the lookup in Update finds only public
        /// methods declared on GameBoostCallbackHandler or its base types, never ones added by a
        /// subclass.
        /// </summary>
        private Type handlerType = typeof(GameBoostCallbackHandler);

        /// <summary>
        /// One-element argument array reused for every Invoke. Update overwrites slot 0 before each
        /// call, so afterwards it still holds the last payload dispatched.
        /// </summary>
        private Object[] handlerArguments = new Object[1];

        /// <summary>
        /// Restricts the lookup to overloads taking exactly one string. That is why callbacks with
        /// no data still declare a string parameter, and why MarshalError, with three parameters,
        /// can never be reached from a native message.
        /// </summary>
        private static Type[] handlerParameterTypes = new Type[] { typeof(string) };

        /// <summary>
        /// Returns at once on unsupported platforms. Otherwise it keeps fetching until the native
        /// side returns an empty string, so one call dispatches every message queued so far.
        /// </summary>
        public void Update()
        {
            if (!GameBoostPluginCSharp.PlatformSupported)
                return;
            while (true)
            {
                // The native result is a char pointer read as ANSI text.
                string message = Marshal.PtrToStringAnsi(NativeMethodsHelper.Instance.GameBoost_Unity_GetMessage());
                if (message.Length == 0)
                    break;
                // Splits at the first colon only, so the payload may itself contain colons:
                // "OnVaultBlobSet:{\"key\":\"a\"}" gives name "OnVaultBlobSet" and value
                // "{\"key\":\"a\"}".
                int separator = message.IndexOf(':');
                // A message with no colon is logged and skipped, and the loop goes on with the
                // next message rather than stopping.
                if (separator == -1)
                {
                    GameBoostPluginCSharp.logger.LogError("Malformed callback information: " + message);
                    continue;
                }
                string name = message.Substring(0, separator);
                string value = message.Substring(separator + 1);
                // Method names are matched case-sensitively against the text before the colon. An
                // unknown name is likewise logged and skipped.
                MethodInfo info = handlerType.GetMethod(name, handlerParameterTypes);
                if (info == null)
                {
                    GameBoostPluginCSharp.logger.LogError("Cannot find callback method: " + name);
                    continue;
                }
                handlerArguments[0] = value;
                // Runs the callback synchronously. An exception thrown while parsing the payload
                // or inside a subscriber comes out of Update wrapped in a
                // TargetInvocationException, which ends the drain loop for this call.
                info.Invoke(this, handlerArguments);
            }
        }

        /// <summary>
        /// Forwards a native log line to the plugin logger, choosing the level from the numeric
        /// priority in the payload.
        /// </summary>
        public void OnNativeLog(string jsonStr)
        {
            Dictionary<string, object> dict = Json.Deserialize(jsonStr) as Dictionary<string, object>;
            string text = (string)dict["text"];
            // MiniJSON yields integers as long, so the value is unboxed as long before being
            // narrowed to int. Unboxing straight to int would throw an InvalidCastException.
            int priority = (int)((long)dict["priority"]);
            // Priorities 4 and 5 become warnings, and 6 to 8 become plain logs. Priority 1 and
            // every unlisted value, for example 2, 3 or 9, fall to the error branch.
            switch (priority)
            {
            case 1:
            default:
                GameBoostPluginCSharp.logger.LogError(text);
                break;
            case 4:
            case 5:
                GameBoostPluginCSharp.logger.LogWarning(text);
                break;
            case 6:
            case 7:
            case 8:
                GameBoostPluginCSharp.logger.Log(text);
                break;
            }
        }
        
        /// <summary>
        /// Shared decoder for all error callbacks. The payload is always logged but parsed only
        /// when a handler is given, so {"fromNetwork":1,"resultCode":7} reaches the handler as
        /// (true, 7).
        /// </summary>
        public void MarshalError(string functionName, string jsonStr, ErrorHandler errorHandler)
        {
            GameBoostPluginCSharp.logger.Log(functionName + " called: " + jsonStr);

            if (errorHandler != null)
            {
                Dictionary<string, object> vals = Json.Deserialize(jsonStr) as Dictionary<string, object>;

                // Any nonzero number counts as true, not just 1.
                bool fromNetwork = ((long)vals["fromNetwork"] != 0);
                int resultCode = (int)((long)vals["resultCode"]);

                errorHandler(fromNetwork, resultCode);
            }
        }

        /// <summary>
        /// Each event below wraps a private delegate field through explicit add and remove
        /// accessors. The matching On* method raises the event by invoking that field after a null
        /// check, which skips the call when nobody has subscribed.
        /// </summary>
        public delegate void InGameMessagingMessageClosingHandler();
        private InGameMessagingMessageClosingHandler InGameMessagingMessageClosingDelegate = null;
        public event InGameMessagingMessageClosingHandler InGameMessagingMessageClosingEvent
        {
            add { this.InGameMessagingMessageClosingDelegate += value; }
            remove { this.InGameMessagingMessageClosingDelegate -= value; }
        }

        /// <summary>
        /// The string argument exists only so the reflection lookup in Update matches this method;
        /// its content is ignored.
        /// </summary>
        public void OnInGameMessagingMessageClosing(string noParameter)
        {
            GameBoostPluginCSharp.logger.Log("OnInGameMessagingMessageClosing called");

            if (this.InGameMessagingMessageClosingDelegate != null)
            {
                this.InGameMessagingMessageClosingDelegate();
            }
        }

        public delegate void PRSAuthSuccessHandler(long prsPlayerId, string prsAuthToken);
        private PRSAuthSuccessHandler PRSAuthSuccessDelegate = null;
        public event PRSAuthSuccessHandler PRSAuthSuccessEvent
        {
            add { this.PRSAuthSuccessDelegate += value; }
            remove { this.PRSAuthSuccessDelegate -= value; }
        }

        private ErrorHandler PRSAuthErrorDelegate = null;
        public event ErrorHandler PRSAuthErrorEvent
        {
            add { this.PRSAuthErrorDelegate += value; }
            remove { this.PRSAuthErrorDelegate -= value; }
        }

        /// <summary>
        /// With no subscriber the JSON is never parsed, so a malformed payload is only logged and
        /// causes no exception.
        /// </summary>
        public void OnPRSAuthSuccess(string jsonStr)
        {
            GameBoostPluginCSharp.logger.Log("OnPRSAuthSuccess called: " + jsonStr);

            if (this.PRSAuthSuccessDelegate != null)
            {
                Dictionary<string, object> vals = Json.Deserialize(jsonStr) as Dictionary<string, object>;

                // The player id is kept as a full long, unlike the int-sized fields elsewhere,
                // which are narrowed.
                long prsPlayerId = (long)vals["prsPlayerId"];
                string prsAuthToken = (string)vals["prsAuthToken"];

                this.PRSAuthSuccessDelegate(prsPlayerId, prsAuthToken);
            }
            return;
        }

        public void OnPRSAuthError(string jsonStr)
        {
            // The callback name passed here is used as the log prefix inside MarshalError.
            MarshalError("OnPRSAuthError", jsonStr, this.PRSAuthErrorDelegate);
        }

        public delegate void SecureConfigsFoundHandler(bool fromNetwork, Dictionary<string, string> values);
        private SecureConfigsFoundHandler SecureConfigsFoundDelegate = null;
        public event SecureConfigsFoundHandler SecureConfigsFoundEvent
        {
            add { this.SecureConfigsFoundDelegate += value; }
            remove { this.SecureConfigsFoundDelegate -= value; }
        }

        private ErrorHandler SecureConfigErrorDelegate = null;
        public event ErrorHandler SecureConfigErrorEvent
        {
            add { this.SecureConfigErrorDelegate += value; }
            remove { this.SecureConfigErrorDelegate -= value; }
        }

        public void OnSecureConfigsFound(string jsonStr)
        {
            GameBoostPluginCSharp.logger.Log("OnSecureConfigsFound called: " + jsonStr);

            if (this.SecureConfigsFoundDelegate != null)
            {
                Dictionary<string, object> vals = Json.Deserialize(jsonStr) as Dictionary<string, object>;

                bool fromNetwork = ((long)vals["fromNetwork"] != 0);

                // The nested "values" object arrives as a MiniJSON dictionary of objects. Each
                // entry is copied into a new string dictionary, and a non-string value would make
                // the cast throw.
                Dictionary<string, object> origValues = (Dictionary<string, object>)vals["values"];

                Dictionary<string, string> values = new Dictionary<string, string>();

                foreach (KeyValuePair<string, object> entry in origValues)
                {
                    values[entry.Key] = (string)entry.Value;
                }

                this.SecureConfigsFoundDelegate(fromNetwork, values);
            }
            return;
        }

        public void OnSecureConfigError(string jsonStr)
        {
            MarshalError("OnSecureConfigError", jsonStr, this.SecureConfigErrorDelegate);
        }

        /// <summary>
        /// Comparison codes from the payload map by declaration order: 0 is Same, 1 Lesser, 2
        /// Greater and 3 Different.
        /// </summary>
        public enum EGameBoostAppVersionComparison
        {
            KGameBoostAppVersionSame,
            KGameBoostAppVersionLesser,
            KGameBoostAppVersionGreater,
            KGameBoostAppVersionDifferent,
        }

        public delegate void AppVersionFoundHandler(bool fromNetwork, string installedVersion, string bestVersion,
            EGameBoostAppVersionComparison Comparison, string updateURL, string message);
        private AppVersionFoundHandler AppVersionFoundDelegate = null;
        public event AppVersionFoundHandler AppVersionFoundEvent
        {
            add { this.AppVersionFoundDelegate += value; }
            remove { this.AppVersionFoundDelegate -= value; }
        }

        private ErrorHandler AppVersionErrorDelegate = null;
        public event ErrorHandler AppVersionErrorEvent
        {
            add { this.AppVersionErrorDelegate += value; }
            remove { this.AppVersionErrorDelegate -= value; }
        }

        public void OnAppVersionFound(string jsonStr)
        {
            GameBoostPluginCSharp.logger.Log("OnAppVersionFound called: " + jsonStr);

            if (this.AppVersionFoundDelegate != null)
            {
                Dictionary<string, object> vals = Json.Deserialize(jsonStr) as Dictionary<string, object>;

                bool fromNetwork = ((long)vals["fromNetwork"] != 0);
                string installedVersion = (string)vals["installedVersion"];
                string bestVersion = (string)vals["bestVersion"];
                // The code is cast to the enum without a range check, so a number outside 0 to 3
                // yields an unnamed enum value rather than an error.
                int Comparison = (int)((long)vals["comparison"]);
                string updateURL = (string)vals["updateURL"];
                string message = (string)vals["message"];

                this.AppVersionFoundDelegate(fromNetwork, installedVersion,
                    bestVersion, (EGameBoostAppVersionComparison)Comparison, updateURL, message);
            }
            return;
        }

        public void OnAppVersionError(string jsonStr)
        {
            MarshalError("OnAppVersionError", jsonStr, this.AppVersionErrorDelegate);
        }

        /// <summary>
        /// One inventory entry. Exactly one of valueString and valueLong carries the value, while
        /// min and max stay null when the payload omits them.
        /// </summary>
        public struct VaultInventoryValue
        {
            public string key { get; set; }
            public string valueString { get; set; }
            public long? valueLong { get; set; }
            public int version { get; set; }
            public long? min { get; set; }
            public long? max { get; set; }
        }

        public delegate void VaultInventoryUpdatedHandler(bool fromNetwork, VaultInventoryValue[] values);
        private VaultInventoryUpdatedHandler VaultInventoryUpdatedDelegate = null;
        public event VaultInventoryUpdatedHandler VaultInventoryUpdatedEvent
        {
            add { this.VaultInventoryUpdatedDelegate += value; }
            remove { this.VaultInventoryUpdatedDelegate -= value; }
        }

        private ErrorHandler VaultGetInventoryErrorDelegate = null;
        public event ErrorHandler VaultGetInventoryErrorEvent
        {
            add { this.VaultGetInventoryErrorDelegate += value; }
            remove { this.VaultGetInventoryErrorDelegate -= value; }
        }

        private ErrorHandler VaultModifyInventoryErrorDelegate = null;
        public event ErrorHandler VaultModifyInventoryErrorEvent
        {
            add { this.VaultModifyInventoryErrorDelegate += value; }
            remove { this.VaultModifyInventoryErrorDelegate -= value; }
        }

        public void OnVaultInventoryUpdated(string jsonStr)
        {
            GameBoostPluginCSharp.logger.Log("OnVaultInventoryUpdated called: " + jsonStr);

            if (this.VaultInventoryUpdatedDelegate != null)
            {
                Dictionary<string, object> vals = Json.Deserialize(jsonStr) as Dictionary<string, object>;

                bool fromNetwork = ((long)vals["fromNetwork"] != 0);
                List<object> keyVals = (List<object>)vals["values"];
                // The array is sized from the "values" list, so an empty list still reaches
                // subscribers as a zero-length array.
                VaultInventoryValue[] values = new VaultInventoryValue[keyVals.Count];

                for (int i = 0; i < keyVals.Count; i++)
                {
                    Dictionary<string, object> keyVal = (Dictionary<string, object>)keyVals[i];

                    // Array elements of a struct type are modified in place, so assigning fields
                    // through values[i] fills the array directly without copying.
                    values[i].key = (string)keyVal["key"];
                    // Defaults are set first, so each entry ends with either valueString filled
                    // and valueLong null, or valueString empty and valueLong set.
                    values[i].valueString = string.Empty;
                    values[i].valueLong = null;

                    object value;
                    value = keyVal["value"];

                    // Any non-string value is treated as a number. For example,
                    // {"key":"gold","value":50,"version":2} yields valueString "", valueLong 50,
                    // version 2, and null min and max.
                    if (value is string)
                    {
                        values[i].valueString = (string)value;
                    }
                    else
                    {
                        values[i].valueLong = (long)value;
                    }
                    values[i].version = (int)((long)keyVal["version"]);
                    values[i].min = null;
                    values[i].max = null;

                    // min and max are optional. TryGetValue leaves them null when absent, where
                    // the indexer used for "key" and "version" would throw.
                    if (keyVal.TryGetValue("min", out value))
                    {
                        values[i].min = (long)value;
                    }
                    if (keyVal.TryGetValue("max", out value))
                    {
                        values[i].max = (long)value;
                    }
                }
                this.VaultInventoryUpdatedDelegate(fromNetwork, values);
            }
            return;
        }

        public void OnVaultGetInventoryError(string jsonStr)
        {
            MarshalError("OnVaultGetInventoryError", jsonStr, this.VaultGetInventoryErrorDelegate);
        }

        public void OnVaultModifyInventoryError(string jsonStr)
        {
            MarshalError("OnVaultModifyInventoryError", jsonStr, this.VaultModifyInventoryErrorDelegate);
        }

        public delegate void VaultBlobKeysRetrievedHandler(string[] keys);
        private VaultBlobKeysRetrievedHandler VaultBlobKeysRetrievedDelegate = null;
        public event VaultBlobKeysRetrievedHandler VaultBlobKeysRetrievedEvent
        {
            add { this.VaultBlobKeysRetrievedDelegate += value; }
            remove { this.VaultBlobKeysRetrievedDelegate -= value; }
        }

        private ErrorHandler GetVaultBlobKeysErrorDelegate = null;
        public event ErrorHandler GetVaultBlobKeysErrorEvent
        {
            add { this.GetVaultBlobKeysErrorDelegate += value; }
            remove { this.GetVaultBlobKeysErrorDelegate -= value; }
        }

        public void OnVaultBlobKeysRetrieved(string jsonStr)
        {
            GameBoostPluginCSharp.logger.Log("OnVaultBlobKeysRetrieved called: " + jsonStr);

            if (this.VaultBlobKeysRetrievedDelegate != null)
            {
                Dictionary<string, object> vals = Json.Deserialize(jsonStr) as Dictionary<string, object>;

                // An empty "keys" list produces an empty array, and the subscriber is still called
                // with it.
                List<object> keyVals = (List<object>)vals["keys"];
                string[] values = new string[keyVals.Count];

                for (int i = 0; i < keyVals.Count; i++)
                {
                    values[i] = (string)keyVals[i];
                }
                this.VaultBlobKeysRetrievedDelegate(values);
            }
            return;
        }

        public void OnGetVaultBlobKeysError(string jsonStr)
        {
            MarshalError("OnGetVaultBlobKeysError", jsonStr, this.GetVaultBlobKeysErrorDelegate);
        }

        public delegate void VaultBlobRetrievedHandler(string key, string val, int version);
        private VaultBlobRetrievedHandler VaultBlobRetrievedDelegate = null;
        public event VaultBlobRetrievedHandler VaultBlobRetrievedEvent
        {
            add { this.VaultBlobRetrievedDelegate += value; }
            remove { this.VaultBlobRetrievedDelegate -= value; }
        }

        private ErrorHandler GetVaultBlobErrorDelegate = null;
        public event ErrorHandler GetVaultBlobErrorEvent
        {
            add { this.GetVaultBlobErrorDelegate += value; }
            remove { this.GetVaultBlobErrorDelegate -= value; }
        }

        public void OnVaultBlobRetrieved(string jsonStr)
        {
            GameBoostPluginCSharp.logger.Log("OnVaultBlobRetrieved called: " + jsonStr);

            if (this.VaultBlobRetrievedDelegate != null)
            {
                Dictionary<string, object> vals = Json.Deserialize(jsonStr) as Dictionary<string, object>;

                string retrievedKey = (string)vals["key"];
                string retrievedValue = (string)vals["value"];
                // The version is narrowed through long, like every integer read from MiniJSON.
                int retrievedVersion = (int)((long)vals["version"]);

                this.VaultBlobRetrievedDelegate(retrievedKey, retrievedValue, retrievedVersion);
            }
            return;
        }

        public void OnGetVaultBlobError(string jsonStr)
        {
            MarshalError("OnGetVaultBlobError", jsonStr, this.GetVaultBlobErrorDelegate);
        }

        public delegate void VaultBlobSetHandler(string key);
        private VaultBlobSetHandler VaultBlobSetDelegate = null;
        public event VaultBlobSetHandler VaultBlobSetEvent
        {
            add { this.VaultBlobSetDelegate += value; }
            remove { this.VaultBlobSetDelegate -= value; }
        }

        private ErrorHandler SetVaultBlobErrorDelegate = null;
        public event ErrorHandler SetVaultBlobErrorEvent
        {
            add { this.SetVaultBlobErrorDelegate += value; }
            remove { this.SetVaultBlobErrorDelegate -= value; }
        }

        public void OnSetVaultBlobError(string jsonStr)
        {
            MarshalError("OnSetVaultBlobError", jsonStr, this.SetVaultBlobErrorDelegate);
        }

        public void OnVaultBlobSet(string jsonStr)
        {
            GameBoostPluginCSharp.logger.Log("OnVaultBlobSet called: " + jsonStr);

            if (this.VaultBlobSetDelegate != null)
            {
                Dictionary<string, object> vals = Json.Deserialize(jsonStr) as Dictionary<string, object>;

                // Only the key comes back on success; the stored value is not echoed in this
                // payload.
                string key = (string)vals["key"];

                this.VaultBlobSetDelegate(key);
            }
            return;
        }

        public delegate void PushNotificationReceivedHandler(string notificationId, string title, string message, string callbackData, string notificationJSON);
        private PushNotificationReceivedHandler PushNotificationReceivedDelegate = null;
        public event PushNotificationReceivedHandler PushNotificationReceivedEvent
        {
            add { this.PushNotificationReceivedDelegate += value; }
            remove { this.PushNotificationReceivedDelegate -= value; }
        }

        public void OnPushNotificationReceived(string jsonStr)
        {
            GameBoostPluginCSharp.logger.Log("OnPushNotificationReceived called: " + jsonStr);
            if (this.PushNotificationReceivedDelegate != null)
            {
                Dictionary<string, object> vals = Json.Deserialize(jsonStr) as Dictionary<string, object>;

                string notificationIdValue = (string)vals["notificationId"];
                string titleValue = (string)vals["title"];
                string messageValue = (string)vals["message"];
                string callbackDataValue = (string)vals["callbackData"];
                // notificationJSON is read as a string field and passed on without being parsed
                // further.
                string notificationJSONValue = (string)vals["notificationJSON"];

                this.PushNotificationReceivedDelegate(notificationIdValue,
                    titleValue, messageValue, callbackDataValue, notificationJSONValue);
            }
            return;
        }

        public delegate void LocalNotificationReceivedHandler(string documentName, string notificationJSON);
        private LocalNotificationReceivedHandler LocalNotificationReceivedDelegate = null;
        public event LocalNotificationReceivedHandler LocalNotificationReceivedEvent
        {
            add { this.LocalNotificationReceivedDelegate += value; }
            remove { this.LocalNotificationReceivedDelegate -= value; }
        }

        public void OnLocalNotificationReceived(string jsonStr)
        {
            GameBoostPluginCSharp.logger.Log("OnLocalNotificationReceived called: " + jsonStr);
            if (this.LocalNotificationReceivedDelegate != null)
            {
                Dictionary<string, object> vals = Json.Deserialize(jsonStr) as Dictionary<string, object>;
                string documentNameValue = (string)vals["documentName"];
                string notificationJSONValue = (string)vals["notificationJSON"];
                this.LocalNotificationReceivedDelegate(documentNameValue, notificationJSONValue);
            }
            return;
        }

        public delegate void AdvertisingIDFoundHandler(string advertisingID);
        private AdvertisingIDFoundHandler AdvertisingIDFoundDelegate = null;
        public event AdvertisingIDFoundHandler AdvertisingIDFoundEvent
        {
            add { this.AdvertisingIDFoundDelegate += value; }
            remove { this.AdvertisingIDFoundDelegate -= value; }
        }

        /// <summary>
        /// The payload here is the identifier itself rather than JSON, so it is forwarded
        /// unchanged.
        /// </summary>
        public void OnAdvertisingIDFound(string advertisingID)
        {
            GameBoostPluginCSharp.logger.Log("OnAdvertisingIDFound called: " + advertisingID);
            if(this.AdvertisingIDFoundDelegate != null)
            {
                this.AdvertisingIDFoundDelegate(advertisingID);
            }
            return;
        }

        public delegate void PushRegistrationIDObtainedHandler(string pushRegistrationID);
        private PushRegistrationIDObtainedHandler PushRegistrationIDObtainedDelegate = null;
        public event PushRegistrationIDObtainedHandler PushRegistrationIDObtainedEvent
        {
            add { this.PushRegistrationIDObtainedDelegate += value; }
            remove { this.PushRegistrationIDObtainedDelegate -= value; }
        }

        /// <summary>
        /// As in OnAdvertisingIDFound, the argument is forwarded as-is, but this callback writes no
        /// log line.
        /// </summary>
        public void OnPushRegistrationIDObtained(string registrationID)
        {
            if (this.PushRegistrationIDObtainedDelegate != null)
            {
                this.PushRegistrationIDObtainedDelegate(registrationID);
            }
        }

        public delegate void VaultIapReceiptRedemptionHandler();
        private VaultIapReceiptRedemptionHandler VaultIapReceiptRedemptionDelegate = null;
        public event VaultIapReceiptRedemptionHandler VaultIapReceiptRedemptionEvent
        {
            add { this.VaultIapReceiptRedemptionDelegate += value; }
            remove { this.VaultIapReceiptRedemptionDelegate -= value; }
        }

        private ErrorHandler VaultIapReceiptErrorDelegate = null;
        public event ErrorHandler VaultIapReceiptErrorEvent
        {
            add { this.VaultIapReceiptErrorDelegate += value; }
            remove { this.VaultIapReceiptErrorDelegate -= value; }
        }

        /// <summary>
        /// The payload is ignored, as in OnInGameMessagingMessageClosing; the string parameter only
        /// satisfies the reflection lookup.
        /// </summary>
        public void OnVaultIapReceiptRedemption(string noParameter)
        {
            GameBoostPluginCSharp.logger.Log("OnVaultIapReceiptRedemption called");

            if (this.VaultIapReceiptRedemptionDelegate != null)
            {
                this.VaultIapReceiptRedemptionDelegate();
            }
        }

        public void OnVaultIapReceiptError(string jsonStr)
        {
            MarshalError("OnVaultIapReceiptError", jsonStr, this.VaultIapReceiptErrorDelegate);
        }
    }
}
