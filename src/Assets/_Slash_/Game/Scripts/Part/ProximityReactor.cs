using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A reactor that keeps the parts whose colliders are inside its trigger.
/// </summary>
public class ProximityReactor : Reactor
{
	public List<Part> GetPartsInProximity()
	{
		throw new System.NotImplementedException("P9");
	}
}
