using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Moves a character or an animal: on the ground, and in and out of the seats of the character containers
/// (stations, wagons) it is dropped on; in play mode too.
/// </summary>
public class CharacterMover : PartMover
{
	public override void Init(Part initializer)
	{
		base.Init(initializer);
		movableInPlayMode = true;
	}

	public override void OnPickUp(PointerEventData eventData)
	{
		if (part.Character.Slot != null)
		{
			part.Character.Slot.CharacterContainer.RemoveCharacter(part.Character);
			part.Transform.SetParent(GameController.PartsGroup, true);
		}
		TutorialEventManager.ThrowPickedUpCharacterEvent();
	}

	public override void OnDrop(PointerEventData eventData)
	{
		Part container = eventData == null ? null : GetContainerAt(eventData.position);
		if (container != null && container.CharacterContainer.TryAddCharacter(part.Character))
		{
			part.Transform.localScale = Vector3.one;
			TutorialEventManager.ThrowPutDownCharacterEvent(container);
			if (container.IsVehicle && container.Vehicle.IsMoving())
			{
				GameEventManager.ThrowAddedCharacterToMovingVehicleEvent(part.Character, container.Vehicle);
			}
		}
		else if (GameController.InPlayMode && eventData != null)
		{
			// Set down on the ground under the finger, standing up
			part.Transform.localScale = Vector3.one;
			part.Transform.position = WorldGrid.GetWorldPositionOnGridPlane(Camera.main, eventData.position);
			part.Transform.rotation = Quaternion.identity;
		}
	}

	// The part under the screen point that has a free seat for this character.
	private Part GetContainerAt(Vector2 screenPosition)
	{
		RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(screenPosition));
		System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		for (int i = 0; i < hits.Length; i++)
		{
			Part hitPart = ReferenceManager.GetPart(hits[i].collider);
			if (hitPart != null && hitPart != part && hitPart.CanContain(part))
			{
				return hitPart;
			}
		}
		return null;
	}
}
