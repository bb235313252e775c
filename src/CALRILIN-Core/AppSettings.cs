using UnityEngine;

public enum AppSuffix {
	NONE,
	PLAY,
	AMAZON,
	GALAXY,
	WPNEW,
	WPLEGACY
}

/// <summary>
/// Serialized object containing all base related data about this app.
/// </summary>
public class AppSettings : ScriptableObject {
	#region Exposed Properties
	public string afterLogoScene;
	public string baseAppID;
	public string humanReadableAppID;
	public AppSuffix appSuffix;
	public string appleRateUsUrl;
	public string win10RateUsUrl;
	[Tooltip("While set to true the AudioManager will live on after the menu scene.")]
	public bool usesAudioManager = true;
	#endregion

	

	#region Private variables
	private static AppSettings instance;
	#endregion

	private static AppSettings Instance {
		get {
			if (instance == null) {
				instance = Resources.Load<AppSettings> ("APP_SETTINGS");
			}
			return instance;
		}
	}

	#region Public Properties
	public static string AfterLogoScene {
		get {
			return Instance.afterLogoScene;
		}
	}

	public static string BaseAppID {
		get {
			return Instance.baseAppID;
		}
	}


	public static string HumanReadableAppID {
		get {
			return Instance.humanReadableAppID;
		}
	}

	public static AppSuffix AppSuffix {
		get {
			return Instance.appSuffix;
		}
	}

	public static bool UsesAudioManager {
		get {
			return Instance.usesAudioManager;
		}
	}
	#endregion

	#region Public Methods
	public static Platform DetectPlatform() {
		Platform platform = Platform.Unknown;
		#if UNITY_ANDROID
		platform = Platform.Android;

		#endif

		return platform;
	}

	public static string GetAppIdForUrl() {
		return Instance.baseAppID + "_" + Instance.humanReadableAppID;
	}

	public static string GetRateUsUrl() {
		string rateUsUrl = null;
		if (AppSuffix==AppSuffix.AMAZON) {
			rateUsUrl = "http://www.amazon.com/gp/mas/dl/android?p=" + Application.identifier;
			Debug.Log ("Opening Rate Us URL: http://www.amazon.com/gp/mas/dl/android?p=" + Application.identifier);
		} else if (AppSuffix == AppSuffix.GALAXY) {
			rateUsUrl = "samsungapps://ProductDetail/" + Application.identifier;
			Debug.Log ("Opening Rate Us URL: samsungapps://ProductDetail/" + Application.identifier);
		} else {
			rateUsUrl = "https://play.google.com/store/apps/details?id=" + Application.identifier;
			Debug.Log ("Opening Rate Us URL: https://play.google.com/store/apps/details?id=" + Application.identifier );
		}
		return rateUsUrl;
	}

	#endregion

	public static BaseComponentVersionData BaseComponentVersionData = null;
}
