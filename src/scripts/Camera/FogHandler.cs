/*
 * Holds one scene-wide fog setting: an enabled flag and a distance chosen from the two inspector
 * values. Awake starts it at the third-person distance, and the component stores itself as the
 * static Instance.
 */
using UnityEngine;

/// <summary>
/// The scene's fog: off for screenshots, nearer in first person.
/// </summary>
public class FogHandler : MonoBehaviour
{
	public float thirdPersonFogDistance = 300f;
	public float firstPersonFogDistance = 120f;

	static FogHandler instance;
	bool fogEnabled = true;
	float fogDistance;

	public static FogHandler Instance
	{
		get { return instance; }
	}

	public bool IsFogEnabled
	{
		get { return fogEnabled; }
	}

	void Awake()
	{
		instance = this;
		fogDistance = thirdPersonFogDistance;
	}

	public void SetFogEnabled(bool enabled)
	{
		fogEnabled = enabled;
	}

	public void SetFogDistance(bool firstPerson)
	{
		fogDistance = firstPerson ? firstPersonFogDistance : thirdPersonFogDistance;
	}
}
