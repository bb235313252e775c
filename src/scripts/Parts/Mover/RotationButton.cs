using UnityEngine;

/// <summary>
/// The button shown beside a dropped part that rotates, flips or steps it.
/// </summary>
public class RotationButton : MonoBehaviour
{
	public static void Show(Part part)
	{
		throw new System.NotImplementedException("B6");
	}

	public static void HideImmediate()
	{
		throw new System.NotImplementedException("B6");
	}
}
