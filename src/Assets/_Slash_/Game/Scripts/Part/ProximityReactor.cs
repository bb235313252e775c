using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// A reactor that keeps the parts whose colliders are inside its trigger (of the layers it reacts to), and
/// tells (onPartInRange) when one comes in.
/// </summary>
public class ProximityReactor : Reactor
{
	public LayerMask reactToLayers;
	public UnityEvent onPartInRange;

	private List<Part> partsInProximity = new List<Part>();
	private List<Collider> collidersInProximity = new List<Collider>();

	public List<Part> GetPartsInProximity()
	{
		partsInProximity.RemoveAll(p => p == null);
		return partsInProximity;
	}

	void OnTriggerEnter(Collider other)
	{
		Part otherPart = ReferenceManager.GetPart(other);
		if (otherPart != null && otherPart != part && (reactToLayers & (1 << other.gameObject.layer)) != 0)
		{
			collidersInProximity.Add(other);
			if (!partsInProximity.Contains(otherPart))
			{
				partsInProximity.Add(otherPart);
				if (GameController.InPlayMode)
				{
					onPartInRange.Invoke();
				}
			}
		}
	}

	// A part stays in range while any of its colliders is inside
	void OnTriggerExit(Collider other)
	{
		collidersInProximity.Remove(other);
		Part otherPart = ReferenceManager.GetPart(other);
		if (!collidersInProximity.Exists(c => ReferenceManager.GetPart(c) == otherPart))
		{
			partsInProximity.Remove(otherPart);
		}
	}
}
