/*
 * Keeps named configurations as JSON objects parsed into dictionaries, starting from defaults
 * given to the constructor and replaced when a payload holding several configs arrives. Every read
 * and update takes the same lock, so GetConfig and the callbacks can run on different threads.
 * OnSecureConfigsFound hands a new payload to ParseMultiple and stores the raw string only after a
 * successful parse, so an identical payload is skipped later. OnSecureConfigError reads the error
 * JSON but changes no stored value.
 */
using ValdeFen.GameBoost.MiniJSON;
using System.Collections.Generic;
using System;

namespace ValdeFen.GameBoost
{
    public class JsonSecureConfig
    {
        private object _lock = new object();
        String _strValue;
        Dictionary<String, Dictionary<String, object>> _parsedValues = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// A default whose string is null or empty is stored as null, so GetConfig returns null for
        /// that name.
        /// </summary>
        public JsonSecureConfig(Dictionary<String, String> defaultConfigs)
        {
            foreach (var e in defaultConfigs)
            {
                _parsedValues[e.Key] = Parse(e.Value);
            }
        }

        private enum AvailabilityState
        {
            Uninitialized,
            FactoryValues,
            OfflineValuesOnly,
            OnlineValue
        };

        public Dictionary<String,Object> GetConfig(String configName)
        {
            lock (_lock)
            {
                Dictionary<String,Object> val;
                // An unknown name leaves val null, so the caller gets null rather than an
                // exception.
                _parsedValues.TryGetValue(configName, out val);
                return val;
            }
        }

        public void OnSecureConfigsFound(String multipleConfigsJson)
        {
            lock (_lock)
            {
                // The raw string is recorded only when parsing succeeds, so a payload that failed
                // is parsed again if it is sent again.
                if (multipleConfigsJson != _strValue && ParseMultiple(multipleConfigsJson))
                {
                    _strValue = multipleConfigsJson;
                }
            }
        }

        public void OnSecureConfigError(String errorJson)
        {
            lock (_lock)
            {
                Dictionary<string, object> error = (Dictionary<String, object>)Json.Deserialize(errorJson);
                // The deserializer gives long for these numbers, so they are unboxed as long.
                bool fromNetwork = ((long)error["fromNetwork"] == 1);
                int code = (int)((long)error["resultCode"]);
                if (!fromNetwork && (code == (int)GameBoostPluginCSharp.ResultCode.DataAbsent || code == (int)GameBoostPluginCSharp.ResultCode.EmptyCache || code == (int)GameBoostPluginCSharp.ResultCode.NoCacheFile
                    || code == (int)GameBoostPluginCSharp.ResultCode.CacheFileError || code == (int)GameBoostPluginCSharp.ResultCode.CorruptCache || code == (int)GameBoostPluginCSharp.ResultCode.OldCache))
                {
                    return;
                }
            }
        }

        bool ParseMultiple(String multipleConfigs)
        {
            if (!String.IsNullOrEmpty(multipleConfigs))
            {
                Dictionary<String, System.Object> dictionary = (Dictionary<String, object>)Json.Deserialize(multipleConfigs);
                // The payload must be an object with a "values" array of objects; any other shape
                // makes these casts throw.
                List<System.Object> valuesList = (List<System.Object>)dictionary["values"];

                Dictionary<String, Dictionary<String, object>> newValues = new Dictionary<string, Dictionary<string, object>>();

                foreach(var v in valuesList)
                {
                    Dictionary<String,Object> vdic = (Dictionary<String,Object>)v;

                    foreach(var jsonp in vdic)
                    {
                        String key = jsonp.Key;
                        String val = (String)jsonp.Value;
                        Dictionary<String, Object> newVal = Parse(val);

                        // An empty value string makes Parse return null, which rejects the whole
                        // payload before anything is stored.
                        if (newVal == null)
                        {
                            //Something wrong here
                            return false;
                        }

                        newValues[key] = newVal;
                        // Only the first pair of each element is used. Example:
                        // {"values":[{"a":"{\"x\":1}"}]} stores config "a" as a dictionary with x
                        // = 1.
                        break;
                    }
                }

                //And only if all those had no issues we update the captured values
                foreach(var newValPair in newValues)
                {
                    _parsedValues[newValPair.Key] = newValPair.Value;
                }
                return true;
            }
            // A null or empty payload is reported as a failure and leaves every stored value as it
            // was.
            return false;
        }

        private static System.Collections.Generic.Dictionary<string, object> Parse(String strVal)
        {
            Dictionary<String, object> val = null;
            if (!String.IsNullOrEmpty(strVal))
            {
                // A string that holds JSON other than an object fails this cast and throws.
                val = (Dictionary<String, object>)ValdeFen.GameBoost.MiniJSON.Json.Deserialize(strVal);
            }

            return val;
        }
    }
}
