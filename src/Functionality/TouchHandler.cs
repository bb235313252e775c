/*
 * Each frame, Update reads every active touch, copies its screen position into a new GenericTouch
 * and calls the virtual handler for its phase with the finger id. Subclasses override only the
 * handlers they need; the rest do nothing.
 */
using UnityEngine;

public class GenericTouch
{
	public Vector3 position;
}

/// <summary>
/// Base of the scripts that follow the fingers on the screen: each frame's touches reach them by phase.
/// </summary>
public abstract class TouchHandler : MonoBehaviour
{
	/// <summary>
	/// A subclass that overrides Update must call base.Update, or none of the handlers runs.
	/// </summary>
	protected virtual void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			// A new GenericTouch for each touch; the screen position, a Vector2, becomes a Vector3
			// with z of 0.
			GenericTouch genericTouch = new GenericTouch();
			genericTouch.position = touch.position;
			switch (touch.phase)
			{
				case TouchPhase.Began: OnBeganTouch(genericTouch, touch.fingerId); break;
				case TouchPhase.Moved: OnMovedTouch(genericTouch, touch.fingerId); break;
				case TouchPhase.Stationary: OnStationaryTouch(genericTouch, touch.fingerId); break;
				case TouchPhase.Ended: OnEndedTouch(genericTouch, touch.fingerId); break;
				case TouchPhase.Canceled: OnCanceledTouch(genericTouch, touch.fingerId); break;
			}
		}
	}

	protected virtual void OnBeganTouch(GenericTouch touch, int fingerId) { }
	protected virtual void OnMovedTouch(GenericTouch touch, int fingerId) { }
	protected virtual void OnStationaryTouch(GenericTouch touch, int fingerId) { }
	protected virtual void OnEndedTouch(GenericTouch touch, int fingerId) { }
	protected virtual void OnCanceledTouch(GenericTouch touch, int fingerId) { }

	protected virtual void OnDestroy() { }
}
