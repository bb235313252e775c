/*
 * One instance is kept statically. Listeners subscribe to that instance's events, and game code
 * calls the static Throw methods. Those events go away with the instance; the gift-open event is
 * the one exception.
 */
using UnityEngine;

/// <summary>
/// The tutorial's event hub, added beside the Tutorial when the tutorial world is loaded.
/// The static Throw methods do nothing when no tutorial is running.
/// </summary>
public class TutorialEventManager : MonoBehaviour
{
	public delegate void VoidHandler();
	public delegate void BoolHandler(bool value);
	public delegate void PartHandler(Part part);
	public delegate void VehicleHandler(Vehicle train);
	public delegate void VehicleDockingSpotVehicleHandler(VehicleDockingSpot spot, Vehicle train);
	public delegate void GameStateHandler(GameState oldGameState, GameState newGameState);
	public delegate void AddedCargoToSlotHandler(Part cargo, CargoContainer container, int slotIndex);

	static TutorialEventManager instance;

	public static TutorialEventManager Instance
	{
		get { return instance; }
	}

	public event PartHandler onClickedPartEvent;
	public event PartHandler onClickedTouchReactorEvent;
	public event PartHandler onTrainStoppedAtDockingSpotEvent;
	public event PartHandler onPutDownCharacterEvent;
	public event VoidHandler onDetectedObstacleEvent;
	public event VoidHandler onTrainDetectedDockingSpotEvent;
	public event VoidHandler onStartedTrainEvent;
	public event VoidHandler onPickedUpCharacterEvent;
	public event VoidHandler onGiftAppearEvent;
	public event VoidHandler onReceivedDiplomaEvent;
	public event VoidHandler onCranePickedUpCargoEvent;
	public event VoidHandler onTutorialEndedEvent;
	public event BoolHandler onPlacedTrackEvent;
	public event VehicleHandler onTrainStarting;
	public event VehicleHandler onTrainStopping;
	public event VehicleDockingSpotVehicleHandler onTrainLeavesVehicleDockingSpot;
	public event GameStateHandler onWillSwitchGameStateEvent;
	public event GameStateHandler onSwitchedGameStateEvent;
	public event AddedCargoToSlotHandler onAddedCargoToSlot;
	/// <summary>
	/// This event is static, unlike the others: its subscriptions outlive any instance, and it is
	/// raised whether or not a tutorial runs.
	/// </summary>
	public static event VoidHandler onGiftOpenEvent;

	void Awake()
	{
		// A later instance replaces an earlier one; only the latest one raises events.
		instance = this;
	}

	void OnDestroy()
	{
		// This guard keeps the destruction of an older instance from clearing a newer one that has
		// already taken the slot.
		if (instance == this)
		{
			instance = null;
		}
	}

	public static void ThrowClickedPartEvent(Part part)
	{
		// Checking the event for null avoids a NullReferenceException when nothing is subscribed;
		// every Throw below makes the same checks in some form.
		if (instance != null && instance.onClickedPartEvent != null) instance.onClickedPartEvent(part);
	}

	public static void ThrowClickedTouchReactorEvent(Part part)
	{
		if (instance != null && instance.onClickedTouchReactorEvent != null) instance.onClickedTouchReactorEvent(part);
	}

	public static void ThrowTrainStoppedAtDockingSpotEvent(Part station)
	{
		if (instance != null && instance.onTrainStoppedAtDockingSpotEvent != null) instance.onTrainStoppedAtDockingSpotEvent(station);
	}

	public static void ThrowPutDownCharacterEvent(Part part)
	{
		// CharacterMover.OnDrop raises this with the container, and only when that container
		// accepted the character.
		if (instance != null && instance.onPutDownCharacterEvent != null) instance.onPutDownCharacterEvent(part);
	}

	public static void ThrowDetectedObstacleEvent()
	{
		if (instance != null && instance.onDetectedObstacleEvent != null) instance.onDetectedObstacleEvent();
	}

	public static void ThrowTrainDetectedDockingSpotEvent()
	{
		if (instance != null && instance.onTrainDetectedDockingSpotEvent != null) instance.onTrainDetectedDockingSpotEvent();
	}

	public static void ThrowPickedUpCharacterEvent()
	{
		// CharacterMover.OnPickUp raises this on every pick-up, whether the character was seated
		// or not.
		if (instance != null && instance.onPickedUpCharacterEvent != null) instance.onPickedUpCharacterEvent();
	}

	public static void ThrowGiftAppearEvent()
	{
		// Gift.GiveGift raises this last, after any part has been given and the profile saved.
		if (instance != null && instance.onGiftAppearEvent != null) instance.onGiftAppearEvent();
	}

	public static void ThrowGiftOpenEvent()
	{
		// Gift.Open raises this for every gift opened, with or without a tutorial instance.
		if (onGiftOpenEvent != null) onGiftOpenEvent();
	}

	public static void ThrowReceivedDiplomaEvent()
	{
		// Gift.Open raises this after the open event, and only for a gift given without part data.
		if (instance != null && instance.onReceivedDiplomaEvent != null) instance.onReceivedDiplomaEvent();
	}

	public static void ThrowCranePickedUpCargoEvent()
	{
		if (instance != null && instance.onCranePickedUpCargoEvent != null) instance.onCranePickedUpCargoEvent();
	}

	public static void ThrowTutorialEndedEvent()
	{
		if (instance != null && instance.onTutorialEndedEvent != null) instance.onTutorialEndedEvent();
	}

	public static void ThrowPlacedTrackEvent(bool isCorrectlyPlaced)
	{
		if (instance != null && instance.onPlacedTrackEvent != null) instance.onPlacedTrackEvent(isCorrectlyPlaced);
	}

	public static void ThrowTrainStartingEvent(Vehicle train)
	{
		// One start raises two events: first the typed one with the train, then the one without
		// arguments.
		if (instance == null) return;
		if (instance.onTrainStarting != null) instance.onTrainStarting(train);
		if (instance.onStartedTrainEvent != null) instance.onStartedTrainEvent();
	}

	public static void ThrowTrainStoppingEvent(Vehicle train)
	{
		if (instance != null && instance.onTrainStopping != null) instance.onTrainStopping(train);
	}

	public static void ThrowTrainLeavesVehicleDockingSpotEvent(VehicleDockingSpot spot, Vehicle train)
	{
		if (instance != null && instance.onTrainLeavesVehicleDockingSpot != null) instance.onTrainLeavesVehicleDockingSpot(spot, train);
	}

	public static void ThrowWillSwitchGameStateEvent(GameState oldGameState, GameState newGameState)
	{
		if (instance != null && instance.onWillSwitchGameStateEvent != null) instance.onWillSwitchGameStateEvent(oldGameState, newGameState);
	}

	public static void ThrowSwitchedGameStateEvent(GameState oldGameState, GameState newGameState)
	{
		if (instance != null && instance.onSwitchedGameStateEvent != null) instance.onSwitchedGameStateEvent(oldGameState, newGameState);
	}

	public static void ThrowAddedCargoToSlotEvent(Part cargo, CargoContainer container, int slotIndex)
	{
		if (instance != null && instance.onAddedCargoToSlot != null) instance.onAddedCargoToSlot(cargo, container, slotIndex);
	}
}
