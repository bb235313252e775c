using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The button holding a train set that was taken off the rails: the train garage fetches it from here.
/// </summary>
public class TrainSetButton : MonoBehaviour
{
	static TrainSetButton instance;

	Part[] waitingTrainSet;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Hands the waiting train set over (to the train garage); the button is empty afterwards.
	/// </summary>
	public static Part[] GetWaitingTrainSet()
	{
		Part[] trainSet = instance.waitingTrainSet;
		instance.waitingTrainSet = null;
		return trainSet;
	}

	public static bool IsPartOfSet(Part part)
	{
		return instance != null && instance.waitingTrainSet != null && System.Array.IndexOf(instance.waitingTrainSet, part) >= 0;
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
		instance.waitingTrainSet = null;
	}
}
