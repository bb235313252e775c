/*
 * Wraps Unity Analytics custom events, building a one-entry dictionary for the simple cases.
 * OneShotEvent records each sent event name in PlayerPrefs under an AN_ prefix, so that event is
 * sent only once while the stored value remains.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.Analytics;

public static class AnalyticsBase {
	private static string analyticsPrefix = "AN_";
	public static void AnalyticsEvent(string eventName, Dictionary<string, object> eventData) {
		Analytics.CustomEvent (eventName, eventData);
	}
	
	public static void SimpleEvent(string eventName, string key, string value) {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		
		dict.Add (key, value);
		AnalyticsEvent (eventName, dict);
	}
	/// <summary>
	/// Private, so integer values can only be sent from inside this class.
	/// </summary>
	static void SimpleEvent(string eventName, string key, int value) {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		
		dict.Add (key, value);
		AnalyticsEvent (eventName, dict);
	}

	public static void PressedButtonEvent(string eventName, string value) {
		Dictionary<string,object> dict = new Dictionary<string,object> ();
		dict.Add ("pressedButton", value);
		AnalyticsEvent (eventName, dict);
	}

	public static void OneShotPressedButtonEvent(string eventName, string value) {
		Dictionary<string,object> dict = new Dictionary<string,object> ();
		dict.Add ("pressedButton", value);
		OneShotEvent (eventName, dict);
	}

	/// <summary>
	/// Returns true only when this call sent the event; a stored value above 0 means an earlier
	/// call already did.
	/// </summary>
	public static bool OneShotEvent(string eventName, Dictionary<string,object> eventData) {
		bool eventAlreadySent = PlayerPrefs.GetInt (analyticsPrefix + eventName) > 0;
		if (!eventAlreadySent) {
			AnalyticsEvent (eventName, eventData);
			PlayerPrefs.SetInt (analyticsPrefix + eventName, 1);
		}
		return !eventAlreadySent;
	}

	/// <summary>
	/// Whole seconds since the Unix epoch in UTC, truncated by the int cast.
	/// </summary>
	public static int UnixTimeStampNow() {
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		return (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
	}
}
