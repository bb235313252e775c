/*
 * Sends the Android back button to a click on the object named "ProfileMenuButton"; callers
 * register and unregister it through AddListener and RemoveListener.
 */
using UnityEngine;

public class GoBackFromLevelSelect : MonoBehaviour, IAndroidBackButtonHandler {

	GameObject profileMenuButton;
	
	void Start ()
	{
		profileMenuButton = GameObject.Find ("ProfileMenuButton");
	}

    void Update()
    {

    }

	public void AddListener()
	{
		AndroidBackButtonListener.NotifyMe (this);
	}
	
	public void RemoveListener()
	{
		AndroidBackButtonListener.RemoveMe (this);
	}
	
	public void HandleAndroidBackButton()
	{
		// Relies on Start having found that object first.
		profileMenuButton.GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
	}
}
