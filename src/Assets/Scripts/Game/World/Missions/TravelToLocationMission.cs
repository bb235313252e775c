/*
 * The mission is offered only while the world has locations, and only to a character that is not
 * an animal, not the selected part, and far from some location. Assigning keeps the first such
 * location and listens for trains stopping at docking spots. A stop near that location, while the
 * character sits in a vehicle of the stopping train's set, ends the listening and completes the
 * mission.
 */
using UnityEngine;

/// <summary>
/// A character wants to be brought to a location far from it: done when a train it rides stops at a docking
/// spot near the location.
/// </summary>
public class TravelToLocationMission : Mission
{
	private Part targetLocation;

	public override bool PreconditionsExist()
	{
		return MissionManager.LocationsInWorld.Count > 0;
	}

	public override bool CanBeAssignedTo(Part part)
	{
		return part.IsCharacter && !part.IsAnimal && part != Part.currentSelectedPart && GetLocationFarFrom(part) != null;
	}

	public override void AssignTo(Part part)
	{
		base.AssignTo(part);
		// This is the same search CanBeAssignedTo ran, so it returns the first far location in
		// list order, or null if none is far any longer.
		targetLocation = GetLocationFarFrom(part);

		GameEventManager.onTrainStopsAtVehicleDockingSpot += HandleTrainStopsAtVehicleDockingSpot;
		isListening = true;
	}

	private Part GetLocationFarFrom(Part part)
	{
		for (int i = 0; i < MissionManager.LocationsInWorld.Count; i++)
		{
			if (MissionManager.LocationsInWorld[i].Location.IsFarFrom(part))
			{
				return MissionManager.LocationsInWorld[i];
			}
		}
		return null;
	}

	protected override bool CanBeCompleted()
	{
		return targetLocation != null;
	}

	public void HandleTrainStopsAtVehicleDockingSpot(VehicleDockingSpot spot, Vehicle train)
	{
		// Slot is null when the character is not seated; then no stop can complete the mission.
		CharacterSlot slot = missionTarget.Character.Slot;
		// The set check means the character may ride any vehicle of the stopping train's set, not
		// only the vehicle that was passed in.
		if (slot != null && slot.CharacterContainer.Part.IsVehicle && TrainSetManager.ArePartOfSameSet(train.Part, slot.CharacterContainer.Part)
			&& targetLocation.Location.IsNear(spot.Part))
		{
			GameEventManager.onTrainStopsAtVehicleDockingSpot -= HandleTrainStopsAtVehicleDockingSpot;
			isListening = false;
			missionTarget.Character.ExpressJoy(true, true);
			OnMissionComplete();
		}
	}

	public override void ShowMissionBubble(bool show)
	{
		// The bubble is made on the first show and parented to the character so that it moves with
		// it; a hide before that does nothing.
		if (bubble == null && show)
		{
			bubble = MissionBubble.Create(missionTarget.Transform.position + Vector3.up);
			bubble.transform.parent = missionTarget.Transform;
			bubble.SetContent(Instantiate(Resources.Load("GUI/SpeachBubble/BubbleContent/BubbleContentLocation")) as GameObject);
		}
		else if (bubble != null)
		{
			bubble.Show(show);
		}
	}

	public override string ToString()
	{
		return "TravelToLocationMission";
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Removing the handler again after completion is harmless, since removing an absent
		// delegate does nothing.
		GameEventManager.onTrainStopsAtVehicleDockingSpot -= HandleTrainStopsAtVehicleDockingSpot;
	}
}
