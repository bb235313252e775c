/*
 * Runs a mission in which a chosen piece of cargo must be loaded onto a vehicle. The preconditions
 * require a cargo-carrying vehicle, and also a crane when all of those vehicles are full.
 * Completion is detected by listening for cargo being added to a slot. isListening tracks whether
 * that handler is still subscribed, so OnDestroy removes it only then.
 */
using UnityEngine;

public class CargoRideTrainMission : Mission {

	//---------------------------------------------------------------------------
	public CargoRideTrainMission()
	{
	}

	//---------------------------------------------------------------------------
	public override bool PreconditionsExist ()
	{
		bool cargoContainerFound = false;
		bool emptyCargoContainerFound = false;
		
		for (int i = 0; i < MissionManager.VehiclesInworld.Count; i++) {
			if(MissionManager.VehiclesInworld[i].IsCargoContainer)
			{
				cargoContainerFound = true;
				if(!MissionManager.VehiclesInworld[i].CargoContainer.HasCargo())
				{
					emptyCargoContainerFound = true;
				}
			}
		}

		// With every cargo vehicle loaded, a crane must exist to make room. Otherwise any cargo
		// vehicle suffices, and with none the result is false.
		if(cargoContainerFound && !emptyCargoContainerFound)
		{
			if (MissionManager.CranesInWorld.Count > 0)
				return true;
			else
				return false;
		} else
			return cargoContainerFound;
	}

	//---------------------------------------------------------------------------
	public override bool CanBeAssignedTo (Part part)
	{
		if (part != Part.currentSelectedPart) {
			if (part.IsCargo) {
				// Cargo qualifies if it lies loose or is held by a crane; cargo already in any
				// other container is excluded.
				if (part.Cargo.cargoContainer == null || part.Cargo.cargoContainer.Part.IsCrane)
					return true;
			}
		}
		return false;
	}

	//---------------------------------------------------------------------------
	public override void AssignTo (Part part)
	{
		base.AssignTo (part);

		GameEventManager.onAddedCargoToSlot += HandleAddedCargoToSlotEvent;
		isListening = true;
	}

	//---------------------------------------------------------------------------
	protected override bool CanBeCompleted ()
	{
		return PreconditionsExist ();
	}


	//---------------------------------------------------------------------------
	public void HandleAddedCargoToSlotEvent(Part cargo, CargoContainer container, int slotIndex)
	{
		// Any slot of any vehicle's container counts, not a particular one.
		if(cargo == missionTarget && container.Part.IsVehicle)
		{
			// Removing the handler and clearing the flag before completion means OnDestroy skips a
			// second removal.
			GameEventManager.onAddedCargoToSlot -= HandleAddedCargoToSlotEvent;
			isListening = false;
			JoyEffect.StartJoyEffect(cargo.Transform, JoyEffect.Type.special);
			OnMissionComplete ();
		}
	}

	//---------------------------------------------------------------------------
	public override void ShowMissionBubble(bool show)
	{
		if (bubble == null && show) {
			bubble = MissionBubble.Create (missionTarget.Transform.position + Vector3.up);
			bubble.transform.parent = missionTarget.Transform;

			GameObject bubbleContent = GameObject.Instantiate(UnityEngine.Resources.Load("GUI/SpeachBubble/BubbleContent/BubbleContentWagonCargo")) as GameObject;
			bubble.SetContent (bubbleContent);
		} else if (bubble != null) {
			bubble.Show (show);
		}
	}

	//---------------------------------------------------------------------------
	public override string ToString ()
	{
		return "CargoRideTrainMission";
	}

	//-------------------------------------------------------------------------------------
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		if (isListening) {
			GameEventManager.onAddedCargoToSlot -= HandleAddedCargoToSlotEvent;
		}
	}
}
