/*
 * Seats characters in the slots made from the characterSlots transforms during Init, linking each
 * CharacterSlot and its Character both ways and parenting the character at the slot's origin.
 * CanContain decides every add. Saving writes one contained-part index per occupied seat, and
 * loading recreates those parts and seats them in turn.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A part with seats for characters (passenger wagons, stations, cars).
/// </summary>
public class CharacterContainer : PartComponent
{
	public Transform[] characterSlots;
	public bool CanContainAnimals;

	List<CharacterSlot> slots = new List<CharacterSlot>();
	bool characterPickupEnabled = true;

	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeCharacterContainer(this);
		for (int i = 0; i < characterSlots.Length; i++)
		{
			slots.Add(new CharacterSlot(this, characterSlots[i]));
		}
	}

	public override void AddStateData(PartStateData partStateData, LevelData levelData)
	{
		partStateData.indexesOfContainedParts = new List<int>();
		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i].character != null)
			{
				// Only occupied slots are written, so the list can be shorter than the slot count;
				// slot index i goes with each entry.
				partStateData.indexesOfContainedParts.Add(levelData.AddContainedPart(slots[i].character.Part, i, levelData));
			}
		}
	}

	public override void ApplyStateData(PartStateData partStateData, LevelData levelData)
	{
		if (partStateData.indexesOfContainedParts != null)
		{
			for (int i = 0; i < partStateData.indexesOfContainedParts.Count; i++)
			{
				ContainedPartStateData contained = levelData.containedObjects[partStateData.indexesOfContainedParts[i]];
				// Each recreated character takes the first free slot, so seating follows the order
				// of the saved list.
				TryAddCharacter(PartCreator.Create(contained.containedPart, levelData, transform).Character);
			}
		}
	}

	public bool CanContain(Part other)
	{
		// Non-characters are refused, and animals too unless CanContainAnimals is set; otherwise a
		// free slot decides, e.g. a two-seat wagon with both seats taken returns false.
		if (!other.IsCharacter || (other.IsAnimal && !CanContainAnimals))
		{
			return false;
		}
		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i].character == null) return true;
		}
		return false;
	}

	public bool IsEmpty()
	{
		return GetAllContainedCharacters().Count == 0;
	}

	public List<Character> GetAllContainedCharacters()
	{
		List<Character> characters = new List<Character>();
		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i].character != null) characters.Add(slots[i].character);
		}
		return characters;
	}

	public void EnableCharacterPickup(bool enable)
	{
		characterPickupEnabled = enable;
	}

	/// <summary>
	/// Seats the character in the first free slot; false when none is free or it can't ride here.
	/// </summary>
	public bool TryAddCharacter(Character character)
	{
		if (!CanContain(character.Part))
		{
			return false;
		}
		// CanContain has already found a free slot, so Find returns one here.
		CharacterSlot slot = slots.Find(s => s.character == null);
		slot.character = character;
		character.Slot = slot;
		character.Part.Transform.SetParent(slot.transform, false);
		character.Part.Transform.localPosition = Vector3.zero;
		character.Part.Transform.localRotation = Quaternion.identity;
		return true;
	}

	public void RemoveCharacter(Character character)
	{
		CharacterSlot slot = slots.Find(s => s.character == character);
		if (slot != null)
		{
			slot.character = null;
		}
		// Only the slot links are cleared; the character's transform stays parented where it is.
		character.Slot = null;
	}
}
