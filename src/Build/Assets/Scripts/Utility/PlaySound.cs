/*
 * Plays the assigned AudioSource on request, skipping the call when none is assigned.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
	public AudioSource audioSource;
	
	public void PlayAudio() {
		if(audioSource != null) {
				audioSource.Play();
		}
	}
}
