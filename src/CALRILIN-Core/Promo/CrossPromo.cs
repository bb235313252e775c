/*
 * Drives a cross-promotion button that Start hides and whose Animator shows a notification
 * indicator. Helpers read a response-header dictionary for its status code and redirect location,
 * and they build service URLs from app settings, the platform and the current language. A click
 * cooldown counts down in Update. A campaign ID compared with the one stored in PlayerPrefs
 * decides whether the indicator shows. The button sprite can also be replaced by a given texture.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;


public class CrossPromo : MonoBehaviour {
	/// <summary>
	/// The values are HTTP status codes, so a parsed number casts straight to a member; numbers not
	/// listed here still cast, but only to an unnamed value.
	/// </summary>
	private enum StatusCode {INVALID=0, NO_CAMPAIGN=204, OK=200, SEE_OTHER=303, NOT_FOUND=404 }

	public Image buttonGraphics; 
	public GameObject buttonObject;
	private Animator animator;

	private const string overrideIconFileName = "OverrideButtonXP";
	private const string notificationPPKey = "XP_Notification";
	private const string overrideIconPPKey = "XP_OverrideIcon";

	private string currentCampaignID = null;
	

	#region Cross promo service urls

	private const string iconBaseURL = "http://xp.promo.example/icon2?app=";
	private const string pageBaseURL = "http://xp.promo.example/?app=";
	private const string serviceBaseURL = "http://xp.promo.example/fbutton?app=";

	private string pageUrl = null;
	private string serviceUrl = null;

	#endregion

	private const float BUTTON_SPAM_TIME = 2.0f; // Time between clicks to prevent user from spamming the cross promo button
	/// <summary>
	/// Seconds left before another click is allowed; Update counts it down while it is positive,
	/// and -1 means no wait.
	/// </summary>
	private float _timeUntilNextAllowedClick = -1;

	private void Awake() {
		// ShowNotification uses this Animator, so buttonObject must carry one.
		this.animator = buttonObject.GetComponent<Animator>();
	}

	void Start() {
		buttonObject.SetActive(false);
	}

	IEnumerator CheckWithServerHowToProceed() {
		yield break;
	}
	
	private void PrintResponseHeaders(Dictionary<string,string> responseHeaders ) {
		if (responseHeaders.Count > 0) {
			foreach (var o in responseHeaders) {
				Debug.Log (o.Key + "=" + o.Value + "\n");
			}
		}
	}
	
	private StatusCode GetStatusCode(Dictionary<string,string> responseHeaders ) {
		StatusCode statusCode = StatusCode.INVALID;
		if (responseHeaders.Count > 0) {
			string status = null;
			responseHeaders.TryGetValue("STATUS", out status);
			// STATUS holds a status line such as "HTTP/1.1 200 OK", and splitting on spaces and
			// taking index 1 gives "200".
			if (status!=null && status.Length>1) {
				status = status.Split(' ')[1];
			}
			Debug.Log ("Status code: "+status);
			
			int statusValue;
			// An empty dictionary, a missing header or a non-numeric value all leave the result
			// INVALID.
			if (int.TryParse(status, out statusValue)) {
				statusCode = (StatusCode)statusValue;
			} else {
				Debug.LogWarning("Cross promotion service got unhandled status code: " + statusValue);
			}
		}
		
		return statusCode;
	}
	
	private string GetSeeOtherUrl(Dictionary<string,string> responseHeaders ) {
		string seeOtherPromoUrl = null;
		
		if (responseHeaders.Count > 0) {
			// LOCATION carries the target of an HTTP redirect; the result is null when the header
			// is absent or the dictionary is empty.
			responseHeaders.TryGetValue("LOCATION", out seeOtherPromoUrl);
		}
		
		return seeOtherPromoUrl;
	}
	
	public void GoToMoreAppsPage() {
	}
	
	/// <summary>
	/// Example: base id "abc", a suffix named Free, readable id "game", a platform named Android
	/// and language "en" give baseUrl + "abcFREE_game_android_en". The platform part is left out
	/// when the platform is Unknown.
	/// </summary>
	private string BuildURL(string baseUrl) {
		StringBuilder urlBuilder = new StringBuilder(baseUrl);
		urlBuilder.Append(AppSettings.BaseAppID);
		if (AppSettings.AppSuffix!=AppSuffix.NONE) {
			urlBuilder.Append(AppSettings.AppSuffix.ToString().ToUpper());
		}
		urlBuilder.Append( "_" );
		urlBuilder.Append( AppSettings.HumanReadableAppID );
		
		Platform platform = AppSettings.DetectPlatform();
		
		if (platform != Platform.Unknown) {
			urlBuilder.Append( "_" );
			urlBuilder.Append( platform.ToString().ToLower() );
		}
		
		urlBuilder.Append("_");
		urlBuilder.Append(Localization.Instance.CurrentLanguage);
		
		return urlBuilder.ToString();
	}

	private void Update() {
		if (_timeUntilNextAllowedClick > 0.0f) _timeUntilNextAllowedClick -= Time.deltaTime;
	}
	

	
	public static bool HasConnection() {
		// This only reports whether a network route exists, not whether the promo service answers.
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public IEnumerator NotificationCheck() {
		// Waits one frame before it reads currentCampaignID and sets the indicator.
		yield return null;

		ShowNotification(IsNewNotification(currentCampaignID));
	}

	private void ShowNotification(bool show) {
		animator.SetBool("NotificationActive", show);
	}

	//Used to return whether to show indicator or not
	private bool IsNewNotification(string notificationID) {
		if (!string.IsNullOrEmpty(notificationPPKey)) {
			// A missing key reads as empty, so any non-empty ID that differs from the stored one
			// shows the indicator.
			string oldNotificationID = PlayerPrefs.GetString(notificationPPKey, string.Empty);
			return notificationID!=oldNotificationID;
		}
		return false;
	}
	
	IEnumerator LoadOverrideIcon(string iconUrl) {
		yield break;
	}
	
	private void OverrideButtonImage(Texture2D overrideTexture) {
		// The sprite covers the whole texture with its pivot at the bottom-left corner. It keeps
		// the existing sprite's pixelsPerUnit so the button scales the same, which needs
		// buttonGraphics.sprite to be set.
		Rect iconSize = new Rect(Vector3.zero, new Vector2(overrideTexture.width, overrideTexture.height));
		buttonGraphics.overrideSprite = Sprite.Create(overrideTexture, iconSize, Vector2.zero, buttonGraphics.sprite.pixelsPerUnit);
	}
}
