/*
 * Turns the Android back button into a click on this object's Button, registered only while the
 * object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoBackFromProfileMenu : MonoBehaviour, IAndroidBackButtonHandler
{
	void OnEnable()
	{
		AndroidBackButtonListener.NotifyMe (this);
	}
	
	void OnDisable()
	{
		AndroidBackButtonListener.RemoveMe (this);
	}
	
	public void HandleAndroidBackButton()
	{
		GetComponent<Button> ().onClick.Invoke ();
	}
}
