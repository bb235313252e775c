/*
 * Each static event here pairs with a static Throw method that calls its handlers synchronously on
 * the caller's thread, in the order they were added, and returns after the last one. Nothing is
 * queued or stored, so a handler added after a Throw never sees that event.
 * GameController.SwitchGameState is one thrower: it changes currentGameState first and then throws
 * the switched event, so handlers that read CurrentGameState already see the new state.
 */
using UnityEngine;

/// <summary>
/// The game's event hub: parts, missions, menus and cameras throw events here and listen to each other.
/// </summary>
public static class GameEventManager
{
	public delegate void SwitchedGameStateHandler(GameState oldState, GameState newState);
	public delegate void SwitchedPlayCameraStateHandler(CameraState oldState, CameraState newState);
	public delegate void UserProfileHandler(UserProfile profile);
	public delegate void MissionHandler(Mission mission);
	public delegate void PartHandler(Part part);
	public delegate void VehicleHandler(Vehicle train);
	public delegate void VehicleDockingSpotHandler(VehicleDockingSpot spot);
	public delegate void VehicleDockingSpotVehicleHandler(VehicleDockingSpot spot, Vehicle train);
	public delegate void AddedCargoToSlotHandler(Part cargo, CargoContainer container, int slotIndex);
	public delegate void AddedCharacterToMovingVehicleHandler(Character character, Vehicle vehicle);
	public delegate void ConsumableItemTypeHandler(ConsumableItemType itemType);
	public delegate void ReceiveJoyHandler(JoyEffect.Type joyType, int nrStars);
	public delegate void JoyRewardHandler(JoyReward joyReward);
	/// <summary>
	/// The argument order here is new view, then old view. The two state handlers above take old,
	/// then new.
	/// </summary>
	public delegate void CameraViewHandler(CameraView newView, CameraView oldView);
	public delegate void CameraHandler(Camera newMainCamera);
	public delegate void Character2DAnimationHandler(Character2D.AnimationType animationType);
	public delegate void Character2DSpeechBubbleHandler(string bubbleContentName, float duration);
	public delegate void PartNameHandler(string partName);

	/// <summary>
	/// A static event keeps each subscriber's target object referenced until that subscriber
	/// removes its handler with -=. A destroyed Unity object that never removes its handler is
	/// still called.
	/// </summary>
	public static event SwitchedGameStateHandler onSwitchedGameStateEvent;
	public static event SwitchedPlayCameraStateHandler onSwitchedPlayCameraStateEvent;
	public static event UserProfileHandler onSavedProfile;
	public static event UserProfileHandler onDeletedUserProfileEvent;
	public static event MissionHandler onMissionComplete;
	public static event PartHandler onFedAnimal;
	public static event VehicleHandler onTrainStarting;
	public static event VehicleHandler onTrainStopping;
	public static event VehicleDockingSpotHandler onVehicleDockingSpotReleaseVehicle;
	public static event VehicleDockingSpotVehicleHandler onTrainLeavesVehicleDockingSpot;
	public static event VehicleDockingSpotVehicleHandler onTrainStopsAtVehicleDockingSpot;
	public static event AddedCargoToSlotHandler onAddedCargoToSlot;
	public static event AddedCharacterToMovingVehicleHandler onAddedCharacterToMovingVehicleEvent;
	public static event ConsumableItemTypeHandler onPickedUpConsumableItemEvent;
	public static event ReceiveJoyHandler onReceiveJoy;
	public static event JoyRewardHandler onWasRewardedJoy;
	public static event CameraViewHandler onSetNewCameraViewEvent;
	public static event CameraHandler onSwitchedMainCameraEvent;
	public static event Character2DAnimationHandler onPlayCharacter2DAnimationEvent;
	public static event Character2DSpeechBubbleHandler onCharacter2DShowSpeechBubbleEvent;
	public static event PartNameHandler onDestroyedPartEvent;

	//---- Game state ----

	public static void ThrowSwitchedGameStateEvent(GameState oldState, GameState newState)
	{
		// The null check is needed because an event with no handlers is null, and invoking it
		// would throw a NullReferenceException. If a handler throws, the remaining handlers are
		// skipped and the exception reaches the thrower. In SwitchGameState that also skips the
		// tutorial's switched event, while the state has already changed.
		if (onSwitchedGameStateEvent != null) onSwitchedGameStateEvent(oldState, newState);
	}

	public static void ThrowSwitchedPlayCameraStateEvent(CameraState oldState, CameraState newState)
	{
		// The states arrive old, then new. Unlike SwitchGameState, which throws only on a real
		// change, this method does not check that they differ.
		if (onSwitchedPlayCameraStateEvent != null) onSwitchedPlayCameraStateEvent(oldState, newState);
	}

	public static void ThrowSetNewCameraViewEvent(CameraView newView, CameraView oldView)
	{
		if (onSetNewCameraViewEvent != null) onSetNewCameraViewEvent(newView, oldView);
	}

	public static void ThrowSwitchedMainCameraEvent(Camera newMainCamera)
	{
		if (onSwitchedMainCameraEvent != null) onSwitchedMainCameraEvent(newMainCamera);
	}

	//---- Profiles ----

	public static void ThrowSavedProfileEvent(UserProfile profile)
	{
		if (onSavedProfile != null) onSavedProfile(profile);
	}

	public static void ThrowDeletedUserProfileEvent(UserProfile profile)
	{
		if (onDeletedUserProfileEvent != null) onDeletedUserProfileEvent(profile);
	}

	//---- Parts ----

	public static void ThrowDestroyedPartEvent(string partName)
	{
		// Listeners get only the part's name, not the Part itself.
		if (onDestroyedPartEvent != null) onDestroyedPartEvent(partName);
	}

	public static void ThrowFedAnimalEvent(Part animal)
	{
		if (onFedAnimal != null) onFedAnimal(animal);
	}

	public static void ThrowPickedUpConsumableItemEvent(ConsumableItemType itemType)
	{
		if (onPickedUpConsumableItemEvent != null) onPickedUpConsumableItemEvent(itemType);
	}

	/// <summary>
	/// slotIndex is passed on as given, with no range check against the container here.
	/// </summary>
	public static void ThrowAddedCargoToSlotEvent(Part cargo, CargoContainer container, int slotIndex)
	{
		if (onAddedCargoToSlot != null) onAddedCargoToSlot(cargo, container, slotIndex);
	}

	public static void ThrowAddedCharacterToMovingVehicleEvent(Character character, Vehicle vehicle)
	{
		if (onAddedCharacterToMovingVehicleEvent != null) onAddedCharacterToMovingVehicleEvent(character, vehicle);
	}

	//---- Trains ----

	public static void ThrowTrainStartingEvent(Vehicle train)
	{
		if (onTrainStarting != null) onTrainStarting(train);
	}

	public static void ThrowTrainStoppingEvent(Vehicle train)
	{
		if (onTrainStopping != null) onTrainStopping(train);
	}

	/// <summary>
	/// Raises onTrainStopsAtVehicleDockingSpot with the spot first and the train second, the same
	/// order as the leaving event below.
	/// </summary>
	public static void ThrowTrainStopsAtVehileDockingSpotEvent(VehicleDockingSpot spot, Vehicle train)
	{
		if (onTrainStopsAtVehicleDockingSpot != null) onTrainStopsAtVehicleDockingSpot(spot, train);
	}

	public static void ThrowTrainLeavesVehicleDockingSpotEvent(VehicleDockingSpot spot, Vehicle train)
	{
		if (onTrainLeavesVehicleDockingSpot != null) onTrainLeavesVehicleDockingSpot(spot, train);
	}

	/// <summary>
	/// Unlike the stop and leave events, this one passes no Vehicle.
	/// </summary>
	public static void ThrowVehicleDockingSpotReleaseVehicleEvent(VehicleDockingSpot spot)
	{
		if (onVehicleDockingSpotReleaseVehicle != null) onVehicleDockingSpotReleaseVehicle(spot);
	}

	//---- Missions and joy ----

	public static void ThrowMissionCompleteEvent(Mission mission)
	{
		if (onMissionComplete != null) onMissionComplete(mission);
	}

	/// <summary>
	/// Raises onReceiveJoy. nrStars is passed through unchecked, so a zero or negative count
	/// reaches the handlers as given.
	/// </summary>
	public static void ThrowRecieveJoyEvent(JoyEffect.Type joyType, int nrStars)
	{
		if (onReceiveJoy != null) onReceiveJoy(joyType, nrStars);
	}

	public static void ThrowWasRewardedJoyEvent(JoyReward joyReward)
	{
		if (onWasRewardedJoy != null) onWasRewardedJoy(joyReward);
	}

	//---- Character 2D ----

	public static void ThrowOnPlayCharacter2DAnimationEvent(Character2D.AnimationType animationType)
	{
		if (onPlayCharacter2DAnimationEvent != null) onPlayCharacter2DAnimationEvent(animationType);
	}

	public static void ThrowCharacter2DShowSpeechBubbleEvent(string bubbleContentName, float duration)
	{
		// duration is forwarded as given, and the handlers decide what a zero or negative value
		// means.
		if (onCharacter2DShowSpeechBubbleEvent != null) onCharacter2DShowSpeechBubbleEvent(bubbleContentName, duration);
	}
}
