using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A part component that reacts to its part: clicked, or something coming near.
/// </summary>
public class Reactor : PartComponent
{
	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeReactor(this);
	}

	/// <summary>
	/// Called when the part is clicked; returns whether this reactor took the click.
	/// </summary>
	public virtual bool OnClicked(PointerEventData eventData)
	{
		return false;
	}
}
