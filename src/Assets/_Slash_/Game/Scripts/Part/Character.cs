using UnityEngine;

/// <summary>
/// A person or an animal: it rides in a character container's slot and shows joy.
/// </summary>
public class Character : PartComponent
{
	public bool isAnimal;
	public AnimalAudioManager.AnimalType animalType;
	public EventAudio eventAudio;

	CharacterSlot slot;

	public CharacterSlot Slot
	{
		get { return slot; }
		set { slot = value; }
	}

	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeCharacter(this);
	}

	public void ExpressJoy(bool showJoyEffect, bool updateSatisfaction)
	{
		throw new System.NotImplementedException("P11");
	}

	public void OnWasFeededConsumableItem()
	{
		throw new System.NotImplementedException("P8");
	}

	public void HitByCar(Transform car)
	{
		throw new System.NotImplementedException("P10");
	}
}

/// <summary>
/// A seat in a character container.
/// </summary>
public class CharacterSlot
{
	CharacterContainer container;

	public Transform transform;
	public Character character;

	public CharacterSlot(CharacterContainer container, Transform transform)
	{
		this.container = container;
		this.transform = transform;
	}

	public CharacterContainer CharacterContainer
	{
		get { return container; }
	}
}
