/*
 * Sends analytics events through the Tracker class and manages analytics sessions. Awake registers
 * the instance and keeps it alive across scene loads. Start loads the stored session count and
 * opens a session, which creates a session id, reuses or creates a stored visitor id, initializes
 * the tracker, increments and saves the count, and sends a start event. Send builds a tracking URL
 * and requests it with WWW in a coroutine, and resuming after a pause of at least
 * sessionLengthMinutes opens a new session.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ValdeFen.Analytics;

public class WTAManager : MonoBehaviour
{
	public string appName;
	public string partnerName;
	
	public int sessionLengthMinutes = 30;
	/// <summary>
	/// Unix seconds recorded when the app was paused; 0 means no pause is pending.
	/// </summary>
	private int sessionSuspendTime = 0;
	
	public const string SessionCountKey = "wt_sessioncount";
	private int sessionCount = 0;
	
	private static WTAManager instance = null;
		
	public static WTAManager Instance 
	{
		get { return instance; }
	}

	/// <summary>
	/// Whole seconds since the Unix epoch in UTC.
	/// </summary>
	private static int GetCurrentTime() {
		return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
	}

	void Awake ()
	{
		// Instance points at the most recently awakened object.
		instance = this;
		DontDestroyOnLoad(transform.gameObject);
	}

	// Use this for initialization
	void Start ()
	{
		sessionSuspendTime = 0;
		sessionCount = PlayerPrefs.GetInt(SessionCountKey, 0);
		CreateNewAnalyticsSession();

	}
	
	/// <summary>
	/// Sent at most once per device. The PlayerPrefs flag is keyed by eventName only, not by
	/// category, and is saved before sending, so a request that fails is not repeated.
	/// </summary>
	public void SendOneTimeEvent(string eventCategory, string eventName)
	{
		string keyName = "wt_analytics_" + eventName;
		
		if(PlayerPrefs.GetInt(keyName, 0) == 0)
		{
    			PlayerPrefs.SetInt(keyName, 1);
			PlayerPrefs.Save();

			Send("Game", eventCategory, new Dictionary<string, int>{{eventName, 1}}, null);
		}
	}
    
	public void SendEvent(string eventCategory, string eventName)
	{
		Send("Game", eventCategory, new Dictionary<string, int>{{eventName, 1}}, null);
	}
	
	/// <summary>
	/// Either dictionary may be null, and every event gets the "os" dimension added.
	/// </summary>
	public void Send(string category, string action, Dictionary<string, int> measures, Dictionary<string, string> dimensions)
	{
		ValdeFen.Analytics.Tracker tracker = ValdeFen.Analytics.Tracker.CreateEventTracker(category, action);
		
		if (measures != null) 
		{
			foreach(KeyValuePair<string, int> kvp in measures) {
				tracker.AddMeasure(kvp.Key, kvp.Value);
			}
		}
		if (dimensions != null) 
		{
			foreach(KeyValuePair<string, string> kvp in dimensions) 
			{
				tracker.AddDimension(kvp.Key, kvp.Value);
			}
		}
		  
		tracker.AddDimension("os", "gp");
        string url = tracker.GetTrackingUrl(); 
        WWW request = new WWW(url);
        StartCoroutine(WaitForRequest(request));
		
	}
	/// <summary>
	/// Waits until the request finishes, then disposes it; the response is not inspected.
	/// </summary>
	IEnumerator WaitForRequest(WWW www)
	{
		yield return www;
		
		www.Dispose();
    }
	
	void SendSessionStartAnalytics()
	{
		Send("GameSession", "Start", new Dictionary<string, int>{{"sessioncount", sessionCount}}, null);
	}
	
	/// <summary>
	/// Each call creates a new session id, while the visitor id persists in PlayerPrefs after its
	/// first creation.
	/// </summary>
	private void CreateNewAnalyticsSession()
	{
		string session = Guid.NewGuid().ToString();
		
		string visitorId = PlayerPrefs.GetString("wt_vid", string.Empty);
		if(visitorId == string.Empty) {
			visitorId = Guid.NewGuid().ToString();
			PlayerPrefs.SetString("wt_vid", visitorId);
			PlayerPrefs.Save();
		}

		string screen = Screen.width + "x" + Screen.height;

		ValdeFen.Analytics.Tracker.Initialize(
		  "http://analytics.example/DataTracker.aspx", 
		  this.appName,
		  this.partnerName,
		  visitorId,
		  session,
		  CurrentBundleVersion.version,
		  "", 
		  screen);
		
		// The count is incremented before the start event, so the first session reports 1.
		sessionCount++;
		PlayerPrefs.SetInt(SessionCountKey, sessionCount);
		PlayerPrefs.Save();
		
		SendSessionStartAnalytics();
	}
	
	void OnApplicationPause(bool paused)
	{
		if(!paused) {
			if(sessionSuspendTime > 0) {
				int currentTime = GetCurrentTime();
				// Example: with 30 minutes the limit is 1800 s, so a 1900 s pause opens a new
				// session and a 600 s pause keeps the current one.
				if(currentTime - sessionSuspendTime >= sessionLengthMinutes * 60) {
					// if we've been paused for a while, create a new session
					CreateNewAnalyticsSession();
				}
				// Cleared after every resume, so a later resume without a pause does not compare
				// against an old time.
				sessionSuspendTime = 0;
			}
			
		} else {
			sessionSuspendTime = GetCurrentTime();
		}
    	}
	
		
}
