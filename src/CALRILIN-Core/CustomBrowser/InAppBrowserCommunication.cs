/*
 * Answers text messages from the in-app browser's JavaScript bridge. A "checknative" ping gets a
 * JS call back, and "google=" or "amazon=" messages open the matching Android store page for the
 * id that follows.
 */
using UnityEngine;

public class InAppBrowserCommuncation : MonoBehaviour
{		
	void Start()
	{
		InAppBrowserBridge bridgeScript = FindObjectOfType<InAppBrowserBridge>();
		
		bridgeScript.onJSCallback.AddListener(OnMessageFromJS);
	}
	
	private void OnMessageFromJS(string jsMessage)
	{
		if (jsMessage.Equals("checknative"))
		{
			Debug.Log("Ping message 'checknative' received!");
			
			InAppBrowser.ExecuteJS("SetNativeToTrue()");
		}
		// Both prefixes are seven characters long, so Substring(7) keeps only the id:
		// "google=com.x" yields "com.x".
		if (jsMessage.StartsWith ("google="))
		{
			Debug.Log ("Go to google play");
			Debug.Log("market://details?id=" + jsMessage.Substring(7, jsMessage.Length - 7));
			Application.OpenURL ("market://details?id=" + jsMessage.Substring(7, jsMessage.Length - 7));
		}
		if (jsMessage.StartsWith ("amazon="))
		{
			Debug.Log ("Go to amazon appstore");
			Debug.Log("amzn://apps/android?asin=" + jsMessage.Substring(7, jsMessage.Length - 7));
			Application.OpenURL ("amzn://apps/android?asin=" + jsMessage.Substring(7, jsMessage.Length - 7));
		}
	}
}
