using UnityEngine;

/// <summary>
/// The button shown beside a dropped part that rotates, flips or steps it.
/// </summary>
public class RotationButton : MonoBehaviour
{
	private static RotationButton instance;

	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Shows the button over the part, if it can be turned.
	/// </summary>
	public static void Show(Part part)
	{
		if (instance != null && part != null && (part.CanRotate || part.CanFlip))
		{
			instance.transform.position = Camera.main.WorldToScreenPoint(part.Transform.position);
			instance.gameObject.SetActive(true);
		}
	}

	public static void HideImmediate()
	{
		if (instance != null)
		{
			instance.gameObject.SetActive(false);
		}
	}
}
