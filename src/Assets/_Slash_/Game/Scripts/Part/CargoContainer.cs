using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A part with slots that hold cargo (wagons, a crane's platform, the monkey's tree). A cargo is in a slot while
/// it stands under the slot's transform: a crane that lifts it out, or the monkey that throws it away, frees the slot.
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

		// Cargo the prefab holds in its slots (a hay wagon's bales, a crane's crate) starts with the container.
		for (int i = 0; i < cargoSlots.Length; i++)
		{
			Part cargo = cargoSlots[i].childCount > 0 ? cargoSlots[i].GetChild(0).GetComponent<Part>() : null;
			if (cargo != null)
			{
				cargo.partCategory = "Cargo";
				cargo.Init();
				cargoInSlots[i] = cargo;
				cargo.Cargo.cargoContainer = this;
			}
		}
	}

	public override void AddStateData(PartStateData partStateData, LevelData levelData)
	{
		partStateData.indexesOfContainedParts = new List<int>();
		for (int i = 0; i < cargoSlots.Length; i++)
		{
			if (GetCargoInSlot(i) != null)
			{
				partStateData.indexesOfContainedParts.Add(levelData.AddContainedPart(cargoInSlots[i], i, levelData));
			}
		}
	}

	/// <summary>
	/// A saved container holds what was saved in it, instead of what its prefab brings.
	/// </summary>
	public override void ApplyStateData(PartStateData partStateData, LevelData levelData)
	{
		if (partStateData.indexesOfContainedParts == null)
		{
			return;
		}
		for (int i = 0; i < cargoSlots.Length; i++)
		{
			if (GetCargoInSlot(i) != null)
			{
				cargoInSlots[i].Transform.parent = null;
				Destroy(cargoInSlots[i].GameObject);
				cargoInSlots[i] = null;
			}
		}
		for (int i = 0; i < partStateData.indexesOfContainedParts.Count; i++)
		{
			ContainedPartStateData contained = levelData.containedObjects[partStateData.indexesOfContainedParts[i]];
			TryAddCargoInSlot(PartCreator.Create(contained.containedPart, levelData, transform), contained.containedInSlot);
		}
	}

	public Transform GetCargoSlot(int slotIndex)
	{
		return cargoSlots[slotIndex];
	}

	public Part GetCargoInSlot(int slotIndex)
	{
		Part cargo = cargoInSlots[slotIndex];
		if (cargo != null && cargo.Transform.parent != cargoSlots[slotIndex])
		{
			cargoInSlots[slotIndex] = null;
			if (cargo.Cargo.cargoContainer == this)
			{
				cargo.Cargo.cargoContainer = null;
			}
		}
		return cargoInSlots[slotIndex];
	}

	public bool HasCargo()
	{
		for (int i = 0; i < cargoInSlots.Length; i++)
		{
			if (GetCargoInSlot(i) != null) return true;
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
			if (GetCargoInSlot(i) == null) count++;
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
			if (GetCargoInSlot(i) != null && cargoInSlots[i].IsConsumableItem)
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
			if (GetCargoInSlot(i) == null) return TryAddCargoInSlot(cargo, i);
		}
		return false;
	}

	public bool TryAddCargoInSlot(Part cargo, int slotIndex)
	{
		if (slotIndex < 0 || slotIndex >= cargoInSlots.Length || GetCargoInSlot(slotIndex) != null || !cargo.IsCargo)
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

	/// <summary>
	/// Moves the cargo over to a free slot in a short while, then adds it there; onDone tells whether it could.
	/// </summary>
	public void AddCargoByLerp(Part cargo, Action<bool> onDone)
	{
		StartCoroutine(AddCargoByLerpRoutine(cargo, onDone));
	}

	IEnumerator AddCargoByLerpRoutine(Part cargo, Action<bool> onDone)
	{
		int slotIndex = GetRandomFreeSlotIndex();
		if (slotIndex >= 0)
		{
			Vector3 from = cargo.Transform.position;
			for (float t = 0; t < 1 && cargo != null; t += Time.deltaTime * 4)
			{
				cargo.Transform.position = Vector3.Lerp(from, cargoSlots[slotIndex].position, t);
				yield return null;
			}
		}
		onDone(cargo != null && TryAddCargoInSlot(cargo, slotIndex));
	}
}
