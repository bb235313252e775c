using UnityEngine;

/// <summary>
/// A fixed view the play camera takes for an event (a train at a station, a crane loading).
/// </summary>
public class EventCameraView : MonoBehaviour
{
	public float FOV = 60f;

	public Vector3 GetCameraPosition()
	{
		return transform.position;
	}

	public Quaternion GetCameraRotation()
	{
		return transform.rotation;
	}
}
