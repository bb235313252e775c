using UnityEngine;


/// <summary>
/// Switch part selection method for different platforms
/// reference: http://answers.unity3d.com/questions/411634/raycast-behind-gui-element.html
/// </summary>
public class PartSelection: MonoBehaviour {

	/// <summary>
	/// Distance is measured in the XY plane only, because Vector2 drops z. If the first hit is not
	/// a part, the search stops and returns null. Empty hits also give null.
	/// </summary>
	public static Part GetNearestPart2D(Vector3 worldPos, RaycastHit[] hits)
	{
		Part nearestPart = null;
		float nearestPartDistance = float.MaxValue;

		for (int i = 0; i < hits.Length; i++)
		{
			if (ReferenceManager.IsPart(hits[i].collider))
			{
				Part hitPart = ReferenceManager.GetPart(hits[i].collider);
				float distToHitPart = Vector2.Distance(worldPos, hitPart.Transform.position);
				// Strict less-than keeps the earliest of equally near parts.
				if (distToHitPart < nearestPartDistance)
				{
					nearestPart = hitPart;
					nearestPartDistance = distToHitPart;
				}
			}
			else if (i == 0)
			{
				// 2D topdown camera will always show its view as first hit.
				// 3D-likes topdown-camera has no guaranteed first hit (Raycast can hit backwards).
				break;
			}
		}

		if (nearestPart != null)
		{
			Debug.DrawLine(worldPos, nearestPart.Transform.position, Color.blue, 3f);
		}

		return nearestPart;
	}

	/// <summary>
	/// Compares each hit point with its part's pivot. Non-part hits are skipped at any position.
	/// Empty hits give null.
	/// </summary>
	public static Part GetNearestPart3D(RaycastHit[] hits)
	{
		Part nearestPart = null;
		float nearestPartDistance = float.MaxValue;

		for (int i = 0; i < hits.Length; i++)
		{
			if (ReferenceManager.IsPart(hits[i].collider))
			{
				Part hitPart = ReferenceManager.GetPart(hits[i].collider);
				float distToHitPart = Vector3.Distance(hits[i].point, hitPart.Transform.position);
				if (distToHitPart < nearestPartDistance)
				{
					nearestPart = hitPart;
					nearestPartDistance = distToHitPart;
				}
			}
			else if (i == 0)
			{
				// 2D topdown camera will always show its view as first hit.
				// 3D-likes topdown-camera has no guaranteed first hit (Raycast can hit backwards).
				continue;
			}
		}

		return nearestPart;
	}

	/// <summary>
	/// Returns the part with the nearest camera view from the given hits.
	/// </summary>
	public static Part GetNearestPartWithCameraView3D(RaycastHit[] hits)
	{
		Part nearestPart = null;
		float nearestPartDistance = float.MaxValue;
		
		for (int i = 0; i < hits.Length; i++)
		{
			if (ReferenceManager.IsPart(hits[i].collider))
			{
				Part hitPart = ReferenceManager.GetPart(hits[i].collider);
				if (hitPart.HasCameraView)
				{
					float distToHitPart = Vector3.Distance(hits[i].point, hitPart.Transform.position);
					if (distToHitPart < nearestPartDistance)
					{
						nearestPart = hitPart;
						nearestPartDistance = distToHitPart;
					}
				}
			}
			else if (i == 0)
			{
				// 3D camera cannot guarantee that this is first hit.
				continue;
			}
		}
		
		return nearestPart;
	}
}
