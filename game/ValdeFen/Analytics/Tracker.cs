using System;
using System.Collections.Generic;
using System.Text;

namespace ValdeFen.Analytics
{
    /// <summary>
    /// Builds analytics tracking URLs: the endpoint given to Initialize with a query string of the
    /// session values, the event's category and action, its measures and its dimensions, each
    /// URL-escaped.
    /// </summary>
    public class Tracker
    {
        private static string _url;
        private static List<KeyValuePair<string, string>> _sessionParameters = new List<KeyValuePair<string, string>>();

        private List<KeyValuePair<string, string>> _eventParameters = new List<KeyValuePair<string, string>>();

        private Tracker(string category, string action)
        {
            _eventParameters.Add(new KeyValuePair<string, string>("category", category));
            _eventParameters.Add(new KeyValuePair<string, string>("action", action));
        }

        /// <summary>
        /// Sets the endpoint and the session values that every tracking URL carries.
        /// </summary>
        public static void Initialize(string url, string appName, string partnerName, string visitorId, string sessionId, string appVersion, string userId, string screenResolution)
        {
            _url = url;
            _sessionParameters = new List<KeyValuePair<string, string>>();
            _sessionParameters.Add(new KeyValuePair<string, string>("app", appName));
            _sessionParameters.Add(new KeyValuePair<string, string>("partner", partnerName));
            _sessionParameters.Add(new KeyValuePair<string, string>("vid", visitorId));
            _sessionParameters.Add(new KeyValuePair<string, string>("sid", sessionId));
            _sessionParameters.Add(new KeyValuePair<string, string>("ver", appVersion));
            _sessionParameters.Add(new KeyValuePair<string, string>("uid", userId));
            _sessionParameters.Add(new KeyValuePair<string, string>("res", screenResolution));
        }

        public static Tracker CreateEventTracker(string category, string action)
        {
            return new Tracker(category, action);
        }

        /// <summary>
        /// Adds a numeric value, sent as m.name=value.
        /// </summary>
        public void AddMeasure(string name, int value)
        {
            _eventParameters.Add(new KeyValuePair<string, string>("m." + name, value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Adds a text value, sent as d.name=value.
        /// </summary>
        public void AddDimension(string name, string value)
        {
            _eventParameters.Add(new KeyValuePair<string, string>("d." + name, value));
        }

        /// <summary>
        /// The endpoint followed by the session and event values, in the order given; null values
        /// are sent empty.
        /// </summary>
        public string GetTrackingUrl()
        {
            StringBuilder builder = new StringBuilder(_url);
            char separator = _url != null && _url.Contains("?") ? '&' : '?';

            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>(_sessionParameters);
            parameters.AddRange(_eventParameters);
            for (int i = 0; i < parameters.Count; i++)
            {
                builder.Append(separator);
                builder.Append(Uri.EscapeDataString(parameters[i].Key ?? string.Empty));
                builder.Append('=');
                builder.Append(Uri.EscapeDataString(parameters[i].Value ?? string.Empty));
                separator = '&';
            }

            return builder.ToString();
        }
    }
}
