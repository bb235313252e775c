// Stand-ins for outside plug-ins that cannot be had here: the InAppBrowser and ZenvotiaBrowser in-app browsers
// (they print the page they were asked to open) and the DG.Tweening namespace, which the scripts only name in
// `using` lines (DG.Tweening.cs, compiled with the game). Written from the game's calls.
using UnityEngine;
using UnityEngine.Events;

public static class InAppBrowser
{
	public class DisplayOptions
	{
		public string pageTitle;
		public bool displayURLAsPageTitle;
	}

	public static void OpenURL(string url, DisplayOptions options)
	{
		Debug.Log("[InAppBrowser] open " + url + (options != null && options.pageTitle != null ? " \"" + options.pageTitle + "\"" : ""));
	}

	public static void ExecuteJS(string js) { Debug.Log("[InAppBrowser] js " + js); }
}

public class InAppBrowserBridge : MonoBehaviour
{
	[System.Serializable]
	public class BridgeEvent : UnityEvent<string> { }

	public BridgeEvent onJSCallback = new BridgeEvent();
}

public static class ZenvotiaBrowser
{
	public static void OpenURL(string url) { Debug.Log("[ZenvotiaBrowser] open " + url); }
}
