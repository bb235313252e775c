/*
 * Parts register their colliders in two maps, touch and collision, and registering a collider
 * again replaces its part. Lookups try the touch map first, so a collider in both maps resolves to
 * its touch part.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds the part a collider belongs to: touch colliders (picked and clicked) and collision colliders.
/// </summary>
public static class ReferenceManager
{
	static Dictionary<Collider, Part> touchColliders = new Dictionary<Collider, Part>();
	static Dictionary<Collider, Part> collisionColliders = new Dictionary<Collider, Part>();

	public static void RegisterTouchCollider(Part part, Collider collider)
	{
		if (collider != null)
		{
			touchColliders[collider] = part;
		}
	}

	public static void RegisterCollisionCollider(Part part, Collider collider)
	{
		if (collider != null)
		{
			collisionColliders[collider] = part;
		}
	}

	public static void UnregisterCollider(Collider collider)
	{
		// ReferenceEquals is used here instead of Unity's ==, so that a collider that has already
		// been destroyed can still be removed from both maps.
		if (!ReferenceEquals(collider, null))
		{
			touchColliders.Remove(collider);
			collisionColliders.Remove(collider);
		}
	}

	public static bool IsTouchCollider(Collider collider)
	{
		return collider != null && touchColliders.ContainsKey(collider);
	}

	public static bool IsPart(Collider collider)
	{
		return GetPart(collider) != null;
	}

	public static Part GetPart(Collider collider)
	{
		Part part;
		// A destroyed collider compares equal to null here, so it yields no part.
		if (collider == null)
		{
			return null;
		}
		if (touchColliders.TryGetValue(collider, out part) || collisionColliders.TryGetValue(collider, out part))
		{
			return part;
		}
		return null;
	}
}

public static class ColliderExtension
{
	public static Part Part(this Collider collider)
	{
		return ReferenceManager.GetPart(collider);
	}
}
