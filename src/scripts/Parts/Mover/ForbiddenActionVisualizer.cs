using UnityEngine;

/// <summary>
/// The sign shown on a picked up part that can't be dropped where it is.
/// </summary>
public class ForbiddenActionVisualizer : MonoBehaviour
{
	public static void Attach(Part part)
	{
		throw new System.NotImplementedException("B5");
	}

	public static void Detach()
	{
		throw new System.NotImplementedException("B5");
	}

	public static void Show(bool show)
	{
		throw new System.NotImplementedException("B5");
	}
}
