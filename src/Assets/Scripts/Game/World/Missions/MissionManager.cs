/*
 * Runs the game's mission system as a single scene-wide manager. Parts register themselves in
 * per-kind world lists and offer themselves as targets, and a coroutine repeatedly pairs a pooled
 * mission with a queued target. The mission pool is a queue of mission components built in random
 * order and refilled only when empty. Each attempt dequeues one mission and either assigns it to
 * the first target it accepts or destroys it. The coroutine runs in play mode outside the tutorial
 * and is stopped on leaving play mode or on scene exit. Unregistering a world part rechecks every
 * active mission's validity, except after OnExitScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//-------------------------------------------------------------
public class MissionManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy. The static register and unregister methods check it
	/// for null, but the list properties and AddPartToMissionTargetQueue dereference it directly
	/// and need a live manager.
	/// </summary>
	private static MissionManager instance;

	/// <summary>
	/// Parent transform for every pooled mission object, created in Start.
	/// </summary>
	private Transform missionGroup;
	/// <summary>
	/// Missions that have been given a target and are still tracked; TryStartNewMission keeps its
	/// size under maxNrofMissions, and RemoveFromCurrentMissions takes entries out.
	/// </summary>
	private List<Mission> currentMissions;
	/// <summary>
	/// Unassigned missions waiting to be tried, refilled in one batch by FillMissionPool only once
	/// it runs empty.
	/// </summary>
	private Queue<Mission> missionQueue;
	/// <summary>
	/// Parts offered as targets; TryStartNewMission rotates through it, putting back parts a
	/// mission rejects and dropping null entries.
	/// </summary>
	private Queue<Part> missionTargetQueue;

	// Missions can only collect targets of these types (objects registered by at start of game by each mission target part)
	private List<Part> vehiclesInWorld;
	private List<Part> locationsInWorld;
	private List<Part> charactersInWorld;
	private List<Part> cargoInWorld;
	private List<Part> cranesInWorld;
	
	/// <summary>
	/// Handle of the running StartMissionRoutine; null means no loop is running, which
	/// HandleOnSwitchedGameStateEvent checks before starting one.
	/// </summary>
	private Coroutine startMissionRoutine;

	/// <summary>
	/// Set by OnExitScene so that parts unregistering during scene teardown neither change the
	/// lists nor trigger validity checks.
	/// </summary>
	private bool ignoreUnregistrations;
	
	// Mission settings
	private int maxNrofMissions = 3;
	/// <summary>
	/// Per-type counts that size the pool; FillMissionPool also adds them up into the random-number
	/// bands for each mission type.
	/// </summary>
	private int nrofLoadCargoMissions = 5;
	private int nrofCargoRideTrainMissions = 3;
	private int nrofAnimalRideTrainMissions = 3;
	private int nrofFeedAnimalMissions = 5;
	private int nrofTravelToLocationMissions = 7;
		
	//---------------------------------------------------------------------------
	private void Awake ()
	{
		// Collections are created in Awake so they exist before any Start method registers parts.
		instance = this;
		currentMissions = new List<Mission> ();
		missionQueue = new Queue<Mission>();
		missionTargetQueue = new Queue<Part>();
		locationsInWorld = new List<Part>();
		vehiclesInWorld = new List<Part>();
		charactersInWorld = new List<Part>();
		cargoInWorld = new List<Part>();
		cranesInWorld = new List<Part>();
	}
	
	//---------------------------------------------------------------------------
	private void Start ()
	{
		GameObject missionGO = new GameObject("Missions");
		missionGroup = missionGO.transform;
		missionGroup.SetParent(transform);

		GameEventManager.onSwitchedGameStateEvent += HandleOnSwitchedGameStateEvent;
		// Starts the mission loop at once only when the scene opens in play mode outside the
		// tutorial; otherwise the state-switch handler starts it later.
		if(GameController.InPlayMode && !Tutorial.TutorialInProgress)
			startMissionRoutine = StartCoroutine (StartMissionRoutine ());
	}

	//---------------------------------------------------------------------------
	public void OnExitScene()
	{
		// Stops the loop and freezes registry updates before the scene's parts are torn down.
		if(startMissionRoutine != null)
			StopCoroutine (startMissionRoutine);
		ignoreUnregistrations = true;
	}

	//---------------------------------------------------------------------------
	private void FillMissionPool()
	{
		// Refills only an empty pool, so missions left from an earlier batch are used first.
		if(missionQueue.Count == 0)
		{
			int maxLoadCargo = nrofLoadCargoMissions;
			// Cumulative upper bounds: with the default counts they are 5, 8, 11 and 18, so 0–4
			// gives LoadCargo, 5–7 CargoRideTrain, 8–10 AnimalRideTrain, 11–17 TravelToLocation,
			// and 18 or more falls to FeedAnimal in the final else.
			int maxRideTrain = maxLoadCargo + nrofCargoRideTrainMissions;
			int maxRideAnimalTrain = maxRideTrain + nrofAnimalRideTrainMissions;
			int maxTravelToLocation = maxRideAnimalTrain + nrofTravelToLocationMissions;

			int randNum;
			
			int totalNrofMissions = GetTotalNrofMissions();
			// The pool is sized to the total, 23 with the defaults, and each number it returns
			// picks a mission type by the bands above.
			RandomPool pool = new RandomPool(totalNrofMissions);

			Mission mission;
			GameObject gameObject;
			for (int i = 0; i < totalNrofMissions; i++) {
				randNum = pool.GetRandomNumber();
				// Each mission lives on its own GameObject under missionGroup, named by the
				// mission's ToString, so destroying that object discards the mission.
				gameObject = new GameObject();
				gameObject.transform.SetParent(missionGroup);
				if(randNum < maxLoadCargo)
				{
					mission = gameObject.AddComponent<LoadCargoMission>();
				} else if(randNum < maxRideTrain) {
					mission = gameObject.AddComponent<CargoRideTrainMission>();
				} else if(randNum < maxRideAnimalTrain) {
					mission = gameObject.AddComponent<AnimalRideTrainMission>();
				} else if(randNum < maxTravelToLocation) {
					mission = gameObject.AddComponent<TravelToLocationMission>();
				} else {
					mission = gameObject.AddComponent<FeedAnimalMission>();
				}		
				gameObject.name = mission.ToString();
				missionQueue.Enqueue(mission);
			}
		}
	}

	//---------------------------------------------------------------------------
	private int GetTotalNrofMissions()
	{
		// Sum of all five per-type counts; FeedAnimal has no explicit bound in FillMissionPool and
		// takes the range above the TravelToLocation bound.
		return nrofLoadCargoMissions + nrofAnimalRideTrainMissions + nrofFeedAnimalMissions + nrofCargoRideTrainMissions + nrofTravelToLocationMissions;
	}

	//---------------------------------------------------------------------------
	public void HandleOnSwitchedGameStateEvent (GameState oldGameState, GameState newGameState)
	{
		// Entering play mode first revalidates missions that may have lost their targets while out
		// of play mode, then starts the loop unless it is already running.
		if (newGameState == GameState.PlayMode && !Tutorial.TutorialInProgress) {
			CheckForInvalidMissions ();

			if (startMissionRoutine == null)
				startMissionRoutine = StartCoroutine (StartMissionRoutine ());
		} else if (oldGameState == GameState.PlayMode && startMissionRoutine != null) {
			// Leaving play mode stops the loop and clears the handle, so the next entry into play
			// mode can start it again.
			StopCoroutine (startMissionRoutine);
			startMissionRoutine = null;
		}
	}

	//---------------------------------------------------------------------------
	public static void AddPartToMissionTargetQueue(Part part)
	{
		// Parts that already have a mission or are already queued are ignored, so the queue holds
		// each part at most once.
		if (!part.HasMission && !instance.missionTargetQueue.Contains (part)) {
			instance.missionTargetQueue.Enqueue (part);
		}
	}

	//---------------------------------------------------------------------------
	IEnumerator StartMissionRoutine ()
	{
		while (true) {
			TryStartNewMission ();
			// With no active mission the loop retries every frame until one starts; otherwise it
			// waits a random 10 to 30 seconds between attempts.
			if (GameController.InPlayMode && currentMissions.Count == 0) {
				yield return null;
			} else {
				yield return new WaitForSeconds (Random.Range (10f, 30f));	
			}
		}
	}

	//---------------------------------------------------------------------------
	public bool TryStartNewMission ()
	{
		// Once maxNrofMissions missions are active, or outside play mode, nothing is tried and the
		// method returns false.
		if (currentMissions.Count < maxNrofMissions && GameController.InPlayMode) {
			FillMissionPool ();
			
			// The dequeued mission is used up: if no target accepts it, it is destroyed below
			// instead of going back into the pool.
			Mission newMission = missionQueue.Dequeue ();
			
			if (newMission.PreconditionsExist ()) {
								
				Part target;
				// The count is taken before the loop, so each part queued at the start is examined
				// at most once even though rejected parts go back to the end of the queue.
				int missionTargetQueueCount = missionTargetQueue.Count;
				for (int i = 0; i < missionTargetQueueCount; i++) {// mission targets
					target = missionTargetQueue.Dequeue();
					// A null entry is dropped because it is not enqueued again.
					if (target != null) {
						
						if (newMission.CanBeAssignedTo (target)) {
							
							// The accepted part is not enqueued again, so it leaves the target
							// queue once assigned.
							newMission.AssignTo (target);
							currentMissions.Add (newMission);
							
							// Mission bubble from from GUI - setup speach bubble
							newMission.ShowMissionBubble (true);
							
							return true;
						} else {
							// Not a valid combination, enqueue the part we just dequeued so we can check it in the next mission
							missionTargetQueue.Enqueue(target);
						}
					}
				}
			}
			// Reached when preconditions fail or no queued part fits the mission.
			Destroy(newMission.gameObject);
		}
		return false;
	}

	//---------------------------------------------------------------------------
	public void TryStartNewMissionTEST (Mission newMission)
	{

		// Uses the same target matching as TryStartNewMission, but for a mission supplied by the
		// caller, with no cap or play-mode check, no bubble, and no destroy when nothing fits.
		if (newMission.PreconditionsExist ()) {
			
			Part target;
			int missionTargetQueueCount = missionTargetQueue.Count;
			for (int i = 0; i < missionTargetQueueCount; i++) {// mission targets
				target = missionTargetQueue.Dequeue();
				if (newMission.CanBeAssignedTo (target)) {
					
					newMission.AssignTo (target);
					currentMissions.Add (newMission);
					return;
				} else {
					// Not a valid combination, enqueue the part we just dequeued so we can check it in the next mission
					missionTargetQueue.Enqueue(target);
				}
			}
		}
	}
	
	//---------------------------------------------------------------------------
	/*
	 * This method is called whenever an part, that is a potential mission target, is unregistered.
	 * Missions that no longer are valid (because there are no legal targets) are aborted
	 */
	private void CheckForInvalidMissions()
	{
		for (int i = 0; i < currentMissions.Count; i++) {
			// Completed missions are skipped; only active ones are asked to check their validity.
			if(!currentMissions[i].IsCompleted())
				currentMissions[i].CheckMissionValidity();
		}
	}

	//---------------------------------------------------------------------------
	public static void RemoveFromCurrentMissions (Mission mission)
	{
		// Does nothing once the manager is gone, as during scene teardown.
		if (instance != null)
			instance.currentMissions.Remove (mission);
	}

	//---------------------------------------------------------------------------
	private void OnDestroy ()
	{
		instance = null;
		// Unsubscribing stops the static event from calling into a destroyed manager.
		GameEventManager.onSwitchedGameStateEvent -= HandleOnSwitchedGameStateEvent;
	}

	//---------------------------------------------------------------------------
	public static List<Part> VehiclesInworld {
		get {
			// Returns the live list, not a copy, so callers see later registrations and removals.
			return instance.vehiclesInWorld;
		}
	}

	//---------------------------------------------------------------------------
	public static void RegisterVehicle(Part vehicle)
	{
		// Only parts flagged as vehicles are added; the same pattern holds for each kind below.
		if (vehicle.IsVehicle && instance != null) {
			instance.vehiclesInWorld.Add(vehicle);
		}
	}

	//---------------------------------------------------------------------------
	public static void UnRegisterVehicle(Part vehicle)
	{
		if (instance != null && !instance.ignoreUnregistrations) {
			instance.vehiclesInWorld.Remove(vehicle);
			// Every active mission is rechecked after a removal, since the removed part may have
			// been a mission's only legal target.
			instance.CheckForInvalidMissions();
		}
	}

	//---------------------------------------------------------------------------
	public static List<Part> LocationsInWorld {
		get {
			return instance.locationsInWorld;
		}
	}

	//---------------------------------------------------------------------------
	public static void RegisterLocation(Part location)
	{
		if (location.IsLocation && instance != null) {
			instance.locationsInWorld.Add(location);
		}
	}

	//---------------------------------------------------------------------------
	public static void UnRegisterLocation(Part location)
	{
		if (instance != null && !instance.ignoreUnregistrations) {
			instance.locationsInWorld.Remove(location);
			instance.CheckForInvalidMissions();
		}
	}

	//---------------------------------------------------------------------------
	public static List<Part> CharactersInWorld {
		get {
			return instance.charactersInWorld;
		}
	}

	//---------------------------------------------------------------------------
	public static void RegisterCharacter(Part character)
	{
		if (character.IsCharacter && instance != null) {
			instance.charactersInWorld.Add(character);
		}
	}

	//---------------------------------------------------------------------------
	public static void UnregisterCharacter(Part character)
	{
		if (instance != null && !instance.ignoreUnregistrations) {
			instance.charactersInWorld.Remove(character);
			instance.CheckForInvalidMissions();
		}
	}

	//---------------------------------------------------------------------------
	public static List<Part> CargoInWorld {
		get {
			return instance.cargoInWorld;
		}
	}

	//---------------------------------------------------------------------------
	public static void RegisterCargo(Part cargo)
	{
		if (cargo.IsCargo && instance != null) {
			instance.cargoInWorld.Add(cargo);
		}
	}

	//---------------------------------------------------------------------------
	public static void UnregisterCargo(Part cargo)
	{
		if (instance != null && !instance.ignoreUnregistrations) {
			instance.cargoInWorld.Remove(cargo);
			instance.CheckForInvalidMissions();
		}
	}

	//---------------------------------------------------------------------------
	public static List<Part> CranesInWorld {
		get {
			return instance.cranesInWorld;
		}
	}

	//---------------------------------------------------------------------------
	public static void RegisterCrane(Part crane)
	{
		if (crane.IsCrane && instance != null) {
			instance.cranesInWorld.Add(crane);
		}
	}

	//---------------------------------------------------------------------------
	public static void UnregisterCrane(Part crane)
	{
		// Unlike the other unregister methods, this one also requires the part to be flagged as a
		// crane.
		if (crane.IsCrane && instance != null && !instance.ignoreUnregistrations) {
			instance.cranesInWorld.Remove(crane);
			instance.CheckForInvalidMissions();
		}
	}
}
