using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The train garage's button holding the train set that waits to be sent out.
/// </summary>
public class TrainSetButton : MonoBehaviour
{
	public static Part[] GetWaitingTrainSet()
	{
		throw new System.NotImplementedException("P4");
	}

	public static bool IsPartOfSet(Part part)
	{
		throw new System.NotImplementedException("P4");
	}

	public static bool PointerIsOverButton(PointerEventData eventData)
	{
		throw new System.NotImplementedException("P4");
	}

	public static bool TryReturnTrainSet(Part[] trainSet, bool animate)
	{
		throw new System.NotImplementedException("P4");
	}

	public static void Reset()
	{
		throw new System.NotImplementedException("P4");
	}
}
