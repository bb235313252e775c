/*
 * Opens m_url in ZenvotiaBrowser whenever OpenWebView is called.
 */
using UnityEngine;

public class WebViewTest : MonoBehaviour 
{
	public string m_url = "https://social.example/pages/examplestudio/000000000000000";
	
	public void OpenWebView()
	{
		ZenvotiaBrowser.OpenURL(m_url);
	}
}
