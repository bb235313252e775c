/*
 * Holds the state of one placeable game piece and acts as the hub for the PartComponent scripts on
 * the same GameObject. Init runs once: it registers touch colliders and snap points with their
 * managers, initializes each PartComponent and applies any saved state to it, and subscribes to
 * mission and game-state events. Components such as PartClicker register themselves back through
 * the Make methods, and the Is and Has properties then report capabilities by checking those
 * references for null. GetPartStateData reverses the load path by asking every component for its
 * data, and OnDestroy unregisters colliders and unsubscribes from the events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

[SelectionBase]
public class Part : MonoBehaviour {
    static public Part currentSelectedPart = null;

    public GameObject graphics;
    public bool canFlip;
    public bool flipAfter360Rotation;
    public int nrofClicksToRotate360;
    /// <summary>
    /// Set in Init when the GameObject name ends with FLIP_SUFFIX.
    /// </summary>
    private bool _isFlipped;
    /// <summary>
    /// Becomes true in Init whenever a grid reference exists, including the fallback to the first
    /// snap point.
    /// </summary>
    private bool snapsToGrid;
    private bool hasSnapPoints;
    private bool detectsCollisions;
    private bool isMotorizedVehicle;
    /// <summary>
    /// Init creates this only for parts whose name does not end with FLIP_SUFFIX; the block methods
    /// and IsInteractionBlocked call it directly.
    /// </summary>
    public PartInteractionHandler _partInteractionHandler;

    public Collider touchCollider;
    public Collider[] additionalTouchColliders;
    public SnapPoint[] snapPoints;
    public Transform gridReferenceTransform;
    public Transform shadow;

    /// <summary>
    /// Cached in Init, so the GameObject and Transform properties return null until Init has run.
    /// </summary>
    private GameObject _gameObject;
    private Transform _transform;
    /// <summary>
    /// Makes Init run once and tells OnDestroy whether there are registrations to undo.
    /// </summary>
    private bool initialized;
    public static Part lastHandledPart;
	private CharacterContainer characterContainer;
    private CargoContainer cargoContainer;
    private Cargo cargo;
    private PartMover partMover;
    private CameraView _cameraView;
    private IHUDComponent _hudComponent;
    private Vehicle _vehicle;
    private Station _station;
    private Crane _crane;
    private Carousel _carousel;
    private TrackSwitch _trackSwitch;
    private CollisionDetectionHelper collisionDetector;
    private Character character;
    private VehicleDockingSpot vehicleDockingSpot;
    private Ghost ghost;
    private Mission mission;
    private PartClicker partClicker;
    private AI ai;
    private SelectionEffect _selectionEffect;
    /// <summary>
    /// Created lazily by the first MakeReactor call, so it stays null for parts without reactors.
    /// </summary>
    private List<Reactor> _reactors;
    private Location location;
    private ConsumableItem consumable;
    private ThievingMonkey thievingMonkey;
    private SmartWater smartWater;
    private bool _isInFocus;
    private bool isGrassTile;

    [HideInInspector]
    public string partCategory;

    public AudioClip selectAudio;
    public AudioClip pickupAudio;
    public AudioClip dropAudio;
    public AudioClip trainGarageDropAudio;

    /// <summary>
    /// Only assigned for flipped parts; CleanName falls back to the object name otherwise.
    /// </summary>
    private string _cleanName;
    /// <summary>
    /// Example: a part named "RampFlipped" (11 characters) has the 7-character suffix removed,
    /// giving a clean name of "Ramp".
    /// </summary>
    const string FLIP_SUFFIX = "Flipped";

    public float rewardScale = 75f;
    public Vector3 rewardRotation = Vector3.zero;
    public Vector3 rewardPosition = Vector3.zero;
    public bool collidesWithCarInPlayMode = true;
	/// <summary>
	/// CanRotate returns false for non-vehicles when this array is empty.
	/// </summary>
	public float[] rotationSteps = { 90f };
	public float gridScale = 1f;
	/// <summary>
	/// Starts true, so SetVisible(true) on a fresh part changes nothing.
	/// </summary>
	private bool _isVisible = true;
	/// <summary>
	/// Starts true so a part destroyed before Init raises no destroyed-part event; Init clears it.
	/// </summary>
	[HideInInspector] public bool dontThrowEventOnDestroy = true;

    //--end vars---

    public void Init(PartStateData initState = null, LevelData levelData = null)
    {
        // Later calls are ignored, even when they pass new state data.
        if (!initialized)
        {
            dontThrowEventOnDestroy = false;
            _gameObject = gameObject;
            _transform = transform;

            // Unity appends "(Clone)" to instantiated objects; removing it keeps the name equal to
            // the prefab name that GetPartStateData saves and that the suffix check below reads.
            _gameObject.name = _gameObject.name.Replace("(Clone)", string.Empty);

            if (initState != null)
            {
                // The category is only taken from saved state; otherwise the current value stays.
                partCategory = initState.partPrefabFolder;
            }

            if (_gameObject.name.EndsWith(FLIP_SUFFIX))
            {
                // Cuts the suffix off the end of the name to build the clean name.
                _cleanName = _gameObject.name.Remove(_gameObject.name.Length - FLIP_SUFFIX.Length);
                _isFlipped = true;
            }
            else
            {
                _partInteractionHandler = new PartInteractionHandler(this);
            }
            // Both touchCollider and additionalTouchColliders are used without null checks, so the
            // array must exist even when empty.
            ReferenceManager.RegisterTouchCollider(this, touchCollider);
            for (int i = 0; i < additionalTouchColliders.Length; i++)
            {
                ReferenceManager.RegisterTouchCollider(this, additionalTouchColliders[i]);
            }

            // snapPoints is read without a null check, so it must be an array, possibly empty.
            if (snapPoints.Length > 0)
            {
                hasSnapPoints = true;
                for (int i = 0; i < snapPoints.Length; i++)
                {
                    snapPoints[i].Init(this);
                    SnapPointManager.RegisterSnapPoint(snapPoints[i]);
                }
                if (gridReferenceTransform == null)
                {
                    // Without an explicit grid reference the first snap point serves as one.
                    gridReferenceTransform = snapPoints[0].transform;
                }
            }

            if (gridReferenceTransform != null)
            {
                snapsToGrid = true;
            }

            // Each component is initialized and given its state before the next one is
            // initialized, so an ApplyStateData call cannot rely on registrations made by
            // components later in the array.
            PartComponent[] partComponents = GetComponents<PartComponent>();

            for (int i = 0; i < partComponents.Length; i++)
            {
                partComponents[i].Init(this);
                if (initState != null)
                {
                    partComponents[i].ApplyStateData(initState, levelData);
                }
            }

            // OnDestroy removes both handlers again.
            GameEventManager.onMissionComplete += HandleMissionCompleteEvent;
            GameEventManager.onSwitchedGameStateEvent += HandleonSwitchedGameStateEvent;
            initialized = true;
        }
    }

    //-----  Event Handling  -----

    public void HandleonSwitchedGameStateEvent(GameState oldGameState, GameState newGameState)
    {
        if (HasMission)
        {
            // Leaving play mode is checked first, so the bubble is hidden on exit and shown on
            // entry.
            if (oldGameState == GameState.PlayMode)
            {
                mission.ShowMissionBubble(false);
            }
            else if (newGameState == GameState.PlayMode)
            {
                mission.ShowMissionBubble(true);
            }
        }

        // For parts that should not hit the car in play mode, collision detection is on only in
        // build mode and off in every other state.
        if (!collidesWithCarInPlayMode)
        {
            bool detect = newGameState == GameState.BuildMode;
            CollisionDetector.DetectCollisions(detect);
        }
    }

    public void HandleMissionCompleteEvent(Mission completedMission)
    {
        // Compared by reference, so only this part's own mission is removed.
        if (completedMission == this.mission)
        {
            RemoveMission();
        }
    }

    public void AbortMission()
    {
        if (HasMission)
        {
            RemoveMission();
        }
    }

    /// <summary>
    /// Expects a mission to be assigned; both callers check HasMission or match the completed
    /// mission first.
    /// </summary>
    private void RemoveMission()
    {
        Destroy(mission.gameObject);
        mission = null;
        // Puts the part back into the pool of parts that can receive missions.
        MissionManager.AddPartToMissionTargetQueue(this);
    }

    //-----  Responsibilities  -----

    public PartStateData GetPartStateData(LevelData levelData)
    {
        // Needs Init to have run, because it reads the cached GameObject and Transform; a flipped
        // part keeps its suffix in the saved prefab name.
        PartStateData stateData = new PartStateData();

        stateData.partPrefabName = _gameObject.name;
        stateData.partPrefabFolder = partCategory;
        // Position and rotation are saved in world space.
        stateData.position = new SerializableVector3(_transform.position);
        stateData.rotation = new SerializableQuaternion(_transform.rotation);

        PartComponent[] partComponents = GetComponents<PartComponent>();

        for (int i = 0; i < partComponents.Length; i++)
        {
            // Each component appends its own data, mirroring the ApplyStateData calls in Init.
            partComponents[i].AddStateData(stateData, levelData);
        }

        return stateData;
    }

    public void SetVisible(bool isVisible)
    {
        // Does nothing when the state is unchanged.
        if (_isVisible != isVisible)
        {
            if (graphics != null)
            {
                graphics.SetActive(isVisible);
            }
            if (touchCollider != null)
            {
                // Only the main touch collider is toggled; the additional touch colliders and the
                // shadow keep their state.
                touchCollider.enabled = isVisible;
            }
            _isVisible = isVisible;
        }
    }

    public List<Part> GetOverlappingParts()
    {
        if (collisionDetector != null)
        {
            return collisionDetector.GetCollidingParts();
        }
        // Returns a fresh empty list instead of null so callers can iterate without checks.
        return new List<Part>();
    }

    /// <summary>
    /// Counts snap points that are connected; for example three snap points with two connected give
    /// 2, and a part without snap points gives 0.
    /// </summary>
    public int GetNrofSnappedPoints()
    {
        int nrofSnappedPoints = 0;
        if (hasSnapPoints)
        {
            for (int i = 0; i < snapPoints.Length; i++)
            {
                if (snapPoints[i].ConnectedSnapPoint != null)
                {
                    nrofSnappedPoints++;
                }
            }
        }

        return nrofSnappedPoints;
    }

    public int GetIndexOfFirstSnappedPoint()
    {
        if (hasSnapPoints)
        {
            for (int i = 0; i < snapPoints.Length; i++)
            {
                if (snapPoints[i].ConnectedSnapPoint != null)
                {
                    return i;
                }
            }
        }
        // -1 means no snap point is connected.
        return -1;
    }

    public SnapPoint GetFirstSnappedPoint()
    {
        if (hasSnapPoints)
        {
            for (int i = 0; i < snapPoints.Length; i++)
            {
                if (snapPoints[i].ConnectedSnapPoint != null)
                {
                    return snapPoints[i];
                }
            }
        }
        return null;
    }

    public bool IsSnappedToPart(Part otherPart)
    {
        // Returns false for null and for the part itself.
        if (hasSnapPoints && otherPart != null && otherPart != this)
        {
            for (int i = 0; i < snapPoints.Length; i++)
            {
                if (snapPoints[i].ConnectedSnapPoint != null && snapPoints[i].ConnectedSnapPoint.Part == otherPart)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsInContainer()
    {
        // A character is in a container only while it occupies a slot.
        if (IsCharacter)
        {
            return character.Slot != null;
        }
        else if (IsCargo)
        {
            // Any cargo part counts as contained, whatever its state.
            return true;
        }
        return false;
    }

    public void FloorShadow(bool floor)
    {
        if (shadow != null)
        {

        }
    }

    public void ShowShadow(bool show)
    {
        if (shadow != null)
        {
            shadow.gameObject.SetActive(show);
        }
    }

    public void FloorColliders(bool floor)
    {
        if (collisionDetector != null)
        {
            collisionDetector.FloorCollidersGroup(floor);
        }
    }

    public void DetectCollisions(bool detect)
    {
        if (collisionDetector != null)
        {
            collisionDetector.DetectCollisions(detect);
        }
    }

    public void SetTouchColliderShouldCollide(bool enabled)
    {
        // Turning collisions off makes the collider a trigger, which still reports overlaps but no
        // physical contact.
        touchCollider.isTrigger = !enabled;
    }

    public void MakeGrassTile()
    {
        isGrassTile = true;
    }

    public void MakeMoveable(PartMover mover)
    {
        // Each Make method stores a single reference, so a later call replaces the earlier one.
        partMover = mover;
    }

    public void MakeClickable(PartClicker clicker)
    {
        partClicker = clicker;
    }

    public void MakeCharacterContainer(CharacterContainer container)
    {
        characterContainer = container;
    }

    public void MakeCargoContainer(CargoContainer container)
    {
        cargoContainer = container;
    }

    public void MakeCargo(Cargo _cargo)
    {
        cargo = _cargo;
    }

    public void MakeCollisionDetector(CollisionDetectionHelper collisionDetectorHelper)
    {
        collisionDetector = collisionDetectorHelper;
        // Never reset to false once a detector has been registered.
        detectsCollisions = true;
    }

    public void MakeCharacter(Character chara)
    {
        character = chara;
    }

    public void MakeCameraView(CameraView camView)
    {
        _cameraView = camView;
    }

    public void MakeHUDComponent(IHUDComponent hudComponent)
    {
        _hudComponent = hudComponent;
    }

    public void MakeVehicle(Vehicle vehicle)
    {
        _vehicle = vehicle;
        // Flags vehicles whose runtime type is MotorizedVehicle or derives from it.
        if (vehicle is MotorizedVehicle)
        {
            isMotorizedVehicle = true;
        }
    }

    public void MakeStation(Station station)
    {
        _station = station;
    }

    public void MakeCrane(Crane crane)
    {
        _crane = crane;
    }

    public void MakeCarousel(Carousel carousel)
    {
        _carousel = carousel;
    }

    public void MakeTrackSwitch(TrackSwitch trackSwitch)
    {
        _trackSwitch = trackSwitch;
    }

    public void MakeVehicleDockingSpot(VehicleDockingSpot dockingSpot)
    {
        vehicleDockingSpot = dockingSpot;
    }

    public void MakeGhost(Ghost _ghost)
    {
        ghost = _ghost;
    }

    public void AssignMission(Mission _mission)
    {
        mission = _mission;
    }

    public void MakeAI(AI partAi)
    {
        ai = partAi;
    }

    public void MakeSelectionEffect(SelectionEffect selectionEffect)
    {
        _selectionEffect = selectionEffect;
    }

    /// <summary>
    /// Unlike the other Make methods, reactors accumulate, so a part can hold several.
    /// </summary>
    public void MakeReactor(Reactor reactor)
    {
        if (_reactors == null)
        {
            _reactors = new List<Reactor>();
        }
        _reactors.Add(reactor);
    }

    public void MakeLocation(Location _location)
    {
        location = _location;
    }

    public void MakeConsumable(ConsumableItem consumableItem)
    {
        consumable = consumableItem;
    }

    public void MakeThievingMonkey(ThievingMonkey monkey)
    {
        thievingMonkey = monkey;
    }

    public void MakeSmartWater(SmartWater water)
    {
        smartWater = water;
    }

    //-----  Actions  -----

    public bool IsGrassTile
    {
        get
        {
            return isGrassTile;
        }
    }

    public bool IsFlipped
    {
        get
        {
            return _isFlipped;
        }
    }

    public bool HasSnapPoints
    {
        get
        {
            return hasSnapPoints;
        }
    }

    public bool SnapsToGrid
    {
        get { return snapsToGrid; }
    }

    public bool CanFlip
    {
        get { return canFlip; }
    }

    public bool CanRotate
    {
        get
        {
            // A character sitting in a slot cannot rotate.
            if (IsCharacter && character.Slot != null)
            {
                return false;
            }

            // Vehicles may rotate whatever their snap state.
            if (IsVehicle)
            {
                return true;
            }

            // Other parts need no connected snap point and at least one rotation step; for example
            // a piece snapped at one end gives false.
            bool hasNoSnaps = GetNrofSnappedPoints() == 0;
            bool hasRotationSteps = rotationSteps.Length > 0;

            return hasNoSnaps && hasRotationSteps;
        }
    }

    public bool CanContain(Part part)
    {
        // The character container decides through its own CanContain; a cargo container accepts
        // only cargo parts and only while it has a free slot.
        return (IsCharacterContainer && this.CharacterContainer.CanContain(part)) || (IsCargoContainer && part.IsCargo && this.CargoContainer.HasFreeSlot());
    }

    public bool IsClickable
    {
        get
        {
            return partClicker != null;
        }
    }

    public bool IsCharacterContainer
    {
        get
        {
            return characterContainer != null;
        }
    }

    public bool IsCharacter
    {
        get
        {
            return character != null;
        }
    }

    public bool IsCargoContainer
    {
        get
        {
            return cargoContainer != null;
        }
    }

    public bool IsCargo
    {
        get
        {
            return cargo != null;
        }
    }

    public bool IsVehicle
    {
        get
        {
            return _vehicle != null;
        }
    }

    public bool IsTrackSwitch
    {
        get
        {
            return _trackSwitch != null;
        }
    }

    public bool IsVehicleDockingSpot
    {
        get
        {
            return vehicleDockingSpot != null;
        }
    }

    public bool IsStation
    {
        get
        {
            return _station != null;
        }
    }

    public bool IsMotorizedVehicle
    {
        get { return isMotorizedVehicle; }
    }

    public bool IsTrain
    {
        // A train is a motorized vehicle whose AI is a PathingAI.
        get { return (isMotorizedVehicle && ai as PathingAI != null); }
    }

    public bool IsLandVehicle
    {
        get
        {
            // True only when the vehicle component is a LandVehicle.
            return (IsVehicle && Vehicle as LandVehicle != null);
        }
    }

    public bool IsCrane
    {
        get { return _crane != null; }
    }

    public bool IsCarousel
    {
        get { return _carousel != null; }
    }

    public bool IsLocation
    {
        get { return location != null; }
    }

    public bool IsAnimal
    {
        get
        {
            // Non-characters are never animals.
            if (IsCharacter)
            {
                return character.isAnimal;
            }
            return false;
        }
    }

    public bool IsConsumableItem
    {
        get { return consumable != null; }
    }

    public bool HasThievingMonkey
    {
        get { return thievingMonkey != null; }
    }

    public bool DetectsCollision
    {
        get { return detectsCollisions; }
    }

    public bool HasMission
    {
        get { return mission != null; }
    }

    public PartMover PartMover
    {
        get { return partMover; }
    }

    public CharacterContainer CharacterContainer
    {
        get { return characterContainer; }
    }

    public CargoContainer CargoContainer
    {
        get
        {
            return cargoContainer;
        }
    }

    public Cargo Cargo
    {
        get
        {
            return cargo;
        }
    }

    public Character Character
    {
        get { return character; }
    }

    public CollisionDetectionHelper CollisionDetector
    {
        get { return collisionDetector; }
    }

    public VehicleDockingSpot VehicleDockingSpot
    {
        get { return vehicleDockingSpot; }
    }

    public Ghost Ghost
    {
        get { return ghost; }
    }

    public AI AI
    {
        get { return ai; }
    }

    public IHUDComponent HUDComponent
    {
        get { return _hudComponent; }
    }

    public ThievingMonkey ThievingMonkey
    {
        get { return thievingMonkey; }
    }

    /// <summary>
    /// Both return the references cached in Init.
    /// </summary>
    public GameObject GameObject
    {
        get { return _gameObject; }
    }

    public Transform Transform
    {
        get { return _transform; }
    }

    public bool HasCameraView
    {
        get{ return _cameraView != null; }
    }

    public bool HasAI
    {
        get { return ai != null; }
    }

    public CameraView CameraView
    {
        get { return _cameraView; }
    }

    public Vehicle Vehicle
    {
        get { return _vehicle; }
    }

    public TrackSwitch TrackSwitch
    {
        get { return _trackSwitch; }
    }

    public Station Station
    {
        get
        {
            return _station;
        }
    }

    public Crane Crane
    {
        get
        {
            return _crane;
        }
    }

    public Carousel Carousel
    {
        get
        {
            return _carousel;
        }
    }

    public Mission Mission
    {
        get { return mission; }
    }

    public bool IsInFocus
    {
        get { return _isInFocus; }
        // Update overwrites this every frame, so a value set from outside lasts at most until the
        // next frame.
        set { _isInFocus = value; }
    }

    public SelectionEffect SelectionEffect
    {
        get
        {
            return _selectionEffect;
        }
    }

    public bool HasSelectionEffect
    {
        get
        {
            return _selectionEffect != null;
        }
    }

    public bool IsReactor
    {
        get
        {
            return _reactors != null && _reactors.Count > 0;
        }
    }

    public Location Location
    {
        get { return location; }
    }

    public ConsumableItem ConsumableItem
    {
        get { return consumable; }
    }

    public bool IsInteractionBlocked
    {
        // Block state is kept by the interaction handler.
        get { return _partInteractionHandler.IsInteractionBlocked(); }
    }

    public string CleanName
    {
        get
        {
            // For example a flipped "RampFlipped" returns "Ramp"; unflipped parts return their
            // full name.
            return _isFlipped ? _cleanName : name;
        }
    }

    public bool IsSmartWater
    {
        get { return smartWater != null; }
    }

    public SmartWater SmartWater
    {
        get { return smartWater; }
    }

    //-----  Unity  -----

    public void EnforceBlock(Part onPart)
    {
        // The block bookkeeping for other parts lives entirely in the interaction handler.
        _partInteractionHandler.EnforceBlock(onPart);
    }

    public void CeaseBlock(Part onPart)
    {
        _partInteractionHandler.CeaseBlock(onPart);
    }

    public void CeaseAllBlocks()
    {
        _partInteractionHandler.CeaseAllBlocks();
    }

    void Update()
    {
        // In focus while, in play mode, the play camera shows it
        if (!GameController.InPlayMode)
        {
            // Outside play mode no part is in focus.
            IsInFocus = false;
            return;
        }
        // The screen position has pixels in x and y and the distance in front of the camera in z.
        Vector3 screenPoint = CameraManager.Instance.playCamera.WorldToScreenPoint(transform.position);
        // The point must be in front of the camera and inside the screen; for example on a 1920 by
        // 1080 screen a point at x 2000 is out of focus, and one with z 0 or below is behind the
        // camera.
        IsInFocus = screenPoint.z > 0 && screenPoint.x >= 0 && screenPoint.x <= Screen.width && screenPoint.y >= 0 && screenPoint.y <= Screen.height;
    }

    void OnDestroy()
    {
        if (initialized)
        {
            // Only initialized parts registered anything, so cleanup is limited to them.
            _partInteractionHandler.CeaseAllBlocks();
            // Every collider in the hierarchy is unregistered, not just the touch colliders
            // registered in Init.
            var allColliders = _gameObject.GetComponentsInChildren<Collider>();
            for (int i = 0; i < allColliders.Length; i++)
            {
                ReferenceManager.UnregisterCollider(allColliders[i]);
            }
        }
        if (HasMission)
        {
            // Lets the mission clean up before the part disappears.
            mission.OnDestroy();
        }

        // Runs even without Init; removing a handler that was never added has no effect on a C#
        // event.
        GameEventManager.onMissionComplete -= HandleMissionCompleteEvent;
        GameEventManager.onSwitchedGameStateEvent -= HandleonSwitchedGameStateEvent;

		// Only raised for parts whose flag Init cleared and that nothing set back to true.
		if (!dontThrowEventOnDestroy)
			GameEventManager.ThrowDestroyedPartEvent (name);
    }

    //-----  Synchronous events -----

    /// <summary>
    /// Informs all Reactor - podium Reactors - on the part that it has been clicked.
    /// </summary>
    /// <returns><c>true</c>, if a Reactor podium was hit, <c>false</c> otherwise.</returns>
    /// <param name="eventData">Event data.</param>
    public bool InformReactorsOfClick(PointerEventData eventData)
    {
        bool didReactorGetHit = false;

        if (IsReactor)
        {
            // Every reactor is informed, even after one has reported a hit.
            for (int i = 0; i < _reactors.Count; i++)
            {
                if (_reactors[i].OnClicked(eventData))
                {
                    didReactorGetHit = true;
                }
            }
        }

        return didReactorGetHit;
    }

    public List<Reactor> GetReactors()
    {
        // Returns the internal list itself, or null when no reactor was registered.
        return _reactors;
    }
}
