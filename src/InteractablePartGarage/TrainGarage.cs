/*
 * Manages a single garage's train assembly, which holds up to four parts in a front-to-back array
 * whose first slot must hold a motorized vehicle for the set to count as having a locomotive.
 * Entering the garage state brings the set group into view and, one frame later, loads the waiting
 * train from play mode. Leaving the garage snaps parts to rest positions and parks the group far
 * away. While a wagon is dragged over the collider area, neighbouring parts ease apart around its
 * prospective slot, and Update lerps them toward lerpTargets. Static methods use the instance
 * stored in Awake, so they need Awake to have run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrainGarage : MonoBehaviour {

	#region Static fields
	static TrainGarage instance;
	/// <summary>
	/// Capacity of both the set and lerpTargets arrays.
	/// </summary>
	static int maxNrofPartsInSet = 4;
	#endregion

	public GameObject[] garageUIGraphics;
	public Transform setGroup;
	public float zTrackRotation;

	public UnityEngine.UI.Button exitTrainButtonEnabled;
	public UnityEngine.UI.Button exitTrainButtonDisabled;
	public Animator semaphore;

	private Transform mTransform;
	private BoxCollider manipulateTrainArea;

	private Part[] set;
	private int nrofPartsInSet;
	/// <summary>
	/// -1 means no gap is open; OnMovedPart compares against it so the parts are not re-eased on
	/// every drag event at the same slot.
	/// </summary>
	private int currentInsertIndex = -1;
	private bool lerp;
	private Vector3[] lerpTargets;
	private Quaternion trackRotation;

	/// <summary>
	/// World position after the menu offset, restored whenever garage mode is entered because the
	/// group is otherwise parked at 10000.
	/// </summary>
	Vector3 setGroupPosition;

	#region Init
	void Awake () {
		instance = this;
		mTransform = transform;

		set = new Part[maxNrofPartsInSet];
		lerpTargets = new Vector3[maxNrofPartsInSet];
	}

	private void Start() {
		GameEventManager.onSwitchedGameStateEvent += HandleOnSwitchedGameStateEvent;

		PositionSetGroupAndBackground();

		trackRotation = Quaternion.Euler(0, 0, zTrackRotation);

		exitTrainButtonDisabled.onClick.AddListener(OnDisabledExitTrainButtonClick);

		setGroup.GetChild(0).localRotation = trackRotation;
		setGroup.gameObject.SetActive(true);
		// Parks the group out of view until garage mode is entered.
		setGroup.position = Vector3.one * 10000;
	}

	public void OnEnabledExitTrainButtonClick() {
		GameController.SwitchGameState(GameState.BuildMode);
		// GetCompletedTrainSet also clears the garage's array, so the parts are collected once
		// here and then handed on.
		Part[] trainSet = GetCompletedTrainSet();
		(trainSet[0].Vehicle as MotorizedVehicle).SaveFollowerInformation(trainSet);
		TrainSetManager.RegisterTrainSet(trainSet);
		TrainSetButton.TryReturnTrainSet(trainSet, false);
	}

	public void OnDisabledExitTrainButtonClick() {
		GameEventManager.ThrowCharacter2DShowSpeechBubbleEvent("TutorialBubbleMissingLocomotive", 5);
	}

	private void SetButtonsAndSemaphore() {
		bool hasLocomotive = SetHasLocomotive();

		semaphore.SetBool("green", hasLocomotive);
		exitTrainButtonDisabled.gameObject.SetActive(!hasLocomotive);
		exitTrainButtonEnabled.gameObject.SetActive(hasLocomotive);
	}

	private void PositionSetGroupAndBackground() {
		float ratio = (float)Screen.width / (float)Screen.height;
		float buildMenuWidth = BuildGUI.GetTrainMenuPixelWidth();
		float orthoSize = CameraManager.GetCameraMatchingGameState(GameState.TrainGarageMode).orthographicSize;
		
		// The orthographic size is half the screen height in world units; for example, size 5 at a
		// height of 1000 pixels gives 0.01 units per pixel.
		float pixelToWorld = orthoSize / (Screen.height / 2.0f);
		
		Vector3 position = setGroup.localPosition;
		// Shifts the group by half the menu's width; a 300 pixel menu at 0.01 units per pixel
		// moves it 1.5 units.
		position.z -= buildMenuWidth * pixelToWorld / 2.0f;

		setGroup.localPosition = position;
		setGroupPosition = setGroup.position;
		
		manipulateTrainArea = setGroup.GetComponent<BoxCollider>();

		Vector3 size = manipulateTrainArea.size;
		// Visible world width minus the menu width, shrunk to 85%; for example, 16:9 with size 5
		// gives 17.8 - 3 = 14.8, then about 12.6.
		size.z = ratio * orthoSize * 2.0f - buildMenuWidth * pixelToWorld;
		size.z *= 0.85f;
		manipulateTrainArea.size = size;
	}
	#endregion

	#region Event functions
	public void HandleOnSwitchedGameStateEvent(GameState oldGameState, GameState newGameState) {
		// Stops Update from moving parts during or after the state change.
		StopEasing();

		if(oldGameState == GameState.TrainGarageMode) {
			ArrangeSet();
			setGroup.position = Vector3.one * 10000;
		}

		ShowGarageUIGraphics(newGameState == GameState.TrainGarageMode);

		if(newGameState == GameState.TrainGarageMode) {
			setGroup.position = setGroupPosition;
			StartCoroutine(FetchWaitingTrainFromPlayMode());
		}
	}
	#endregion

	#region Lerping
	private void Update() {
		if(GameController.InTrainGarageMode) {
			if(lerp) {
				Vector3 delta;
				int nrofParts = 0;
				int nrofReachedTargets = 0;
				for(int i = 0; i < maxNrofPartsInSet; i++) {
					if(set[i] != null) {
						nrofParts++;
						delta = set[i].Transform.localPosition - lerpTargets[i];
						
						// Within 0.01 on y and z the part snaps, with x and y forced to zero.
						// Otherwise it moves a fraction of deltaTime*12 of the remaining gap,
						// which is about 0.2 per frame at 60 fps.
						if(Mathf.Abs(delta.y) < 0.01f && Mathf.Abs(delta.z) < 0.01f) {
							set[i].Transform.localPosition = Vector3.forward * lerpTargets[i].z;
							nrofReachedTargets++;
						}
						else
							set[i].Transform.localPosition = Vector3.Lerp(set[i].Transform.localPosition, lerpTargets[i], Time.deltaTime * 12f);
					}
				}
				// Easing ends only when every occupied slot has reached its target.
				if(nrofParts == nrofReachedTargets)
					lerp = false;
			}
		}
	}
	#endregion

	#region Public functions
	public static void OnPickedUpPart(Part part) {
		if(part.IsCargo && part.Cargo.consumableItemType == ConsumableItemType.Hay) {
			GameEventManager.ThrowCharacter2DShowSpeechBubbleEvent("TutorialBubbleDragHay", 5);
		}

		// Only parts already in the set are removed. Later entries and their targets shift left
		// one slot, and the last slot is nulled. The freed index becomes currentInsertIndex, so
		// dragging at the same spot opens no new gap.
		int index = instance.GetSetIndex(part);
		if(index >= 0) {
			instance.set[index] = null;
			instance.nrofPartsInSet--;
			for(int i = index; i<instance.set.Length; i++) {
				if(i + 1 < instance.set.Length) {
					instance.set[i] = instance.set[i + 1];
					instance.lerpTargets[i] = instance.lerpTargets[i + 1];
				}
				else
					instance.set[i] = null;
			}
			instance.currentInsertIndex = index;

			instance.SetButtonsAndSemaphore();
		}
	}

	public static void OnMovedPart(Part part, Vector2 fingerPosition) {
		// Only unmotorized vehicles open gaps, and only while the set has room.
		if(part.IsVehicle && !part.IsMotorizedVehicle && instance.nrofPartsInSet < maxNrofPartsInSet) {
			if(instance.IsInManipulationArea(fingerPosition)) {
				int setPositionIndex = instance.GetSetPositionIndex(part);
				if(setPositionIndex != instance.currentInsertIndex) {
					instance.EaseApart(setPositionIndex, part.Vehicle.Bounds.size.z);
					instance.currentInsertIndex = setPositionIndex;
				}
			}
			else {
				instance.EaseTogether();
				instance.currentInsertIndex = -1;
			}
		}
	}

	private bool IsInManipulationArea(Vector2 fingerPosition) {
		// Uses all hits so the area collider counts even when other colliders are in front of it.
		RaycastHit[] hits = Physics.RaycastAll(CameraManager.GetCameraMatchingCameraType(CameraType.TrainStallCamera).ScreenPointToRay(fingerPosition));
		foreach(RaycastHit hit in hits) {
			if(hit.collider == manipulateTrainArea)
				return true;
		}
		return false;
	}

	private void StopEasing() {
		lerp = false;
	}

	/// <summary>
	/// Parts before index move forward and the rest move back, each by half the dragged vehicle's
	/// length, measured from rest positions; a length of 2 shifts each side by 1.
	/// </summary>
	private void EaseApart(int index, float distance) {
		float halfDistance = distance / 2;
		Vector3[] unlerpedPositions = GetSetPartsUnlerpedPositions();
		for(int i = 0; i < maxNrofPartsInSet; i++) {
			if(i < index && set[i] != null)
				lerpTargets[i] = unlerpedPositions[i] + Vector3.forward * halfDistance;
			else if(i >= index && set[i] != null)
				lerpTargets[i] = unlerpedPositions[i] + Vector3.back * halfDistance;
		}
		lerp = true;
	}

	private void EaseTogether() {
		lerpTargets = GetLerpPositions();
		lerp = true;
	}

	/// <summary>
	/// The count rises before insertion, so InsertPartAtIndex sees 5 &gt; 4 when the set was full
	/// and replaces the occupant instead of shifting.
	/// </summary>
	public static void AddPartToSet(Part part) {
		int setPositionIndex = instance.GetSetPositionIndex(part);

		instance.nrofPartsInSet++;

		instance.InsertPartAtIndex(part, setPositionIndex);
		part.Transform.parent = instance.setGroup;

		instance.EaseTogether();

		instance.currentInsertIndex = -1;

		instance.SetButtonsAndSemaphore();
	}

	private void ShowGarageUIGraphics(bool show) {
		for(int i = 0; i < garageUIGraphics.Length; i++)
			garageUIGraphics[i].SetActive(show);
	}
	#endregion

	#region Private functions
	/// <summary>
	/// Motorized parts always get 0. A wagon takes the first empty slot, or the first unmotorized
	/// entry whose rear edge (x minus half length) lies left of it, or the last slot.
	/// </summary>
	private int GetSetPositionIndex(Part part) {
		int index = 0;
		if(part.IsVehicle && !part.IsMotorizedVehicle) {
			for(int i = 0; i < set.Length; i++) {
				if(set[i] != null) {
					if(!set[i].IsMotorizedVehicle) {
						float insertAtXPos = set[i].Transform.position.x - set[i].Vehicle.Bounds.extents.z;

						if(part.Transform.position.x > insertAtXPos || i == set.Length - 1) {
							index = i; //magic word is i == set.Length - 1
							break;
						}
					}
				}
				else {
					index = i;
					break;
				}
			}
		}
		return index;
	}

	private void InsertPartAtIndex(Part part, int index) {
		if(index >= 0 && index < set.Length) {
			bool destroyPart = false;
			if(set[index] != null) {
				// A second locomotive replaces the first, destroying it.
				if(part.IsMotorizedVehicle && set[index].IsMotorizedVehicle) {
					destroyPart = true;
				}
				else if(nrofPartsInSet > maxNrofPartsInSet) {
					destroyPart = true;
				}
			}

			if(destroyPart) {
				Destroy(set[index].GameObject);
				nrofPartsInSet--;
			}
			else {
				// Shifts later parts right to open the slot; the last entry is overwritten.
				for(int i = set.Length - 1; i > index; i--)
					set[i] = set[i - 1];
			}
			set[index] = part;
		}
	}
	
	#endregion

	#region Public utility functions
	System.Collections.IEnumerator FetchWaitingTrainFromPlayMode() {
		// Waits one frame after the state switch before reading the waiting train.
		yield return null;
		Part[] waitingTrain = TrainSetButton.GetWaitingTrainSet();
		
		if(waitingTrain != null && waitingTrain.Length > 0) {
			TrainSetManager.UnregisterTrainSet(waitingTrain);
			(waitingTrain[0].Vehicle as MotorizedVehicle).ClearFollowers();
			for(int i = 0; i < waitingTrain.Length; i++) {
				if(waitingTrain[i].Transform == null) {
					Debug.Log("NO transform :-O");
				} else if(waitingTrain[i].Transform.parent == null) {
					Debug.Log("No parent! :-O");
				}
				// Detaches the part and resets its scale before AddPartToSet parents it under
				// setGroup.
				waitingTrain[i].Transform.parent = null; 
				waitingTrain[i].Transform.localScale = Vector3.one;
				AddPartToSet(waitingTrain[i]);
			}
			// Snaps the loaded parts straight into place instead of lerping them.
			ArrangeSet();
		}

		SetButtonsAndSemaphore();
	}

	public bool SetHasLocomotive() {
		if(set[0] != null && set[0].IsMotorizedVehicle)
			return true;
		return false;
	}

	private void ArrangeSet() {
		Vector3[] unlerpedPositions = GetSetPartsUnlerpedPositions();
		for(int i = 0; i < maxNrofPartsInSet; i++) {
			if(set[i] != null) {
				set[i].Transform.localPosition = unlerpedPositions[i];
				set[i].Transform.localRotation = trackRotation;
			}
		}
		lerp = false;
	}

	private Vector3[] GetSetPartsUnlerpedPositions() {
		Vector3[] positions = new Vector3[maxNrofPartsInSet];
		// Centres the train on the group origin. With lengths 4 and 2, it starts at 3, so the
		// first part sits at 1 and the second at -2; empty slots get zero.
		float currLength = SetLength() / 2f;
		for(int i = 0; i < maxNrofPartsInSet; i++) {
			if(set[i] != null) {
				currLength -= set[i].Vehicle.Bounds.extents.z;
				positions[i] = Vector3.forward * currLength;
				currLength -= set[i].Vehicle.Bounds.extents.z;
			}
			else
				positions[i] = Vector3.zero;
		}
		return positions;
	}

	private Vector3[] GetLerpPositions() {
		Vector3[] lerpPositions = new Vector3[maxNrofPartsInSet];
		
		float currLength = SetLength() / 2f;
		for(int i = 0; i < maxNrofPartsInSet; i++) {
			if(set[i] != null) {
				currLength -= set[i].Vehicle.Bounds.extents.z;
				// Same spacing as the rest positions, but keeps each part's current x.
				lerpPositions[i] = new Vector3(set[i].Transform.localPosition.x, 0, currLength);
				currLength -= set[i].Vehicle.Bounds.extents.z;
			}
			else
				lerpPositions[i] = Vector3.zero;
		}
		return lerpPositions;
	}

	private float SetLength() {
		float length = 0;
		for(int i = 0; i < set.Length; i++) {
			if(set[i] != null)
				length += set[i].Vehicle.Bounds.size.z;
		}
		return length;
	}
	
	private int GetSetIndex(Part part) {
		for(int i = 0; i < set.Length; i++) {
			if(set[i] == part)
				return i;
		}
		return -1;
	}
	#endregion

	#region Properties
	public static Transform TrainGarageGroup {
		get { return instance.mTransform; }
	}

	public static Quaternion GetPartRotation() {
		return instance.trackRotation;
	}
	#endregion

	#region Protected utility functions
	public static Part[] GetCompletedTrainSet() {
		List<Part> completeSet = new List<Part>();

		// Takes the first nrofPartsInSet slots, which holds because removals and insertions keep
		// parts packed from slot 0.
		if(instance.nrofPartsInSet > 0 && instance.set[0].IsMotorizedVehicle) {
			for(int i=0; i<instance.nrofPartsInSet; i++) {
				completeSet.Add(instance.set[i]);
			}
			// Replaces the array so the garage no longer holds the returned parts.
			instance.Reset();
		}

		return completeSet.ToArray();
	}
	
	private void Reset() {
		nrofPartsInSet = 0;
		set = new Part[maxNrofPartsInSet];
		currentInsertIndex = -1;
	}
	#endregion

	private void OnDestroy() {
		// Clears the static reference and the event subscription so no destroyed instance is
		// reached.
		instance = null;

		GameEventManager.onSwitchedGameStateEvent -= HandleOnSwitchedGameStateEvent;
	}
}
