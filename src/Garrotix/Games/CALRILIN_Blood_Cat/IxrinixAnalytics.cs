/*
 * Wraps each game event in a static method that sends it under a fixed name through AnalyticsBase,
 * either with no parameters, with one named value, or with a dictionary of values built for that
 * call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's analytics events, sent through AnalyticsBase.
/// </summary>
public static class IxrinixAnalytics {
	public static void CreatedProfile() {
		// Null: the event carries no parameters.
		AnalyticsBase.AnalyticsEvent("CreatedProfile", null);
	}

	public static void EditProfile() {
		AnalyticsBase.AnalyticsEvent("EditProfile", null);
	}

	public static void PressedProfileNameButton() {
		AnalyticsBase.PressedButtonEvent("ProfileEditor", "ProfileName");
	}

	// The parents' settings: told once, the first time they are opened.
	public static void PressedSettingsButton() {
		AnalyticsBase.OneShotPressedButtonEvent("Menu", "Settings");
	}

	public static void CreatedWorld() {
		AnalyticsBase.AnalyticsEvent("CreatedWorld", null);
	}

	public static void DestroyedWorld() {
		AnalyticsBase.AnalyticsEvent("DestroyedWorld", null);
	}

	public static void CreatedObjectFromMenu(string partName) {
		AnalyticsBase.SimpleEvent("CreatedObjectFromMenu", "partName", partName);
	}

	public static void RecievedJoy(int rewardedJoy, int oldJoy, int newJoy) {
		// The keys are the event's parameter names; a new dictionary per call keeps values from
		// one event out of the next.
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("rewardedJoy", rewardedJoy);
		dict.Add("oldJoy", oldJoy);
		dict.Add("newJoy", newJoy);
		// The event names keep the spelling RecievedJoy and RecievedGiftFromJoy; changing them
		// would send a differently named event.
		AnalyticsBase.AnalyticsEvent("RecievedJoy", dict);
	}

	public static void RecievedGiftFromJoy(int level, string partName, int amount) {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("level", level);
		dict.Add("partName", partName);
		dict.Add("amount", amount);
		AnalyticsBase.AnalyticsEvent("RecievedGiftFromJoy", dict);
	}
}
