using UnityEngine;

/// <summary>
/// A part that can be carried in a cargo container's slot (crates, hay).
/// </summary>
public class Cargo : PartComponent
{
	public Collider cargoCollider;
	public ConsumableItemType consumableItemType;

	[HideInInspector]
	public CargoContainer cargoContainer;

	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeCargo(this);
	}

	public void DestroyWithSmokePuff(float delay)
	{
		throw new System.NotImplementedException("P9");
	}
}
