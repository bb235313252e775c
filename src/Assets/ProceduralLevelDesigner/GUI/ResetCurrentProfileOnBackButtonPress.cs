/*
 * Clears the active user profile as soon as this component starts.
 */
using UnityEngine;

public class ResetCurrentProfileOnBackButtonPress : MonoBehaviour {
	void Start () 
	{
		UserProfileManager.ActiveProfile = null;
	}

	void Update()
	{

	}
}
