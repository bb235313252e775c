/*
 * Lets the app run in the background, and logs and reports settings-button presses to analytics.
 */
using UnityEngine;

public class Settings : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Application.runInBackground = true;
	
	}

    public void PressedSettingsButton()
    {
        Debug.Log("Settings");

        IxrinixAnalytics.PressedSettingsButton();        
    }
}
