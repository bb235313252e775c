using UnityEngine;

/// <summary>
/// The animals' sounds.
/// </summary>
public class AnimalAudioManager : MonoBehaviour
{
	public enum AnimalType
	{
		Cow,
		Giraffe,
		Horse,
		Zebra
	}
}
