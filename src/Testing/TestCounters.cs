/*
 * Logs two integer counters read from PlayerPrefs at start; a missing key reads as 0.
 */
using UnityEngine;

public class TestCounters : MonoBehaviour {
	void Start () {
		PrintValues();
	}

	public void PrintValues() {
		Debug.Log("TEST COUNTER VALUES");
		int userID = PlayerPrefs.GetInt("ID_COUNTER_PPKEY");
		int levelID = PlayerPrefs.GetInt("LEVELID_COUNTER_PPKEY");
		Debug.Log("User ID: " + userID + " Level ID: " + levelID); 
	}
}
