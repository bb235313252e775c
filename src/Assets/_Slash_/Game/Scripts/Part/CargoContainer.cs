using UnityEngine;
using System;

/// <summary>
/// A part with slots that hold cargo (wagons, a cargo station's platform).
/// </summary>
public class CargoContainer : PartComponent
{
	public Transform[] cargoSlots;

	Part[] cargoInSlots;

	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeCargoContainer(this);
		cargoInSlots = new Part[cargoSlots.Length];
	}

	public Transform GetCargoSlot(int slotIndex)
	{
		return cargoSlots[slotIndex];
	}

	public Part GetCargoInSlot(int slotIndex)
	{
		return cargoInSlots[slotIndex];
	}

	public bool HasCargo()
	{
		for (int i = 0; i < cargoInSlots.Length; i++)
		{
			if (cargoInSlots[i] != null) return true;
		}
		return false;
	}

	public bool HasFreeSlot()
	{
		return GetRandomFreeSlotIndex() >= 0;
	}

	public int GetRandomFreeSlotIndex()
	{
		int count = 0;
		for (int i = 0; i < cargoInSlots.Length; i++)
		{
			if (cargoInSlots[i] == null) count++;
		}
		if (count == 0) return -1;
		int pick = UnityEngine.Random.Range(0, count);
		for (int i = 0; i < cargoInSlots.Length; i++)
		{
			if (cargoInSlots[i] == null && pick-- == 0) return i;
		}
		return -1;
	}

	public bool HasConsumableCargo(out Part consumableCargo)
	{
		for (int i = 0; i < cargoInSlots.Length; i++)
		{
			if (cargoInSlots[i] != null && cargoInSlots[i].IsConsumableItem)
			{
				consumableCargo = cargoInSlots[i];
				return true;
			}
		}
		consumableCargo = null;
		return false;
	}

	public bool TryAddCargo(Part cargo)
	{
		for (int i = 0; i < cargoInSlots.Length; i++)
		{
			if (cargoInSlots[i] == null) return TryAddCargoInSlot(cargo, i);
		}
		return false;
	}

	public bool TryAddCargoInSlot(Part cargo, int slotIndex)
	{
		if (slotIndex < 0 || slotIndex >= cargoInSlots.Length || cargoInSlots[slotIndex] != null || !cargo.IsCargo)
		{
			return false;
		}
		cargoInSlots[slotIndex] = cargo;
		cargo.Cargo.cargoContainer = this;
		cargo.Transform.SetParent(cargoSlots[slotIndex], false);
		cargo.Transform.localPosition = Vector3.zero;
		cargo.Transform.localRotation = Quaternion.identity;
		GameEventManager.ThrowAddedCargoToSlotEvent(cargo, this, slotIndex);
		TutorialEventManager.ThrowAddedCargoToSlotEvent(cargo, this, slotIndex);
		return true;
	}

	public void AddCargoByLerp(Part cargo, Action<bool> onDone)
	{
		throw new NotImplementedException("P9");
	}
}
