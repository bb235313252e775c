/*
 * Defines a mission that completes when its character target is seated in a vehicle that leaves a
 * docking spot. Assignment subscribes to the train-departure event. Each departure checks whether
 * the target's seat belongs to that train or to one in the same train set, and on a match it
 * unsubscribes, completes the mission, cheers the character and removes the speech bubble.
 */
using UnityEngine;

public class RideTrainMission : Mission {

	//---------------------------------------------------------------------------
	public RideTrainMission()
	{
	}

	//---------------------------------------------------------------------------
	public override bool CanBeAssignedTo (Part part)
	{
		// This mission is only valid for characters not already on a vehicle
		bool canBeAssigned = false;
		// Characters with no slot, or seated in a container whose part is not a vehicle, qualify;
		// every other part is refused.
		if(part.IsCharacter) {
			if (part.Character.Slot == null) {
				canBeAssigned = true;
			} else if (!part.Character.Slot.CharacterContainer.Part.IsVehicle) {
				canBeAssigned = true;
			}
		}
		return canBeAssigned;
	}

	//---------------------------------------------------------------------------
	public override void AssignTo (Part part)
	{
		base.AssignTo (part);
		
		// Completion depends only on this event, so the handler is removed on completion and again
		// in OnDestroy.
		GameEventManager.onTrainLeavesVehicleDockingSpot += HandleOnTrainLeavesStation;
	}

	//---------------------------------------------------------------------------
	public void HandleOnTrainLeavesStation (VehicleDockingSpot spot, Vehicle train)
	{
		// If the missiontarget is onboard the departing train -> complete mission
		if (missionTarget.Character.Slot != null)
		{
			if(missionTarget.Character.Slot.CharacterContainer.Part.IsVehicle){
				Vehicle slotVehicle = missionTarget.Character.Slot.CharacterContainer.Part.Vehicle;
				// A match on the same train set also counts, so the character can ride in any
				// carriage of the departing train.
				if(slotVehicle == train || TrainSetManager.ArePartOfSameSet(slotVehicle.Part, train.Part)){
					Debug.Log("Mission completed! Train is leaving station!");
					GameEventManager.onTrainLeavesVehicleDockingSpot -= HandleOnTrainLeavesStation;
					OnMissionComplete ();
					bool updateSatisfaction = true;
					missionTarget.Character.ExpressJoy(true, updateSatisfaction);
					ShowMissionBubble(false);
					// The bubble is hidden first and destroyed half a second later.
					Destroy(bubble.gameObject, 0.5f);
				}
			}
		}
	}

	//---------------------------------------------------------------------------
	public override void ShowMissionBubble(bool show)
	{
		if (bubble == null && show) {
			// Created the first time it is shown, one unit above the target and parented to it so
			// it follows the character.
			bubble = MissionBubble.Create (missionTarget.Transform.position + Vector3.up);
			bubble.transform.parent = missionTarget.Transform;
		} else if (bubble != null) {
			bubble.Show (show);
		}
	}

	//---------------------------------------------------------------------------
	public override string ToString ()
	{
		return "RideTrainMission";
	}
	
	//---------------------------------------------------------------------------
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		// Removing a handler that is no longer subscribed has no effect in C#, so this also works
		// after completion.
		GameEventManager.onTrainLeavesVehicleDockingSpot -= HandleOnTrainLeavesStation;
	}
}
