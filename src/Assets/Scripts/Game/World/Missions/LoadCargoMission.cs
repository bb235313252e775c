/*
 * Runs a mission in which a crane, or a container with a thieving monkey, must receive a specific
 * cargo in a specific slot. On assignment it picks a random free slot of the target and a random
 * cargo that currently sits on a vehicle, remembering that cargo only by its GameObject name.
 * Completion comes from cargo-added-to-slot events that match both the slot index and that name.
 * CanBeCompleted keeps the mission alive only while a cargo with that name and a cargo-carrying
 * vehicle both exist, and the bubble shows the cargo's icon over the slot or the monkey's head.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadCargoMission : Mission {

	/// <summary>
	/// Slot on the target container that the cargo must land in, chosen once in AssignTo.
	/// </summary>
	private int targetCargoSlotIndex;
	/// <summary>
	/// GameObject name of the wanted cargo. It also names the icon sprite loaded from
	/// GUI/TrainIcons.
	/// </summary>
	public string targetCargoName;

	//---------------------------------------------------------------------------
	public LoadCargoMission()
	{
	}

	//---------------------------------------------------------------------------
	public override bool PreconditionsExist ()
	{
		// Requires at least one cargo held by a vehicle's container, since that is the pool the
		// target cargo is drawn from.
		if (MissionManager.CargoInWorld.Count > 0) {
			CargoContainer cargoContainer;
			for (int i = 0; i < MissionManager.CargoInWorld.Count; i++) {
				cargoContainer = MissionManager.CargoInWorld[i].Cargo.cargoContainer;
				if(cargoContainer != null)
					if(cargoContainer.Part.IsVehicle) return true;
			}
		}
		return false;
	}

	//---------------------------------------------------------------------------
	public override bool CanBeAssignedTo (Part part)
	{
		if (part.IsCargoContainer) {
			if (part.IsCrane || part.HasThievingMonkey) {
				if (part.CargoContainer.HasFreeSlot ()) {
					// Returns true on the first cargo that is loose or held by a part other than
					// this one, meaning something could be moved into it. Cargo already in this
					// container does not count.
					for (int i = 0; i < MissionManager.CargoInWorld.Count; i++) {
						if(MissionManager.CargoInWorld[i].Cargo.cargoContainer == null)
							return true;
						else{
							if(MissionManager.CargoInWorld[i].Cargo.cargoContainer.Part != part)
								return true;
						}
					}
				}
			}
		}
		return false;
	}

	//---------------------------------------------------------------------------
	public override void AssignTo (Part part)
	{
		base.AssignTo (part);

		// The slot is chosen before the cargo, and ShowMissionBubble later anchors the bubble to
		// it.
		targetCargoSlotIndex = part.CargoContainer.GetRandomFreeSlotIndex ();

		Part cargoPart = GetRandomCargoOnVehicle ();
		if (cargoPart == null) {
			Debug.LogError("Mission can't be completed. Target cargo of LoadCargoMission is null!!!! This should not be possible, investigate!");
		} else {
			targetCargoName = cargoPart.GameObject.name;	
		}

		GameEventManager.onAddedCargoToSlot += HandleAddedCargoToSlotEvent;
		isListening = true;
	}

	//---------------------------------------------------------------------------
	protected override bool CanBeCompleted ()
	{	
		// Matches by name, so any cargo object with the same name counts as the target still
		// existing.
		bool cargoFound = false;
		for (int i = 0; i < MissionManager.CargoInWorld.Count; i++) {
			if(MissionManager.CargoInWorld[i].GameObject.name == targetCargoName)
			{
				cargoFound = true;
				break;
			}
		}

		bool cargoContainerFound = false;
		for (int i = 0; i < MissionManager.VehiclesInworld.Count; i++) {
			if(MissionManager.VehiclesInworld[i].IsCargoContainer)
			{
				cargoContainerFound = true;
				break;
			}
		}

		
		return cargoFound && cargoContainerFound;
	}

	//---------------------------------------------------------------------------
	Part GetRandomCargoOnVehicle()
	{
		List<Part> cargoOnVehicle = new List<Part>();
		CargoContainer cargoContainer;
		for (int i = 0; i < MissionManager.CargoInWorld.Count; i++) {
			cargoContainer = MissionManager.CargoInWorld[i].Cargo.cargoContainer;
			if(cargoContainer != null)
				if(cargoContainer.Part.IsVehicle)
					cargoOnVehicle.Add(MissionManager.CargoInWorld[i]);
		}
		
		if (cargoOnVehicle.Count > 0) {
			// Random.Range with int bounds excludes the upper bound. For example, 3 candidates
			// give index 0, 1 or 2.
			int index = UnityEngine.Random.Range (0, cargoOnVehicle.Count);
			return cargoOnVehicle [index];
		}
		return null;
	}

	//---------------------------------------------------------------------------
	public void HandleAddedCargoToSlotEvent(Part cargo, CargoContainer container, int slotIndex)
	{
		Debug.Log ("HandleAddedCargoToSlotEvent "+missionTarget.name);

		if (container.Part == missionTarget) {
			Debug.Log("target slot "+targetCargoSlotIndex+" taget cargo "+targetCargoName);
			// Both slot and name must match. The right cargo placed in another slot of the same
			// container does not complete the mission.
			if(slotIndex == targetCargoSlotIndex && cargo.GameObject.name == targetCargoName){

				Debug.Log("Mission complete!");
				GameEventManager.onAddedCargoToSlot -= HandleAddedCargoToSlotEvent;
				OnMissionComplete();
				
				// Joy effect is attached to monkey instead to cargo if vehicle has thieving monkey
				if(!missionTarget.HasThievingMonkey)
				{
					JoyEffect.StartJoyEffect(cargo.Transform, JoyEffect.Type.special);
				} else {
					JoyEffect.StartJoyEffect(missionTarget.ThievingMonkey.monkeyHead, JoyEffect.Type.special);
				}
			}
		}
	}

	//---------------------------------------------------------------------------
	public override void ShowMissionBubble(bool show)
	{
		if (bubble == null && show) {
			Transform bubbleTransform;
			// The bubble sits above the monkey's head when there is one, otherwise above the
			// chosen slot. In both cases it is parented to the target's transform.
			if (missionTarget.HasThievingMonkey)
				bubbleTransform = missionTarget.ThievingMonkey.monkeyHead;
			else
				bubbleTransform = missionTarget.CargoContainer.GetCargoSlot(targetCargoSlotIndex);

			bubble = MissionBubble.Create (bubbleTransform.position + Vector3.up);
			bubble.transform.parent = missionTarget.Transform;

			// The prefab differs by whether there is a monkey, but both are expected to contain a
			// child named Cargo that receives the icon.
			string bubblePath = missionTarget.HasThievingMonkey ? "GUI/SpeachBubble/BubbleContent/BubbleContentCargo" : "GUI/SpeachBubble/BubbleContent/BubbleContentCargoToSlot"; 
			GameObject bubbleContent = GameObject.Instantiate(UnityEngine.Resources.Load(bubblePath)) as GameObject;
			Transform cargo = bubbleContent.transform.GetChildByName("Cargo");
			cargo.GetComponent<UnityEngine.UI.Image>().sprite = UnityEngine.Resources.Load<Sprite>("GUI/TrainIcons/"+targetCargoName);
			bubble.SetContent (bubbleContent);
		} else if (bubble != null) {
			bubble.Show (show);
		}
	}

	//---------------------------------------------------------------------------
	public override string ToString ()
	{
		return "LoadCargoMission";
	}
	
	//-------------------------------------------------------------------------------------
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		GameEventManager.onAddedCargoToSlot -= HandleAddedCargoToSlotEvent;
	}
}
