/*
 * Opens pageToOpen in the in-app browser on a button click, showing a fixed page title instead of
 * the URL.
 */
using UnityEngine;

public class BrowserOpener : MonoBehaviour {

	public string pageToOpen = "http://www.google.com";


	public void OnButtonClicked()
	{
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
		options.displayURLAsPageTitle = false;
		options.pageTitle = "InAppBrowser example";

		
		InAppBrowser.OpenURL(pageToOpen, options);
	}

}
