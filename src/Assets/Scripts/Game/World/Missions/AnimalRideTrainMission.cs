/*
 * Runs a mission in which a chosen animal must ride a train wagon. PreconditionsExist and
 * CanBeCompleted check that some vehicle can hold animals, CanBeAssignedTo picks an animal that is
 * not already riding, and AssignTo subscribes to two game events. The mission completes in either
 * of two cases: the target is added to a moving vehicle, or a train starts while the target sits
 * in a vehicle of that train's set. Both handlers are removed before completing, and the bubble
 * above the animal shows the wagon icon for its species.
 */
using UnityEngine;


public class AnimalRideTrainMission : Mission {

	//---------------------------------------------------------------------------
	public AnimalRideTrainMission()
	{
	}

	//---------------------------------------------------------------------------
	public override bool PreconditionsExist ()
	{
		// containerFound means some vehicle can hold animals. cargoContainerFound means at least
		// one such vehicle is not blocked by cargo, either because it is not a cargo container or
		// because it carries no cargo.
		bool containerFound = false;
		bool cargoContainerFound = false;

		for (int i = 0; i < MissionManager.VehiclesInworld.Count; i++) {
			if(MissionManager.VehiclesInworld[i].IsCharacterContainer && MissionManager.VehiclesInworld[i].CharacterContainer.CanContainAnimals)
			{
				containerFound = true;
				if(MissionManager.VehiclesInworld[i].IsCargoContainer)
				{
					if(!MissionManager.VehiclesInworld[i].CargoContainer.HasCargo())
						cargoContainerFound = true;
				} else {
					cargoContainerFound = true;
				}
			}
		}

		// If every animal-capable vehicle is a cargo container that is already loaded, a crane is
		// needed to clear it, so the result depends on cranes. For example, one loaded cattle
		// wagon and zero cranes gives false. Otherwise the result is simply whether any
		// animal-capable vehicle exists.
		if (containerFound && !cargoContainerFound)
			if (MissionManager.CranesInWorld.Count > 0)
				return true;
			else
				return false;
		else
			return containerFound;  
	}

	//---------------------------------------------------------------------------
	public override bool CanBeAssignedTo (Part part)
	{
		// Only animals qualify, never the currently selected part, and only when the animal is not
		// already seated in a vehicle's character container.
		if (part.IsAnimal) {
			if (part != Part.currentSelectedPart)
				if (part.Character.Slot == null || !part.Character.Slot.CharacterContainer.Part.IsVehicle)
					return true;
		}
		return false;
	}

	//---------------------------------------------------------------------------
	protected override bool CanBeCompleted ()
	{
		// Rechecked through CheckMissionValidity, so the mission is aborted once no suitable wagon
		// remains.
		return PreconditionsExist ();
	}

	//---------------------------------------------------------------------------
	public override void AssignTo (Part part)
	{
		base.AssignTo (part);

		GameEventManager.onTrainStarting += HandleTrainStartingEvent;
		GameEventManager.onAddedCharacterToMovingVehicleEvent += HandleAddedCharacterToMovingVehicleEvent;
		isListening = true;
	}

	//---------------------------------------------------------------------------
	public void HandleAddedCharacterToMovingVehicleEvent(Character character, Vehicle vehicle)
	{
		// Unsubscribing first stops either handler from completing the mission a second time.
		if (missionTarget.Character == character) 
		{
			UnsubscribeEvents();
			this.missionTarget.Character.ExpressJoy(true, true);
			OnMissionComplete ();
		}
	}

	//---------------------------------------------------------------------------
	public void HandleTrainStartingEvent(Vehicle train)
	{
		// Counts only when the target sits in a container whose part is a vehicle in the same
		// train set as the starting train.
		if (missionTarget.Character.Slot != null)
		{
			Part vehicle = missionTarget.Character.Slot.CharacterContainer.Part;
			if (vehicle.IsVehicle)
			{
				if (TrainSetManager.ArePartOfSameSet (vehicle, train.Part)){
					UnsubscribeEvents();
					this.missionTarget.Character.ExpressJoy (true, true);
					OnMissionComplete ();
				}
			}
		}
	}

	//---------------------------------------------------------------------------
	public override void ShowMissionBubble(bool show)
	{
		// The bubble is created on the first show request and parented to the animal so it follows
		// it. Later calls only toggle its visibility.
		if (bubble == null && show) {
			bubble = MissionBubble.Create (missionTarget.Transform.position + Vector3.up);
			bubble.transform.parent = missionTarget.Transform;
			bubble.SetContent (LoadBubbleContent ());
		} else if (bubble != null) {
			bubble.Show (show);
		}
	}

	//---------------------------------------------------------------------------
	GameObject LoadBubbleContent()
	{
		// Animal types without a case get null content.
		switch(missionTarget.Character.animalType)
		{
		case AnimalAudioManager.AnimalType.Cow:
			return GameObject.Instantiate(UnityEngine.Resources.Load("GUI/SpeachBubble/BubbleContent/BubbleContentWagonCattle")) as GameObject;
		case AnimalAudioManager.AnimalType.Giraffe:
			return GameObject.Instantiate(UnityEngine.Resources.Load("GUI/SpeachBubble/BubbleContent/BubbleContentWagonGiraff")) as GameObject;
		case AnimalAudioManager.AnimalType.Horse:
			return GameObject.Instantiate(UnityEngine.Resources.Load("GUI/SpeachBubble/BubbleContent/BubbleContentWagonHorse")) as GameObject;
		case AnimalAudioManager.AnimalType.Zebra:
			return GameObject.Instantiate(UnityEngine.Resources.Load("GUI/SpeachBubble/BubbleContent/BubbleContentWagonZebra")) as GameObject;
		}
		return null;
	}

	//---------------------------------------------
	void UnsubscribeEvents()
	{
		GameEventManager.onTrainStarting -= HandleTrainStartingEvent;
		GameEventManager.onAddedCharacterToMovingVehicleEvent -= HandleAddedCharacterToMovingVehicleEvent;
	}

	//---------------------------------------------------------------------------
	public override string ToString ()
	{
		return "AnimalRideTrainMission";
	}

	//---------------------------------------------------------------------------
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		UnsubscribeEvents ();
	}
}
