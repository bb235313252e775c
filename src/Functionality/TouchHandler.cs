using UnityEngine;

public class GenericTouch
{
	public Vector3 position;
}

/// <summary>
/// Base of the scripts that follow the fingers on the screen.
/// </summary>
public abstract class TouchHandler : MonoBehaviour
{
	protected virtual void OnBeganTouch(GenericTouch touch, int fingerId) { }
	protected virtual void OnMovedTouch(GenericTouch touch, int fingerId) { }
	protected virtual void OnStationaryTouch(GenericTouch touch, int fingerId) { }
	protected virtual void OnEndedTouch(GenericTouch touch, int fingerId) { }
	protected virtual void OnCanceledTouch(GenericTouch touch, int fingerId) { }

	protected virtual void OnDestroy() { }
}
