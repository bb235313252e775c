using UnityEngine;

/// <summary>
/// The curve of a rail piece between two snap points, sampled into a path the trains follow.
/// </summary>
public class BezierCurve : MonoBehaviour
{
	public float GeneratedLength
	{
		get { throw new System.NotImplementedException("P2"); }
	}

	public float[] RaycastDistance
	{
		get { throw new System.NotImplementedException("P2"); }
	}

	public Vector3[] RaycastPath
	{
		get { throw new System.NotImplementedException("P2"); }
	}

	public float GetGeneratedLength()
	{
		throw new System.NotImplementedException("P2");
	}

	public float GetGeneratedVelocity()
	{
		throw new System.NotImplementedException("P2");
	}

	public Vector3 GetGeneratedPoint(float t, bool isReversed)
	{
		throw new System.NotImplementedException("P2");
	}

	public Vector3 GetGeneratedDirection(float t, bool isReversed)
	{
		throw new System.NotImplementedException("P2");
	}

	public Vector3 GetDirection(float t)
	{
		throw new System.NotImplementedException("P2");
	}

	public Vector3 GetRayPoint(int index)
	{
		throw new System.NotImplementedException("P2");
	}
}
