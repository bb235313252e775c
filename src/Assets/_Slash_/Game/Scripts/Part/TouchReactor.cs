using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A reactor with colliders of its own (a switch lever, a button on a part): a click on one of them is taken,
/// and what the part does then (onTouched) is set up on the prefab.
/// </summary>
public class TouchReactor : Reactor
{
	public Collider[] touchColliders;
	public UnityEvent onTouched;

	public override bool OnClicked(PointerEventData eventData)
	{
		GameObject clicked = eventData.pointerPressRaycast.gameObject;
		for (int i = 0; i < touchColliders.Length; i++)
		{
			if (touchColliders[i].gameObject == clicked)
			{
				onTouched.Invoke();
				return true;
			}
		}
		return false;
	}
}
