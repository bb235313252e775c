using UnityEngine;

/// <summary>
/// The curve of a rail piece between two snap points, sampled into a path the trains follow.
/// t runs from 0 at the first control point to 1 at the last; the generated points are spaced by length.
/// </summary>
public class BezierCurve : MonoBehaviour
{
	// The four control points of a cubic curve, in the curve's own space.
	public Vector3[] points;
	public int resolution = 10;

	private Vector3[] raycastPath;
	private float[] raycastDistance;
	private float generatedLength;
	private Vector3 generatedAtPosition;
	private Vector3 generatedAtForward;

	public float GeneratedLength
	{
		get { Generate(); return generatedLength; }
	}

	public float[] RaycastDistance
	{
		get { Generate(); return raycastDistance; }
	}

	public Vector3[] RaycastPath
	{
		get { Generate(); return raycastPath; }
	}

	public float GetGeneratedLength()
	{
		return GeneratedLength;
	}

	/// <summary>
	/// The part of the curve that one unit of distance covers.
	/// </summary>
	public float GetGeneratedVelocity()
	{
		return 1f / GeneratedLength;
	}

	public Vector3 GetGeneratedPoint(float t, bool isReversed)
	{
		int segment;
		float fraction;
		FindSegment(t, out segment, out fraction);
		return Vector3.Lerp(raycastPath[segment], raycastPath[segment + 1], fraction);
	}

	public Vector3 GetGeneratedDirection(float t, bool isReversed)
	{
		int segment;
		float fraction;
		FindSegment(t, out segment, out fraction);
		Vector3 direction = (raycastPath[segment + 1] - raycastPath[segment]).normalized;
		return isReversed ? -direction : direction;
	}

	public Vector3 GetDirection(float t)
	{
		float u = 1f - t;
		Vector3 derivative = 3f * u * u * (points[1] - points[0]) + 6f * u * t * (points[2] - points[1]) + 3f * t * t * (points[3] - points[2]);
		return (transform.rotation * derivative).normalized;
	}

	public Vector3 GetRayPoint(int index)
	{
		return RaycastPath[index];
	}

	private Vector3 GetPoint(float t)
	{
		float u = 1f - t;
		Vector3 local = u * u * u * points[0] + 3f * u * u * t * points[1] + 3f * u * t * t * points[2] + t * t * t * points[3];
		return transform.TransformPoint(local);
	}

	// The segment of the generated points at a part of the curve's length, and how far along it.
	private void FindSegment(float t, out int segment, out float fraction)
	{
		Generate();
		float distance = Mathf.Clamp01(t) * generatedLength;
		for (segment = 0; segment < resolution - 1 && distance > raycastDistance[segment]; segment++)
		{
			distance -= raycastDistance[segment];
		}
		fraction = raycastDistance[segment] > 0 ? Mathf.Clamp01(distance / raycastDistance[segment]) : 0;
	}

	// Samples the curve where it stands now; a part moved in build mode samples again.
	private void Generate()
	{
		if (raycastPath != null && generatedAtPosition == transform.position && generatedAtForward == transform.forward)
		{
			return;
		}

		generatedAtPosition = transform.position;
		generatedAtForward = transform.forward;
		raycastPath = new Vector3[resolution + 1];
		raycastDistance = new float[resolution];
		generatedLength = 0;
		for (int i = 0; i <= resolution; i++)
		{
			raycastPath[i] = GetPoint((float)i / resolution);
			if (i > 0)
			{
				raycastDistance[i - 1] = Vector3.Distance(raycastPath[i - 1], raycastPath[i]);
				generatedLength += raycastDistance[i - 1];
			}
		}
	}
}
