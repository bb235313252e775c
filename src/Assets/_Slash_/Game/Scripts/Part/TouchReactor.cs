using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A reactor with colliders of its own (a switch lever, a button on a part): a click on one of them is taken.
/// </summary>
public class TouchReactor : Reactor
{
	public Collider[] touchColliders;

	public override bool OnClicked(PointerEventData eventData)
	{
		throw new System.NotImplementedException("P2");
	}
}
