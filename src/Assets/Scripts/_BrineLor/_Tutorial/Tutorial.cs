/*
 * Runs a scripted, event-driven tutorial as a chain of steps: selecting and starting the train,
 * loading a passenger at a station, using a crane, switching track past an obstacle, placing a
 * missing track in build mode, and reaching a final station before the diploma and the return to
 * the menu. Each step subscribes handlers to TutorialEventManager events, and each handler removes
 * itself once its condition is met and subscribes the next step, so only the current step's
 * handlers stay attached. Parts registered from outside are looked up by fixed labels.
 * interactablePart gates what the player may touch through the static CanInteractWithPart. A
 * pointing hand prefab is spawned under the GUI, and coroutines keep it over a world position
 * until it is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// The single active instance, set in Awake and cleared in OnDestroy. The static members below
	/// treat null as "no tutorial running".
	/// </summary>
	static Tutorial instance = null;

	// Dictionary containing parts referenced by unique labels
	private Dictionary<string, Part> tutorialParts;

	// The part that we should be interacting with right now
	private Part interactablePart;

	// To guide the player to interact with the required objects
	private GameObject tutorialHand;
	/// <summary>
	/// An invisible cube that blocks the track at the first switch. It is destroyed when that
	/// switch is clicked.
	/// </summary>
	private GameObject obstacle;

	// To verify that the train has started, detected a station and arrived at station
	private bool hasStartedTrain = false;
	/// <summary>
	/// The train-start and station-detection events can arrive in either order, so each sets its
	/// flag, and whichever arrives second begins step 2.
	/// </summary>
	private bool hasDetectedStation = false;
	private bool trainHasStoppedAtStation = false;
	/// <summary>
	/// Same pairing in step 2: the passenger instruction starts only once the station has been
	/// clicked and the train has stopped there.
	/// </summary>
	private bool stationIsSelected = false;

	// Labels for the tutorial parts
	private string trainKey = "Train";
	/// <summary>
	/// These labels must match the labels passed to RegisterTutorialPart, or the dictionary lookups
	/// throw KeyNotFoundException.
	/// </summary>
	private string firstStationKey = "FirstStation";
	private string secondStationKey = "SecondStation";
	private string passengerKey = "Passenger";
	private string firstSwitchKey = "FirstSwitch";
	private string secondSwitchKey = "SecondSwitch";
	private string craneKey = "Crane";

	/// <summary>
	/// Starts true, so TutorialInProgress reports true as soon as the instance exists and stays
	/// true until ReturnToMenuRoutine completes.
	/// </summary>
	private bool tutorialInProgress = true;

	#region Init
	void Awake()
	{
		// Done in Awake, which runs before any Start for objects loaded with the scene, so
		// TutorialCharacter.Start already sees a tutorial in progress.
		instance = this;

		// Created before any Start, so parts registering through RegisterTutorialPart find a
		// dictionary ready.
		tutorialParts = new Dictionary<string, Part>();
	}
	#endregion

	#region StartStep1
	public void Start()
	{
        StartCoroutine(StartTutorialRoutine());
	}

    /// <summary>
    /// Waits one second, shows the drive-train bubble, then waits another second before step 1. The
    /// train must be registered by then, because StartStep1 reads it by key.
    /// </summary>
    IEnumerator StartTutorialRoutine()
    {
        yield return new WaitForSeconds(1f);
        TutorialCharacter.ShowSpeechBubble("TutorialBubbleDriveTrain");
        yield return new WaitForSeconds(1f);
        StartStep1();
    }

    /// <summary>
    /// Spawns the hand and narrows interaction to the train alone. No follow coroutine is started
    /// for this hand.
    /// </summary>
    public void StartStep1()
	{
		// This leads the player's attention to the train
		tutorialHand = (GameObject)GameObject.Instantiate(Resources.Load("GUI/TutorialHand"));
		tutorialHand.transform.SetParent(GeneralGUI.Transform, false);
		
		interactablePart = tutorialParts[trainKey];

		// Subscribe to an event, so we are notified when the player has selected the train
		TutorialEventManager.Instance.onClickedPartEvent += HandleSelectedTrainEvent;
	}

	/// <summary>
	/// Clicks on other parts are ignored. On the train click, it clears the gate, removes the hand
	/// and listens for both the train start and the docking-spot detection.
	/// </summary>
	public void HandleSelectedTrainEvent(Part train)
	{
		// When the player selects the train, stop the hand from moving around
        if (tutorialParts[trainKey] == train)
        {
			interactablePart = null;
			GameObject.Destroy(tutorialHand);
			tutorialHand = null;

			// Unsubscribe from this event!
			TutorialEventManager.Instance.onClickedPartEvent -= HandleSelectedTrainEvent;

			// Now subscribe to some other events, to do something else at a new time
			TutorialEventManager.Instance.onStartedTrainEvent += HandleStartedTrainEvent;
			TutorialEventManager.Instance.onTrainDetectedDockingSpotEvent += HandleTrainDetectedStationEvent;
		}
	}

	public void HandleStartedTrainEvent()
	{
		hasStartedTrain = true;

		// HUD should be deactivated by now really, but still...
		CameraManager.PlayCameraMover.CurrentView.DeactivateHUD();

		TutorialCharacter.HideSpeechBubble(false);

		TutorialCharacter.ExpressJoy();

		TutorialEventManager.Instance.onStartedTrainEvent -= HandleStartedTrainEvent;

		// If the station was already detected, step 2 starts one second later through Invoke,
		// which calls the method by its name string. Otherwise HandleTrainDetectedStationEvent
		// starts step 2 immediately when the detection arrives.
		if (hasDetectedStation)
		{
			Invoke("StartStep2", 1.0f);
		}
	}

	/// <summary>
	/// The counterpart of HandleStartedTrainEvent. It starts step 2 at once if the train has
	/// already started.
	/// </summary>
	public void HandleTrainDetectedStationEvent()
	{
		hasDetectedStation = true;

		TutorialEventManager.Instance.onTrainDetectedDockingSpotEvent -= HandleTrainDetectedStationEvent;

		if (hasStartedTrain)
		{
			StartStep2();
		}
	}

    #endregion

    #region StartStep2
    /// <summary>
    /// Points the hand 2.25 units along x and 0.5 along z from the first station and gates
    /// interaction to that station. It then waits for both the click and the stop.
    /// </summary>
    public void StartStep2()
    {
        TutorialCharacter.Character2D.ShowSpeechBubble("TutorialBubbleLoadCharacter");
        StartCoroutine(PointAtTransformRoutine(tutorialParts[firstStationKey].Transform, new Vector3(2.25f, 0f, 0.5f)));

        interactablePart = tutorialParts[firstStationKey];
        TutorialEventManager.Instance.onClickedPartEvent += HandleSelectedStationEvent;
        TutorialEventManager.Instance.onTrainStoppedAtDockingSpotEvent += HandleTrainStoppedAtStationEvent;
    }

    IEnumerator PointAtFirstStationRoutine()
    {
        // This leads the player's attention to the station
        tutorialHand = (GameObject)GameObject.Instantiate(Resources.Load("GUI/TutorialHand"));
        tutorialHand.transform.SetParent(GeneralGUI.Transform, false);

        Vector3 stationWorldPos = tutorialParts[firstStationKey].Transform.position + new Vector3(2.25f, 0f, 0.5f);

        RectTransform handRect = tutorialHand.GetComponent<RectTransform>();
        while (tutorialHand != null)
        {
            handRect.anchoredPosition = GeneralGUI.Canvas.WorldToCanvas(stationWorldPos);
            yield return null;
        }
    }

    /// <summary>
    /// Only a click on the first station counts. If the stop event has already arrived, it moves
    /// straight on to the passenger instruction.
    /// </summary>
    public void HandleSelectedStationEvent(Part station)
    {
        if (station == tutorialParts[firstStationKey])
        {
            stationIsSelected = true;

            interactablePart = null;
            Destroy(tutorialHand);
            tutorialHand = null;

            TutorialEventManager.Instance.onClickedPartEvent -= HandleSelectedStationEvent;

            // If the train has already stopped...
            if (trainHasStoppedAtStation)
            {
                StartPickUpPassengerInstruction();
            }
        }
    }

    /// <summary>
    /// The station argument is not compared, so the first stop event from any docking spot sets the
    /// flag.
    /// </summary>
    public void HandleTrainStoppedAtStationEvent(Part station)
    {
        TutorialEventManager.Instance.onTrainStoppedAtDockingSpotEvent -= HandleTrainStoppedAtStationEvent;

        trainHasStoppedAtStation = true;

        // If the station has already been selected...
        if (stationIsSelected)
        {
            StartPickUpPassengerInstruction();
        }
    }
    #endregion

    #region StartStep3
    /// <summary>
    /// Starts pointing at the passenger and listens for both pick-up and put-down.
    /// </summary>
    public void StartPickUpPassengerInstruction()
	{
		StartCoroutine(PointAtPassengerRoutine());

		TutorialEventManager.Instance.onPickedUpCharacterEvent += HandlePickedUpPassengerEvent;
		TutorialEventManager.Instance.onPutDownCharacterEvent += HandlePutDownPassengerEvent;
	}

	/// <summary>
	/// Yields one frame and then waits for any camera zoom to finish. Only then does it open the
	/// gate to the passenger and show the drag hand.
	/// </summary>
	IEnumerator PointAtPassengerRoutine()
	{
		yield return null;
		while (CameraManager.PlayCameraMover.IsZooming())
		{
			yield return null;
		}

		interactablePart = tutorialParts[passengerKey];

		// This leads the player's attention to the passenger
		tutorialHand = (GameObject)GameObject.Instantiate(Resources.Load("GUI/TutorialHandDragPassenger"));
		tutorialHand.transform.SetParent(GeneralGUI.Transform, false);
		
		// The passenger's position is sampled once, so the hand tracks camera movement but not the
		// passenger itself.
		Vector3 passengerWorldPos = tutorialParts[passengerKey].Transform.position;

		RectTransform handRect = tutorialHand.GetComponent<RectTransform>();
		while (tutorialHand != null)
		{
			handRect.anchoredPosition = GeneralGUI.Canvas.WorldToCanvas(passengerWorldPos);
			yield return null;
		}
	}

	/// <summary>
	/// Removes only the hand. The gate stays on the passenger until it is dropped into a vehicle.
	/// </summary>
	public void HandlePickedUpPassengerEvent()
	{
		// Stop the tutorial hand
		Destroy(tutorialHand);
		tutorialHand = null;

		TutorialEventManager.Instance.onPickedUpCharacterEvent -= HandlePickedUpPassengerEvent;
	}

	/// <summary>
	/// Drops onto null or onto a non-vehicle container leave this handler attached, so the player
	/// can try again. A valid drop shows the StationHUD's own hand and waits for the train to
	/// leave.
	/// </summary>
	public void HandlePutDownPassengerEvent(Part container)
	{
		if (container != null && container.IsVehicle)
		{
			interactablePart = null;

			TutorialEventManager.Instance.onPutDownCharacterEvent -= HandlePutDownPassengerEvent;

			StationHUD stationHUD = CameraManager.PlayCameraMover.CurrentView.Hud as StationHUD;
			stationHUD.ShowTutorialHand(true);

			TutorialEventManager.Instance.onStartedTrainEvent += HandleTrainLeavesStationEvent;
		}
	}

	/// <summary>
	/// Puts the camera back on the train, hides the bubble and makes the guide and the passenger
	/// cheer before arming the crane step.
	/// </summary>
	public void HandleTrainLeavesStationEvent()
	{
		TutorialEventManager.Instance.onStartedTrainEvent -= HandleTrainLeavesStationEvent;

		// Show camera on the train
		CameraManager.PlayCameraMover.SetCameraView(tutorialParts[trainKey].CameraView);

		TutorialCharacter.HideSpeechBubble(true);

		TutorialCharacter.ExpressJoy();
		tutorialParts[passengerKey].Character.ExpressJoy(true, false);

		StartStep3();
	}
	#endregion

	#region StartStep3
	/// <summary>
	/// The next docking-spot detection after leaving the station is treated as reaching the crane.
	/// </summary>
	public void StartStep3()
	{
		TutorialEventManager.Instance.onTrainDetectedDockingSpotEvent += HandleTrainDetectedCraneEvent;
	}

	public void HandleTrainDetectedCraneEvent()
	{
		TutorialEventManager.Instance.onTrainDetectedDockingSpotEvent -= HandleTrainDetectedCraneEvent;

		TutorialCharacter.ShowSpeechBubble("TutorialBubbleCrane");

		StartCoroutine(PointAtCraneRoutine());

		TutorialEventManager.Instance.onClickedPartEvent += HandleClickedCraneEvent;

		interactablePart = tutorialParts[craneKey];
	}

	IEnumerator PointAtCraneRoutine()
	{
		// This leads the player's attention to the crane
		tutorialHand = (GameObject)GameObject.Instantiate(Resources.Load("GUI/TutorialHand"));
		tutorialHand.transform.SetParent(GeneralGUI.Transform, false);

		// Aims 1 unit back along x and 0.25 along z from the crane's rotation transform.
		Vector3 craneWorldPos = tutorialParts[craneKey].Crane.craneRotationTransform.position - new Vector3(1f, 0f, 0.25f);

		RectTransform handRect = tutorialHand.GetComponent<RectTransform>();
		while (tutorialHand != null)
		{
			handRect.anchoredPosition = GeneralGUI.Canvas.WorldToCanvas(craneWorldPos);
			yield return null;
		}
	}

	/// <summary>
	/// Clicks on other parts are ignored. The crane click removes the hand and gate, then waits for
	/// cargo to be added.
	/// </summary>
	public void HandleClickedCraneEvent(Part crane)
	{
		if (crane == tutorialParts[craneKey])
		{
			TutorialEventManager.Instance.onClickedPartEvent -= HandleClickedCraneEvent;

			// Stop the tutorial hand
			Destroy(tutorialHand);
			tutorialHand = null;

			interactablePart = null;

			TutorialEventManager.Instance.onAddedCargoToSlot += HandleAddedCargoToCraneSlotEvent;
		}
	}

	/// <summary>
	/// Only cargo added to a container whose Part is the crane counts. The next step then waits for
	/// the train to leave the docking spot.
	/// </summary>
	public void HandleAddedCargoToCraneSlotEvent(Part cargo, CargoContainer container, int slotIndex)
	{
		if (container.Part == tutorialParts[craneKey])
		{
			TutorialEventManager.Instance.onAddedCargoToSlot -= HandleAddedCargoToCraneSlotEvent;

			TutorialCharacter.HideSpeechBubble(true);
			TutorialCharacter.ExpressJoy();

			TutorialEventManager.Instance.onTrainLeavesVehicleDockingSpot += HandleTrainLeavesCraneEvent;
		}
	}

	/// <summary>
	/// The spot and train arguments are not checked. The first departure event moves the tutorial
	/// on.
	/// </summary>
	public void HandleTrainLeavesCraneEvent(VehicleDockingSpot spot, Vehicle train)
	{
		TutorialEventManager.Instance.onTrainLeavesVehicleDockingSpot -= HandleTrainLeavesCraneEvent;

		// Show camera on the train
		CameraManager.PlayCameraMover.SetCameraView(tutorialParts[trainKey].CameraView);

		StartStep4();
	}
	#endregion

	#region StartStep4
	/// <summary>
	/// Blocks the first switch's first snap point with the obstacle. It listens separately for the
	/// obstacle detection, which moves the camera and shows the bubble, and for the train stopping,
	/// which shows the hand.
	/// </summary>
	public void StartStep4()
	{
		// Create obstacle blocking the track
		CreateObstacleAtPosition(tutorialParts[firstSwitchKey].snapPoints[0].Transform.position);

		TutorialEventManager.Instance.onTrainStopping += HandleTrainStoppedAtFirstSwitchEvent;
		TutorialEventManager.Instance.onDetectedObstacleEvent += HandleTrainDetectedSwitchEvent;
	}

	public void HandleTrainDetectedSwitchEvent()
	{
		TutorialEventManager.Instance.onDetectedObstacleEvent -= HandleTrainDetectedSwitchEvent;

		// Move camera, but don't activate HUD
		StartCoroutine(ReleseCameraAndFocusOnPointRoutine(tutorialParts[firstSwitchKey].snapPoints[0].Transform.position));

		TutorialCharacter.ShowSpeechBubble("TutorialBubbleSwitch");
	}

	public void HandleTrainStoppedAtFirstSwitchEvent(Vehicle train)
	{
		TutorialEventManager.Instance.onTrainStopping -= HandleTrainStoppedAtFirstSwitchEvent;

		// The hand aims at the first touch collider of the switch's TouchReactor, so that
		// component needs at least one collider.
		TouchReactor switchReactor = tutorialParts[firstSwitchKey].GameObject.GetComponent<TouchReactor>();

		StartCoroutine(PointAtTransformRoutine(switchReactor.touchColliders[0].transform, Vector3.zero));

		interactablePart = tutorialParts[firstSwitchKey];
		TutorialEventManager.Instance.onClickedTouchReactorEvent += HandleFirstSwitchedTrackEvent;
	}

	/// <summary>
	/// Only a touch on the first switch counts. It clears the obstacle and hand, then starts step 5
	/// as a coroutine.
	/// </summary>
	public void HandleFirstSwitchedTrackEvent(Part part)
	{
		if (part == tutorialParts[firstSwitchKey])
		{
			TutorialEventManager.Instance.onClickedTouchReactorEvent -= HandleFirstSwitchedTrackEvent;

			interactablePart = null;

			// Remove obstacle
			Destroy(obstacle);
			obstacle = null;

			Destroy(tutorialHand);
			tutorialHand = null;

			TutorialCharacter.HideSpeechBubble(true);
			TutorialCharacter.ExpressJoy();

			StartCoroutine(StartStep5());
		}
	}
	#endregion

	#region StartStep5
	/// <summary>
	/// Waits one frame before subscribing. Destroy takes effect at the end of the frame, so the
	/// removed obstacle is gone before the next obstacle detection is listened for.
	/// </summary>
	public IEnumerator StartStep5()
	{
		yield return null;

		// Show camera on the train
		CameraManager.PlayCameraMover.SetCameraView(tutorialParts[trainKey].CameraView);

		TutorialEventManager.Instance.onDetectedObstacleEvent += HandleDetectedMissingTrackEvent;
	}

	public void HandleDetectedMissingTrackEvent()
	{
		TutorialEventManager.Instance.onDetectedObstacleEvent -= HandleDetectedMissingTrackEvent;

		TutorialCharacter.ShowSpeechBubble("TutorialBubbleFixTrack");

		// Move camera, but don't activate HUD
		StartCoroutine(ReleseCameraAndFocusOnPointRoutine(new Vector3(18f, 0f, 2f)));

		TutorialEventManager.Instance.onTrainStopping += HandleTrainStoppedAtMissingTrackEvent;
	}

	/// <summary>
	/// The hand is parented to the GUI's GameModeToggle child. Mode switching is enabled only from
	/// this point.
	/// </summary>
	public void HandleTrainStoppedAtMissingTrackEvent(Vehicle train)
	{
		TutorialEventManager.Instance.onTrainStopping -= HandleTrainStoppedAtMissingTrackEvent;

		// This leads the player's attention to the build mode toggle
		tutorialHand = (GameObject)GameObject.Instantiate(Resources.Load("GUI/TutorialHand"));
		tutorialHand.transform.SetParent(GeneralGUI.Transform.GetChildByName("GameModeToggle"), false);

		// Allow toggeling of game modes
		GeneralGUI.GameModeToggle.interactable = true;

		TutorialEventManager.Instance.onSwitchedGameStateEvent += HandleSwitchedToBuildModeEvent;
	}

	/// <summary>
	/// Ignores switches to other states. Entering build mode locks both the mode toggle and the
	/// parts menu's second toggle until a track is placed correctly.
	/// </summary>
	public void HandleSwitchedToBuildModeEvent(GameState oldGameState, GameState newGameState)
	{
		if (newGameState == GameState.BuildMode)
		{
			GeneralGUI.GameModeToggle.interactable = false;

			Transform modulesToggle = GameController.BuildModePartsMenu.transform.GetChildByName("GameModeToggle (1)");
			modulesToggle.GetComponent<Toggle>().interactable = false;

			TutorialEventManager.Instance.onSwitchedGameStateEvent -= HandleSwitchedToBuildModeEvent;

			Destroy(tutorialHand);

			TutorialEventManager.Instance.onPlacedTrackEvent += HandlePlacedTrackEvent;
		}
	}

	/// <summary>
	/// Called when a track is picked up. It opens the gate to exactly that track, so
	/// CanInteractWithPart accepts it. It does nothing without an instance.
	/// </summary>
	public static void OnPickedUpTrack(Part track)
	{
		if (instance != null)
		{
			instance.interactablePart = track;
		}
	}

	/// <summary>
	/// Incorrect placements keep this handler attached. A correct one re-enables both toggles,
	/// points at the modules toggle and waits for the switch back to play mode.
	/// </summary>
	public void HandlePlacedTrackEvent(bool isCorrectlyPlaced)
	{
		if (isCorrectlyPlaced)
		{
			TutorialEventManager.Instance.onPlacedTrackEvent -= HandlePlacedTrackEvent;

			interactablePart = null;

			Transform modulesToggle = GameController.BuildModePartsMenu.transform.GetChildByName("GameModeToggle (1)");
			modulesToggle.GetComponent<Toggle>().interactable = true;
			GeneralGUI.GameModeToggle.interactable = true;

			tutorialHand = (GameObject)GameObject.Instantiate(Resources.Load("GUI/TutorialHand"));
			tutorialHand.transform.SetParent(modulesToggle, false);

			TutorialEventManager.Instance.onWillSwitchGameStateEvent += HandleSwitchToPlayModeEvent;
		}
	}

	/// <summary>
	/// Subscribed to the "will switch" event, so it reacts before the state change completes. It
	/// locks the toggle again once play mode is chosen.
	/// </summary>
	public void HandleSwitchToPlayModeEvent(GameState oldGameState, GameState newGameState)
	{
		Debug.Log("Switched to play mode! " + newGameState.ToString());

		if (newGameState == GameState.PlayMode)
		{
			GeneralGUI.GameModeToggle.interactable = false;

			TutorialEventManager.Instance.onWillSwitchGameStateEvent -= HandleSwitchToPlayModeEvent;

			Destroy(tutorialHand);

			TutorialEventManager.Instance.onTrainStarting += HandleOnTrainStartingEvent;
		}
	}

	/// <summary>
	/// The first train start after returning to play mode refocuses on the train and begins the
	/// finale.
	/// </summary>
	public void HandleOnTrainStartingEvent(Vehicle train)
	{
		TutorialEventManager.Instance.onTrainStarting -= HandleOnTrainStartingEvent;

		// Show camera on the train
		CameraManager.PlayCameraMover.SetCameraView(tutorialParts[trainKey].CameraView);

		TutorialCharacter.HideSpeechBubble(true);
		TutorialCharacter.ExpressJoy();

		StartGrandFinale();
	}
	#endregion

	#region StartGrandFinale
	public void StartGrandFinale()
	{
		Debug.Log("Start Grand Finale!");

		TutorialEventManager.Instance.onTrainStoppedAtDockingSpotEvent += HandleTrainStoppedAtFinalStationEvent;
        TutorialEventManager.Instance.onTrainDetectedDockingSpotEvent += HandleTrainDetectedFinalStationEvent;
    }

    /// <summary>
    /// Moves the camera to the second station when any docking spot is detected.
    /// </summary>
    public void HandleTrainDetectedFinalStationEvent()
    {
        Debug.Log("Train detected final station");
        // Show camera on the station
        CameraManager.PlayCameraMover.SetCameraView(tutorialParts[secondStationKey].CameraView);
        TutorialEventManager.Instance.onTrainDetectedDockingSpotEvent -= HandleTrainDetectedFinalStationEvent;
    }

    /// <summary>
    /// Every character held in the station's container cheers, then the diploma sequence starts.
    /// </summary>
    public void HandleTrainStoppedAtFinalStationEvent(Part station)
	{
		Debug.Log("Train stopped at final station");

		TutorialEventManager.Instance.onTrainStoppedAtDockingSpotEvent -= HandleTrainStoppedAtFinalStationEvent;

		List<Character> characters = station.CharacterContainer.GetAllContainedCharacters();
        	for(int i = 0; i < characters.Count; i++)
        	{
            		characters[i].ExpressJoy(true, false);
        	}

        	StartCoroutine(DiplomaRoutine());
	}

	/// <summary>
	/// After 2 seconds it releases the camera view, then after 0.5 seconds the guide waves.
	/// onGiftOpenEvent is a static event on TutorialEventManager, while the others belong to its
	/// Instance.
	/// </summary>
	IEnumerator DiplomaRoutine()
	{
        yield return new WaitForSeconds(2f);
        CameraManager.PlayCameraMover.SetCameraView(null);
        yield return new WaitForSeconds(0.5f);
				// Bring out the diploma!
				TutorialCharacter.Character2D.PlayAnimation(Character2D.AnimationType.Wave);
				TutorialCharacter.ExpressJoy();

				TutorialEventManager.Instance.onReceivedDiplomaEvent += HandleReceivedDiplomaEvent;
				TutorialEventManager.Instance.onGiftAppearEvent += HandleGiftAppearEvent;
				TutorialEventManager.onGiftOpenEvent += HandleGiftOpenEvent;
	}

	public void HandleGiftAppearEvent()
	{
		TutorialEventManager.Instance.onGiftAppearEvent -= HandleGiftAppearEvent;
		TutorialCharacter.Character2D.PlayAnimation(Character2D.AnimationType.Suprised);
	}

	public void HandleGiftOpenEvent()
	{
		TutorialEventManager.onGiftOpenEvent -= HandleGiftOpenEvent;
		TutorialCharacter.Character2D.PlayAnimation(Character2D.AnimationType.Wave);
	}

	/// <summary>
	/// Show(false) animates the guide out and destroys it one second later, then the scene returns
	/// to the menu.
	/// </summary>
	public void HandleReceivedDiplomaEvent()
	{
		TutorialEventManager.Instance.onReceivedDiplomaEvent -= HandleReceivedDiplomaEvent;

		TutorialCharacter.Show(false);

        // Return to menu...
        StartCoroutine(ReturnToMenuRoutine());
	}

    /// <summary>
    /// After half a second, it marks the tutorial finished so TutorialInProgress reads false. It
    /// then records completion on the active profile, saves the profile, autosaves and loads the
    /// LevelMenu scene asynchronously.
    /// </summary>
    public IEnumerator ReturnToMenuRoutine()
    {
        yield return new WaitForSeconds(0.5f);

        tutorialInProgress = false;
        UserProfileManager.ActiveProfile.OnCompletedTutorial();
        UserProfileManager.SaveUserProfile(UserProfileManager.ActiveProfile);
        SaveLoadManager.AutoSave();

        SceneLoader.LoadSceneAsync("LevelMenu");
    }

	public void HandleReceivedDiplomaEvent_old()
	{
		TutorialEventManager.Instance.onReceivedDiplomaEvent -= HandleReceivedDiplomaEvent;

		TutorialCharacter.Show(false);

		// This leads the player's attention to the build mode toggle
		tutorialHand = (GameObject)GameObject.Instantiate(Resources.Load("GUI/TutorialHandFlipped"));
		tutorialHand.transform.SetParent(GeneralGUI.Transform.GetChildByName("GameModeToggle"), false);
		tutorialHand.GetComponent<RectTransform>().anchoredPosition += new Vector2(35f, 0);

		TutorialEventManager.Instance.onWillSwitchGameStateEvent += HandleFinalSwitchedToBuildModeEvent;

		// Allow toggeling of game modes
		GeneralGUI.GameModeToggle.interactable = true;
	}
	
	public void HandleFinalSwitchedToBuildModeEvent(GameState oldGameState, GameState newGameState)
	{
		if (newGameState == GameState.BuildMode)
		{
			TutorialEventManager.Instance.onWillSwitchGameStateEvent -= HandleFinalSwitchedToBuildModeEvent;

			Destroy(tutorialHand);
			TutorialEventManager.ThrowTutorialEndedEvent();

			tutorialInProgress = false;

			UserProfileManager.ActiveProfile.OnCompletedTutorial();
			UserProfileManager.SaveUserProfile(UserProfileManager.ActiveProfile);
			SaveLoadManager.AutoSave();

			Destroy(this);
		}
	}

	#endregion

	#region Public static methods
	/// <summary>
	/// Reports false when there is no instance, for example in scenes without a tutorial.
	/// </summary>
	public static bool TutorialInProgress
	{
		get
		{
			if (instance != null)
			{
				return instance.tutorialInProgress;
			}
            else
            {
                return false;
            }
		}
	}

	/// <summary>
	/// With no instance, every part is allowed. With one, only the exact interactablePart passes,
	/// so nothing passes while it is null.
	/// </summary>
	public static bool CanInteractWithPart(Part part)
	{
		if (instance == null)
		{
			return true;
		}

		return (part == instance.interactablePart);
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException on a duplicate label. Calls made with no instance
	/// are dropped.
	/// </summary>
	public static void RegisterTutorialPart(string label, Part part)
	{
		if (instance != null)
		{
			instance.tutorialParts.Add(label, part);
		}
	}

	/// <summary>
	/// Takes the train's position at the build-mode camera's height and casts a ray straight down
	/// onto the grid plane, returning the hit point. It requires an instance with the train
	/// registered.
	/// </summary>
	public static Vector3 GetPlayCameraStartPoint()
	{
		Vector3 trainPos = instance.tutorialParts[instance.trainKey].Transform.position;
		trainPos.y = CameraManager.GetCameraMatchingCameraType(CameraType.BuildModeCamera).transform.position.y;

		Ray ray = new Ray(trainPos, Vector3.down);
		float distance;
		WorldGrid.GridPlane.Raycast(ray, out distance);

		return ray.GetPoint(distance);
	}
	#endregion

	#region Private methods
	/// <summary>
	/// Waits two fixed updates before zooming, so the camera has released the view before ZoomIn is
	/// called.
	/// </summary>
	IEnumerator ReleseCameraAndFocusOnPointRoutine(Vector3 worldPos)
	{
		// Give up camera lock, but don't switch HUD yet
		CameraManager.PlayCameraMover.SetCameraView(null, true);

		// Wait for camera to switch tranforms...
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();

		CameraManager.PlayCameraMover.ZoomIn(worldPos);
	}

	/// <summary>
	/// The cube keeps its collider but loses its renderer, so it is invisible. It is scaled 0.25 by
	/// 1 by 0.25 and put on the vehicle layer.
	/// </summary>
	private void CreateObstacleAtPosition(Vector3 position)
	{
		obstacle = GameObject.CreatePrimitive(PrimitiveType.Cube);
		Destroy(obstacle.GetComponent<Renderer>());
		obstacle.transform.position = position;
		obstacle.transform.localScale = new Vector3(0.25f, 1f, 0.25f);
		obstacle.layer = Layers.vehicleLayer;
	}

	/// <summary>
	/// Adds the offset to the target's position once, then re-projects that point to the canvas
	/// every frame. The loop ends once tutorialHand is destroyed or set to null, since a destroyed
	/// Unity object compares equal to null.
	/// </summary>
	IEnumerator PointAtTransformRoutine(Transform target, Vector3 offset)
	{
		// This leads the player's attention to the object
		tutorialHand = (GameObject)GameObject.Instantiate(Resources.Load("GUI/TutorialHand"));
		tutorialHand.transform.SetParent(GeneralGUI.Transform, false);

		Vector3 worldPos = target.position + offset;

		RectTransform handRect = tutorialHand.GetComponent<RectTransform>();
		while (tutorialHand != null)
		{
			handRect.anchoredPosition = GeneralGUI.Canvas.WorldToCanvas(worldPos);
			yield return null;
		}
	}

	/// <summary>
	/// Clears the static reference so the static members fall back to their no-tutorial behaviour.
	/// </summary>
	private void OnDestroy()
	{
		instance = null;
	}
	#endregion
}
