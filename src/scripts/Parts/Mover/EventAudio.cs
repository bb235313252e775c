/*
 * Plays a character's clips through AudioManager.Instance. The pickup and drop clips go through
 * PlaySFX, while the animal idle, happy and eat clips go through PlaySFX3D with this object's
 * transform. Each method is public and parameterless.
 */
using UnityEngine;

/// <summary>
/// A character's sounds: picked up, dropped, and an animal's idle, happy and eating sounds.
/// </summary>
public class EventAudio : MonoBehaviour
{
	public AudioClip characterPickupAudio;
	public AudioClip characterDropAudio;
	public AudioClip animalIdleAudio;
	public AudioClip animalHappyAudio;
	public AudioClip animalEatAudio;

	public void PlayCharacterPickupAudio()
	{
		AudioManager.Instance.PlaySFX(characterPickupAudio);
	}

	public void PlayCharacterDropAudio()
	{
		AudioManager.Instance.PlaySFX(characterDropAudio);
	}

	public void PlayAnimalIdle3DAudio()
	{
		AudioManager.Instance.PlaySFX3D(animalIdleAudio, transform);
	}

	public void PlayAnimalHappy3DAudio()
	{
		AudioManager.Instance.PlaySFX3D(animalHappyAudio, transform);
	}

	public void PlayAnimalEat3DAudio()
	{
		AudioManager.Instance.PlaySFX3D(animalEatAudio, transform);
	}
}
