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
		RectTransform rectTransform = instance.GetComponent<RectTransform>();
		Vector2 offset = eventData.position - (Vector2)rectTransform.position;
		return Mathf.Abs(offset.x) <= rectTransform.sizeDelta.x / 2 && Mathf.Abs(offset.y) <= rectTransform.sizeDelta.y / 2;
	}

	/// <summary>
	/// Keeps the train set, shown small on the button, until it is dragged onto the rails or fetched by the garage.
	/// The button holds one set at a time.
	/// </summary>
	public static bool TryReturnTrainSet(Part[] trainSet, bool animate)
	{
		if (instance.waitingTrainSet != null || trainSet == null || trainSet.Length == 0)
		{
			return false;
		}

		instance.waitingTrainSet = trainSet;
		Transform leader = trainSet[0].Transform;
		Vector3 position = CameraManager.GetCameraMatchingGameState(GameState.BuildMode).ScreenToWorldPoint(instance.transform.position);
		position.y = 1;
		leader.parent = instance.transform;
		leader.localScale = Vector3.one * 0.5f;
		leader.position = position;
		return true;
	}

	public static void Reset()
	{
		instance.waitingTrainSet = null;
	}
}
