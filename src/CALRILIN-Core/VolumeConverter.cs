/*
 * Converts between linear gain and decibels, mapping 0 to a -144 dB floor; 0.5 gives about -6 dB.
 */
using UnityEngine;

public class VolumeConverter : MonoBehaviour {
	public static float LinearToDecibel(float linear) {
		float dB;

		if  (linear != 0) {
		dB = 20.0f * Mathf.Log10(linear);
		}
		else {
			dB = -144.0f;
		}
		
		return dB;
	}
	
	public static float DecibelToLinear(float dB) {
		return Mathf.Pow(10.0f, dB / 20.0f);
	}
}
