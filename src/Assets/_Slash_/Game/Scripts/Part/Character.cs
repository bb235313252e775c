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
		MissionManager.RegisterCharacter(part);
	}

	void Start()
	{
		MissionManager.AddPartToMissionTargetQueue(part);
	}

	void OnDestroy()
	{
		MissionManager.UnregisterCharacter(part);
	}

	/// <summary>
	/// A happy character: an animal makes its happy sound, and the joy stars fly to the joy meter if asked.
	/// </summary>
	public void ExpressJoy(bool showJoyEffect, bool updateSatisfaction)
	{
		if (isAnimal)
		{
			eventAudio.PlayAnimalHappy3DAudio();
		}
		if (showJoyEffect)
		{
			JoyEffect.StartJoyEffect(part.Transform, isAnimal ? JoyEffect.Type.special : JoyEffect.Type.regular);
		}
	}

	public void OnWasFeededConsumableItem()
	{
		eventAudio.PlayAnimalEat3DAudio();
	}

	/// <summary>
	/// A car drove into the character: it is pushed out of the car's way.
	/// </summary>
	public void HitByCar(Transform car)
	{
		Vector3 away = part.Transform.position - car.position;
		away.y = 0;
		part.Transform.position += away.normalized;
	}
}

/// <summary>
/// A seat in a character container; its character sits under its transform.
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
