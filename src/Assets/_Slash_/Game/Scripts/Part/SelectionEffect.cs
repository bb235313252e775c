using UnityEngine;

/// <summary>
/// The effect shown on a part while it is selected.
/// </summary>
public class SelectionEffect : PartComponent
{
	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeSelectionEffect(this);
	}
}
