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
		MissionManager.RegisterCargo(part);
	}

	void Start()
	{
		MissionManager.AddPartToMissionTargetQueue(part);
	}

	void OnDestroy()
	{
		MissionManager.UnregisterCargo(part);
	}

	public void DestroyWithSmokePuff(float delay)
	{
		Invoke("DestroyInSmokePuff", delay);
	}

	void DestroyInSmokePuff()
	{
		SmokePuff.Create(part.Transform.position);
		Destroy(part.GameObject);
	}
}
