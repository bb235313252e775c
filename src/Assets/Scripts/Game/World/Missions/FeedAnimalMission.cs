/*
 * Runs a mission in which a chosen animal must be fed hay. It is available while any hay cargo
 * exists in the world. It listens for hay being picked up, to show the hay bubble again, and for
 * the target animal being fed, which completes it. isListening records whether both handlers are
 * still subscribed, so OnDestroy removes them only in that case.
 */
using UnityEngine;

public class FeedAnimalMission : Mission {

	//---------------------------------------------------------------------------
	public FeedAnimalMission()
	{
	}

	//---------------------------------------------------------------------------
	public override bool PreconditionsExist ()
	{
		// True as soon as any cargo in the world is hay. CanBeCompleted reuses this check, so once
		// the last hay is gone, CheckMissionValidity aborts the mission.
		for (int i = 0; i < MissionManager.CargoInWorld.Count; i++) {
			if(MissionManager.CargoInWorld[i].Cargo.consumableItemType == ConsumableItemType.Hay)
				return true;
		}
		return false;
	}

	//---------------------------------------------------------------------------
	public override bool CanBeAssignedTo (Part part)
	{
		// Unlike the train ride mission, an animal already seated inside a vehicle still qualifies
		// here.
		if (part.IsAnimal) {
			if (part != Part.currentSelectedPart)
				return true;
		}
		return false;
	}

	//---------------------------------------------------------------------------
	public override void AssignTo (Part part)
	{
		base.AssignTo (part);

		GameEventManager.onFedAnimal += HandleFedAnimalEvent;
		GameEventManager.onPickedUpConsumableItemEvent += HandlePickedUpConsumableItemEvent;
		isListening = true;
	}

	//---------------------------------------------------------------------------
	protected override bool CanBeCompleted ()
	{
		return PreconditionsExist ();
	}

	//---------------------------------------------------------------------------
	public void HandlePickedUpConsumableItemEvent(ConsumableItemType itemType)
	{
		if (itemType == ConsumableItemType.Hay) {
			// Picking up hay re-shows the bubble only while the target is in focus.
			if (missionTarget.IsInFocus) {
				bubble.Show (true);
			}		
		}
	}

	//---------------------------------------------------------------------------
	public void HandleFedAnimalEvent(Part animal)
	{
		// Feeding any other animal is ignored, and the mission stays active.
		if (animal == missionTarget) 
		{
			GameEventManager.onFedAnimal -= HandleFedAnimalEvent;
			GameEventManager.onPickedUpConsumableItemEvent -= HandlePickedUpConsumableItemEvent;
			isListening = false;
			bool updateSatisfaction = true;
			missionTarget.Character.ExpressJoy(true, updateSatisfaction);
			OnMissionComplete ();
		}
	}

	//---------------------------------------------------------------------------
	public override void ShowMissionBubble(bool show)
	{
		if (bubble == null && show) {
			bubble = MissionBubble.Create (missionTarget.Transform.position + Vector3.up);
			bubble.transform.parent = missionTarget.Transform;
			GameObject bubbleContent = GameObject.Instantiate(UnityEngine.Resources.Load("GUI/SpeachBubble/BubbleContent/BubbleContentHay")) as GameObject;
			bubble.SetContent (bubbleContent);
		} else if (bubble != null) {
			bubble.Show (show);
		}
	}

	//---------------------------------------------------------------------------
	public override string ToString ()
	{
		return "FeedAnimalMission";
	}
	
	//-------------------------------------------------------------------------------------
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		if (isListening) {
			GameEventManager.onFedAnimal -= HandleFedAnimalEvent;
			GameEventManager.onPickedUpConsumableItemEvent -= HandlePickedUpConsumableItemEvent;
		}
	}

}
