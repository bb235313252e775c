/*
 * Turns pointer presses, drags and releases on a part into pick-up, carry, drop and tap-to-rotate,
 * with different rules for build, play and train garage mode, and passes any event it does not use
 * on to the matching camera mover or to another part chosen by SetEventTarget. A press records a
 * PartState snapshot and, in play or garage mode, may pick the part up at once; in build mode the
 * pick-up waits for the drag to begin. Each drag step goes through Move, and release or drag end
 * goes through the drop method for the current mode. PickUp takes GameController.InteractionLock
 * under moveKey and sets Part.currentSelectedPart; each drop method releases the lock only when
 * that static still points at this part. Subclasses hook in through OnPickUp, OnMove, OnDrop,
 * SetEventTarget, TryRotate, TryFlip and ShouldFocusOnCameraViewInsteadOfZoom.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class PartMover : PartComponent,
IBeginDragHandler,
IDragHandler,
IEndDragHandler,
IPointerUpHandler,
IPointerDownHandler
{
	/// <summary>
	/// PickUp goes ahead only when TryLock succeeds with this key, and the three drop methods
	/// unlock with the same key.
	/// </summary>
	protected const string moveKey = "PartMover_Move";
	/// <summary>
	/// Init sets these on every call, leaving only build mode enabled, so a subclass that drags in
	/// play or garage mode has to set its flags after base Init.
	/// </summary>
	protected bool movableInPlayMode;
	protected bool movableInBuildMode;
	protected bool movableInTrainGarageMode;
	
	/// <summary>
	/// Index into part.rotationSteps of the step the next TryRotate applies; it is saved and
	/// restored through AddStateData and ApplyStateData.
	/// </summary>
	protected int rotationStepIndex;
	/// <summary>
	/// Degrees turned so far in one recursive TryRotate search; it caps the search at a full turn
	/// and is reset to 0 when the search ends.
	/// </summary>
	private float triedRotation;
	protected float pickupDelay = 0.15f;

	protected Transform mTransform;
	protected bool isPickedUp = false;
	private bool stopWaitingToPickUp;
	/// <summary>
	/// Depth from the play camera, passed as the z of ScreenToWorldPoint, at which a held part
	/// floats in play mode.
	/// </summary>
	protected float moveAtZ = 1.0f;
	/// <summary>
	/// Carry heights for build and garage mode, read once in Init from each mode's camera; MoveAtY
	/// picks one by state.
	/// </summary>
	protected float moveAtY_BuildMode;
	protected float moveAtY_TrainGarage;
	/// <summary>
	/// World point of the pointer at the last step; each step adds the pointer's change to the
	/// part's position, so the part keeps its grab offset instead of jumping onto the pointer.
	/// </summary>
	protected Vector3 lastPointerPosition;
	/// <summary>
	/// Kept by Move so the play-mode coroutine can project the pointer again while the camera zooms
	/// and no drag events arrive.
	/// </summary>
	protected Vector3 lastPointerScreenPosition;
	protected Vector3 dragDirection;
	protected bool getSafePositionOnDrop;
	/// <summary>
	/// Part whose events this mover handles; when the tutorial forbids interaction it is null, and
	/// then every handler does nothing.
	/// </summary>
	protected Part eventTarget;
	/// <summary>
	/// Snapshot taken on each press, before any pick-up changes position or scale;
	/// TryReturnToPickupState restores it when a build-mode drop ends in a collision.
	/// </summary>
	[HideInInspector] public PartState pickupState;

	public override void Init(Part initializer)
	{
		mTransform = transform;
		this.part = initializer;
		this.part.MakeMoveable(this);
		// With a build camera at y = 30, a held part is carried at y = 20; later camera height
		// changes do not alter this value.
		moveAtY_BuildMode = CameraManager.GetCameraMatchingGameState(GameState.BuildMode).transform.position.y - 10;
		moveAtY_TrainGarage = CameraManager.GetCameraMatchingGameState(GameState.TrainGarageMode).transform.position.y - 10;
		this.eventTarget = this.part;
		movableInBuildMode = true;
		movableInTrainGarageMode = false;
		movableInPlayMode = false;
	}

	public override void AddStateData(PartStateData partStateData, LevelData levelData)
	{
		partStateData.rotationStepIndex = rotationStepIndex;
	}

	public override void ApplyStateData(PartStateData partStateData, LevelData levelData)
	{
		rotationStepIndex = partStateData.rotationStepIndex;
	}

	private void Start()
	{
		if(part.CollisionDetector != null && part.CollisionDetector.keepTrackOfLastSafePosition)
		{
			getSafePositionOnDrop = true;
		}
	}

	/// <summary>
	/// Play-mode dragging needs the flag and also a camera that is in neither the First nor the
	/// EventView state.
	/// </summary>
	protected bool IsMoveableInPlayMode()
	{
		return movableInPlayMode &&
			CameraManager.PlayCameraMover.CurrentCameraState != CameraState.First &&
			CameraManager.PlayCameraMover.CurrentCameraState != CameraState.EventView;
	}
	
	/// <summary>
	/// The target is chosen first and may be cleared by the tutorial; only presses on this part
	/// itself go through the mode switch, and presses redirected to another part are forwarded to
	/// it.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		SetEventTarget();

		if (Tutorial.TutorialInProgress && !Tutorial.CanInteractWithPart(eventTarget))
		{
			eventTarget = null;
		}

		if(eventTarget == part)
		{
			if(part.DetectsCollision)
			{
				part.CollisionDetector.Reset();
			}

			// Taken before PickUp so the snapshot holds the part's state from before it was
			// lifted.
			pickupState = new PartState(part, eventData);

			switch(GameController.CurrentGameState)
			{
				case GameState.BuildMode:
					// Build mode never picks up on press; the press goes to the camera mover so it
					// can still become a pan, and OnBeginDrag decides about the pick-up.
					ExecuteEvents.Execute<IPointerDownHandler>(BuildModeCameraMover.GameObject, eventData, ExecuteEvents.pointerDownHandler);
					break;
				case GameState.PlayMode:
					// When the part is movable but the camera is in a state other than Third or
					// Zero, the press is neither used nor forwarded.
					if (IsMoveableInPlayMode() && !part.IsInteractionBlocked)
					{
						if (CameraManager.PlayCameraMover.CurrentCameraState == CameraState.Third ||
						    CameraManager.PlayCameraMover.CurrentCameraState == CameraState.Zero)
						{
							if (!Tutorial.TutorialInProgress)
							{
								ReleaseEventualTrainCameraView();
							}

							PickUp(eventData);

							// The coroutine runs while the camera is not yet zoomed in or is still
							// zooming, so the part stays under the pointer during the zoom.
							if (!CameraManager.PlayCameraMover.IsZoomedIn || CameraManager.PlayCameraMover.IsZooming(true))
							{
								StartCoroutine(AdaptToPlayCameraWhilePickedUp(eventData));
							}
						}
					}
					else
					{
						ExecuteEvents.Execute<IPointerDownHandler>(CameraManager.PlayCameraMover.gameObject, eventData, ExecuteEvents.pointerDownHandler);
					}
					break;
				case GameState.TrainGarageMode:
					if (movableInTrainGarageMode)
					{
						PickUp(eventData);
					}
					break;
			}
		}
		else if(eventTarget != null)
		{
			ExecuteEvents.Execute<IPointerDownHandler>(eventTarget.GameObject, eventData, ExecuteEvents.pointerDownHandler);
		}
	}

	/// <summary>
	/// Clears the play camera view only in the Third state and only when that view belongs to a
	/// vehicle part.
	/// </summary>
	private void ReleaseEventualTrainCameraView()
	{
		if(CameraManager.PlayCameraMover.CurrentCameraState == CameraState.Third &&
			CameraManager.PlayCameraMover.CurrentView != null &&
			CameraManager.PlayCameraMover.CurrentView.Part.IsVehicle)
		{
			CameraManager.PlayCameraMover.SetCameraView(null, true);
		}
	}

	/// <summary>
	/// In build mode a tap (no drag, nothing held) on a part outside a train set rotates it, or
	/// flips it if it cannot rotate; the early returns skip the drop branch. A press that did pick
	/// up is dropped here.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
		if(eventTarget == part)
		{
			stopWaitingToPickUp = true;

			switch(GameController.CurrentGameState)
			{
				case GameState.BuildMode:

					ExecuteEvents.Execute<IPointerUpHandler>(BuildModeCameraMover.GameObject, eventData, ExecuteEvents.pointerUpHandler);

					if(movableInBuildMode)
					{
						if (!eventData.dragging && !isPickedUp && !TrainSetButton.IsPartOfSet(part))
						{
							if (TryRotate())
							{
								RotationButton.Show(part);
								return;
							}
							else if (TryFlip())
							{
								return;
							}
						}

						if(isPickedUp)
						{
							DropBuildMode(eventData);
							RotationButton.Show(part);
						}
					}
					break;

				case GameState.PlayMode:

					if(IsMoveableInPlayMode())
					{
						if(isPickedUp)
						{
							DropPlayMode(eventData);
						}
					}
					else
					{
						ExecuteEvents.Execute<IPointerUpHandler>(CameraManager.PlayCameraMover.gameObject, eventData, ExecuteEvents.pointerUpHandler);
					}

					break;

				case GameState.TrainGarageMode:
					if (movableInTrainGarageMode && isPickedUp)
					{
						DropTrainGarageMode(eventData);
					}
					break;
			}
		}
		else if(eventTarget != null)
		{
			ExecuteEvents.Execute<IPointerUpHandler>(eventTarget.GameObject, eventData, ExecuteEvents.pointerUpHandler);
		}
	}

	/// <summary>
	/// Build-mode pick-up happens here and also needs the interaction lock to be open; if nothing
	/// was picked up, the drag is handed to the camera so it pans instead.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		if(eventTarget == part)
		{	
			stopWaitingToPickUp = true;

			switch(GameController.CurrentGameState)
			{
				case GameState.BuildMode:

					if(movableInBuildMode && !part.IsInteractionBlocked)
					{
						if(!isPickedUp && GameController.InteractionLock.IsOpen)
						{
							PickUp(eventData);
						}
					}

					if(!isPickedUp)
					{
						ExecuteEvents.Execute<IBeginDragHandler>(BuildModeCameraMover.GameObject, eventData, ExecuteEvents.beginDragHandler);
					}
					break;

				// In play mode the pick-up already happened on press, so this only forwards the
				// drag when the part is not movable at all.
				case GameState.PlayMode:
					if(!IsMoveableInPlayMode())
					{
						ExecuteEvents.Execute<IBeginDragHandler>(CameraManager.GetPlayCameraObject(), eventData, ExecuteEvents.beginDragHandler);
					}
					break;

				case GameState.TrainGarageMode:
					break;
			}
		}
		else if(eventTarget != null)
		{
			ExecuteEvents.Execute<IBeginDragHandler>(eventTarget.GameObject, eventData, ExecuteEvents.beginDragHandler);
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if(eventTarget == part)
		{
			switch(GameController.CurrentGameState)
			{
				case GameState.BuildMode:
					if(movableInBuildMode && isPickedUp)
					{
						Move(eventData);
					}
					else
					{
						ExecuteEvents.Execute<IDragHandler>(BuildModeCameraMover.GameObject, eventData, ExecuteEvents.dragHandler);
					}
					break;

				case GameState.PlayMode:
					if(IsMoveableInPlayMode() && isPickedUp)
					{
						Move(eventData);
					}
					else
					{
						ExecuteEvents.Execute<IDragHandler>(CameraManager.GetPlayCameraObject(), eventData, ExecuteEvents.dragHandler);
					}
					break;

				case GameState.TrainGarageMode:
					if(movableInTrainGarageMode && isPickedUp)
					{
						Move(eventData);
						// Garage mode also reports every drag step's screen position to
						// TrainGarage.
						TrainGarage.OnMovedPart(part, eventData.position);
					}
					break;
			}
		}
		else if(eventTarget != null)
		{
			ExecuteEvents.Execute<IDragHandler>(eventTarget.GameObject, eventData, ExecuteEvents.dragHandler);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if(eventTarget == part)
		{
			switch(GameController.CurrentGameState)
			{
				case GameState.BuildMode:
					if(movableInBuildMode && isPickedUp)
					{
						DropBuildMode(eventData);
						RotationButton.Show(part);
					}
					else
					{
						ExecuteEvents.Execute<IEndDragHandler>(BuildModeCameraMover.GameObject, eventData, ExecuteEvents.endDragHandler);
					}
					break;

				case GameState.PlayMode:
					if(IsMoveableInPlayMode() && isPickedUp)
					{
						DropPlayMode(eventData);
					}
					else
					{
						ExecuteEvents.Execute<IEndDragHandler>(CameraManager.GetPlayCameraObject(), eventData, ExecuteEvents.endDragHandler);
					}
					break;

				case GameState.TrainGarageMode:
					if(movableInTrainGarageMode && isPickedUp)
					{
						DropTrainGarageMode(eventData);
					}
					break;
			}
		}
		else if(eventTarget != null)
		{
			ExecuteEvents.Execute<IEndDragHandler>(eventTarget.GameObject, eventData, ExecuteEvents.endDragHandler);
		}
	}

	/// <summary>
	/// If TryLock fails, nothing changes and the part is not held. The sound is chosen in order:
	/// menu-created, human character, the part's own play-mode sound, default.
	/// </summary>
	public void PickUp(PointerEventData eventData, bool wasCreatedFromMenu = false)
	{
		if(GameController.InteractionLock.TryLock(moveKey))
		{
			isPickedUp = true;
			Part.currentSelectedPart = part;
			Part.lastHandledPart = part;
			// Replaced a few lines on in play mode, where the pointer is projected at moveAtZ
			// depth to match Move.
			lastPointerPosition = Camera.main.ScreenToWorldPoint(eventData.position);
			lastPointerScreenPosition = eventData.position;

			if (GameController.InBuildMode)
			{
				ForbiddenActionVisualizer.Attach(part);
				ForbiddenActionVisualizer.Show(false);
			}
			
			OnPickUp(eventData);

			if(wasCreatedFromMenu)
			{
				IxrinixAnalytics.CreatedObjectFromMenu(part.CleanName);
				AudioManager.Instance.PlaySFX(DefaultAudio.Instance.createPartAudio);
			}
			else if (part.IsCharacter && !part.IsAnimal)
			{
				part.Character.eventAudio.PlayCharacterPickupAudio();
			}
			else if(part.pickupAudio != null && GameController.InPlayMode)
			{
				AudioManager.Instance.PlaySFX(part.pickupAudio);
			}
			else
			{
				AudioManager.Instance.PlaySFX(DefaultAudio.Instance.pickupPartAudio);
			}

			if(GameController.InPlayMode)
			{
				Vector3 playCamPartScreenPos = Camera.main.WorldToScreenPoint(mTransform.position);
				// Keeps the part at its screen position but pulls it to moveAtZ in front of the
				// camera.
				Vector3 newPos = Camera.main.ScreenToWorldPoint(new Vector3(playCamPartScreenPos.x, playCamPartScreenPos.y, moveAtZ));
				Vector3 movePosition = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0));
				lastPointerPosition = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, moveAtZ));

				mTransform.position = newPos;
				// With zoomedInDistance 2, the scale is divided by 1.7; DropBuildMode sets the
				// scale back to one.
				mTransform.localScale /= CameraManager.Instance.zoomedInDistance * 0.85f;
				mTransform.LookAt(movePosition);
				mTransform.Rotate(Vector3.up, 180, Space.World);
				part.ShowShadow(false);
			}
			else
			{
				if (part.IsLandVehicle)
				{
					// Land vehicles are levelled to yaw only before being lifted to MoveAtY.
					mTransform.rotation = Quaternion.Euler(0, mTransform.eulerAngles.y, 0);
				}
				mTransform.position = new Vector3(mTransform.position.x, MoveAtY, mTransform.position.z);
			}

			if (GameController.InBuildMode)
			{
				// A pointer-up goes to the build camera so it stops treating the press as a pan
				// once the part is held.
				ExecuteEvents.Execute<IPointerUpHandler>(BuildModeCameraMover.GameObject, eventData, ExecuteEvents.pointerUpHandler);
				RotationButton.HideImmediate();
			}
			else if (GameController.InTrainGarageMode)
			{
				TrainGarage.OnPickedUpPart(part);
			}
		}
	}
	
	/// <summary>
	/// After one frame, a part that is neither character nor animal makes the camera focus a view
	/// or zoom at the pointer. The loop always runs once, then only while the camera is zooming,
	/// each frame projecting the saved screen position at moveAtZ again so the part follows the
	/// moving camera; it ends on drop, on leaving play mode or when zooming stops.
	/// </summary>
	private IEnumerator AdaptToPlayCameraWhilePickedUp(PointerEventData eventData)
	{
		yield return new WaitForEndOfFrame();
		
		if (!part.IsCharacter && !part.IsAnimal && !CameraManager.PlayCameraMover.IsZoomedIn)
		{
			CameraView view;
			if (ShouldFocusOnCameraViewInsteadOfZoom(out view))
			{
				CameraManager.SetPlayCameraView(view);
			}
			else
			{
				CameraManager.PlayCameraMover.ZoomIn(eventData);
			}
		}
		
		bool isFirstIteration = true;
		
		while (isPickedUp && GameController.InPlayMode)
		{
			if (isFirstIteration) { isFirstIteration = false; }
			else if (!CameraManager.PlayCameraMover.IsZooming(true)) { break; }
			
			Vector3 pointerPos = Camera.main.ScreenToWorldPoint(
				new Vector3(lastPointerScreenPosition.x, lastPointerScreenPosition.y, moveAtZ));
			Vector3 moveOffset = pointerPos - lastPointerPosition;
			mTransform.position += moveOffset;
			RotateTowardsCamera();
			
			lastPointerPosition = pointerPos;
			
			yield return null;
		}
	}

	public virtual void OnPickUp(PointerEventData eventData){}

	public void Move(PointerEventData eventData)
	{
		this.lastPointerScreenPosition = eventData.position;
		
		if (GameController.InPlayMode)
		{
			// Skipped while zooming, when the coroutine places the part instead.
			if (!CameraManager.PlayCameraMover.IsZooming(true))
			{
				Vector3 movePosition = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, moveAtZ));
				Vector3 moveOffset = movePosition - lastPointerPosition;
				mTransform.position += moveOffset;
				RotateTowardsCamera();
				
				lastPointerPosition = movePosition;
			}
		}
		else
		{
			Vector3 movePosition = Camera.main.ScreenToWorldPoint(eventData.position);
			// The pointer is pinned to the carry height, so dragDirection is measured in that
			// plane.
			movePosition.y = MoveAtY;

			// Offsetting from the point where picked up
			dragDirection = movePosition - lastPointerPosition;
			// Get move offset as worldspace units
			Vector3 moveOffset;
			if(GameController.InBuildMode)
			{
				// Build mode moves by the camera mover's conversion of the screen delta; garage
				// mode moves by the x and z of dragDirection.
				moveOffset = BuildModeCameraMover.GetPointerMovementDeltaAsUnits(eventData.delta);
			}
			else
			{
				moveOffset = new Vector3(dragDirection.x, 0, dragDirection.z);
			}
			// Move to new position
			mTransform.position += moveOffset;

			part.FloorShadow(true);
			part.FloorColliders(true);
			
			// Set new picked up from position
			lastPointerPosition = movePosition;
			
			// Scroll
			BuildModeCameraMover.ScrollAtFixedSpeed(this, dragDirection, eventData);
		}

		if(GameController.InBuildMode)
		{
			// While moving, the forbidden marker shows whether the current spot overlaps anything;
			// characters and grass tiles are not checked.
			if (part.DetectsCollision && !part.IsCharacter && !part.IsGrassTile)
			{
				bool overlapping = !part.CollisionDetector.CheckIfCurrentPositionIsSafe();
				ForbiddenActionVisualizer.Show(overlapping);
			}
		}

		OnMove(eventData);
	}
	
	/// <summary>
	/// Points the forward axis at the camera, then turns it half a turn about world up.
	/// </summary>
	private void RotateTowardsCamera()
	{
		mTransform.LookAt(Camera.main.transform.position, Vector3.up);
		mTransform.Rotate(new Vector3(0, 180, 0), Space.World);
	}

	public virtual void OnMove(PointerEventData eventData) {}
	
	/// <summary>
	/// A drop over the touch shield destroys the part; a null eventData counts as not over it.
	/// Otherwise the part is set on the ground: trains keep their height, land vehicles go to y 0.1
	/// and all others to 0, then the position is clamped into world bounds, and a drop that still
	/// collides returns the part to its snapshot.
	/// </summary>
	public void DropBuildMode(PointerEventData eventData)
	{
		isPickedUp = false;
		BuildModeCameraMover.StopScrollingAtFixedSpeed();
		ForbiddenActionVisualizer.Detach();

		if (part.Transform.localScale != Vector3.one)
		{
			iTween.Stop(part.GameObject);
			part.Transform.localScale = Vector3.one;
		}
		
		if(eventData == null || !BuildGUI.PointerIsOverTouchShield(eventData))
		{
			OnDrop(eventData);

			part.ShowShadow(true);
			part.FloorShadow(false);
			part.FloorColliders(false);

			if (part.IsCharacter && !part.IsAnimal)
			{
				part.Character.eventAudio.PlayCharacterDropAudio();
			}
			else if(part.dropAudio != null)
			{
				AudioManager.Instance.PlaySFX(part.dropAudio);
			}
			else
			{
				AudioManager.Instance.PlaySFX(DefaultAudio.Instance.dropPartAudio);
			}

			if (!part.IsInContainer())
			{
				Vector3 setPosition = mTransform.position;
				if (part.IsTrain)
				{
					setPosition.y = mTransform.position.y;
				}
				else if (part.IsLandVehicle)
				{
					setPosition.y = 0.1f;
				}
				else
				{
					setPosition.y = 0;
				}
				mTransform.position = setPosition;

				// Snapping movers and smart water skip the world-bounds clamp.
				if(part.DetectsCollision && !(this is SnappingPartMover) && !part.IsSmartWater)
				{
					mTransform.position = part.CollisionDetector.GetPlacementPositionWithinWorldBounds(setPosition);
				}

				if (part.DetectsCollision && part.CollisionDetector.GetNrofCollidingObjects() > 0)
				{
					TryReturnToPickupState();
				}
				else if(Part.IsMotorizedVehicle)
				{
					GameEventManager.ThrowOnPlayCharacter2DAnimationEvent(Character2D.AnimationType.Wave);
				}
				else
				{
					GameEventManager.ThrowOnPlayCharacter2DAnimationEvent(Character2D.AnimationType.Happy);
				}
			}
			else
			{
				GameEventManager.ThrowOnPlayCharacter2DAnimationEvent(Character2D.AnimationType.Happy);
			}
		}
		else
		{
			AudioManager.Instance.PlaySFX(DefaultAudio.Instance.destroyPartAudio);
			GameEventManager.ThrowOnPlayCharacter2DAnimationEvent(Character2D.AnimationType.Suprised);

			Destroy(part.GameObject);
		}

		if(Part.currentSelectedPart == part)
		{
			Part.currentSelectedPart = null;
			GameController.InteractionLock.Unlock(moveKey);
		}
	}

	/// <summary>
	/// Restores the snapshot and runs OnDrop with the press's pointer data, then grounds the part
	/// at y 0 unless it sits in a container; with no snapshot the part is destroyed.
	/// </summary>
	public void TryReturnToPickupState()
	{
		if(pickupState != null)
		{
			if(pickupState.returnToTrainGarage)
			{
				(this as VehicleMover).ReturnToTrainGarage();
			}
			else
			{
				var pointerData = pickupState.pointerEventData;
				pickupState.ApplyTo(part);

				OnDrop(pointerData);

				if (!part.IsInContainer())
				{
					Vector3 setPosition = mTransform.position;
					setPosition.y = 0;
					mTransform.position = setPosition;
				}
			}
		}
		else
		{
			GameEventManager.ThrowOnPlayCharacter2DAnimationEvent(Character2D.AnimationType.Suprised);

			Destroy(part.GameObject);
		}
	}

	/// <summary>
	/// Like the build drop but with no ground snapping, bounds clamp or collision check.
	/// </summary>
	public void DropTrainGarageMode(PointerEventData eventData)
	{
		isPickedUp = false;
		
		if(eventData == null || !BuildGUI.PointerIsOverTouchShield(eventData))
		{
			if (part.trainGarageDropAudio != null) AudioManager.Instance.PlaySFX(part.trainGarageDropAudio);
			else AudioManager.Instance.PlaySFX(DefaultAudio.Instance.trainGarageDropAudio);
			
			OnDrop(eventData);
			
			if(Part.IsMotorizedVehicle)
			{
				GameEventManager.ThrowOnPlayCharacter2DAnimationEvent(Character2D.AnimationType.Happy);
			}
			else
			{
				GameEventManager.ThrowOnPlayCharacter2DAnimationEvent(Character2D.AnimationType.Suprised);
			}
		}
		else
		{
			Destroy(part.GameObject);

			GameEventManager.ThrowOnPlayCharacter2DAnimationEvent(Character2D.AnimationType.Suprised);
		}

		if(Part.currentSelectedPart == part)
		{
			Part.currentSelectedPart = null;
			GameController.InteractionLock.Unlock(moveKey);
		}
	}
	
	/// <summary>
	/// Play-mode drops have no touch-shield deletion and no position adjustment.
	/// </summary>
	public void DropPlayMode(PointerEventData eventData)
	{
		isPickedUp = false;
		
		part.ShowShadow(true);
		
		OnDrop(eventData);

		if (part.IsCharacter && !part.IsAnimal)
		{
			part.Character.eventAudio.PlayCharacterDropAudio();
		}
		else if(part.dropAudio != null)
		{
			AudioManager.Instance.PlaySFX(part.dropAudio);
		}
		else
		{
			AudioManager.Instance.PlaySFX(DefaultAudio.Instance.dropPartAudio);
		}

		if(Part.currentSelectedPart == part)
		{
			Part.currentSelectedPart = null;
			GameController.InteractionLock.Unlock(moveKey);
		}
	}

	public virtual void OnDrop(PointerEventData eventData){}
	
	public virtual bool IgnoreCollisionWith(Part otherPart)
	{
		return false;
	}

	/// <summary>
	/// Destroys the held part and clears both statics.
	/// </summary>
	public static void DestroyCurrentSelectedPart()
	{
		if(Part.currentSelectedPart != null)
		{
			GameObject.Destroy(Part.currentSelectedPart.GameObject);
			Part.lastHandledPart = null;
			Part.currentSelectedPart = null;
		}
	}


	/// <summary>
	/// Adds the camera's movement to the part so it keeps its place on screen; uses transform when
	/// Init has not cached it yet.
	/// </summary>
	public virtual void OnMovedCamera(Vector3 deltaPosition)
	{
		if(mTransform == null)
		{
			mTransform = transform;
		}

		mTransform.position += deltaPosition;
	}

	/// <summary>
	/// Either destroys this part when it overlaps anything, or immediately destroys every part it
	/// overlaps.
	/// </summary>
	public void HandleOverlappingPartsOnDrop(bool destroyThisOnCollision)
	{
		Debug.Log("Does anyone ever call me????????????????????????????????????????????????????????");
		List<Part> overlappingParts = part.GetOverlappingParts();
		
		if(overlappingParts.Count > 0)
		{
			if(destroyThisOnCollision)
			{
				GameObject.Destroy(part.GameObject);
				return;
			}
			else
			{
				for(int i = 0; i < overlappingParts.Count; i++)
				{
					GameObject.DestroyImmediate(overlappingParts[i].GameObject);
				}
			}
		}
	}

	/// <summary>
	/// Applies the current step and, while the part still collides and less than a full turn has
	/// been tried, recurses with the next step. With steps {90, 90, 90, 90} a part blocked
	/// everywhere turns four times, triedRotation reaches 360, and it returns true anyway. It
	/// returns false only when the part cannot rotate.
	/// </summary>
	public virtual bool TryRotate()
	{
		if (part.CanRotate)
		{
			if (part.IsLandVehicle)
			{
				// Snaps the yaw to the nearest multiple of 90; 134° gives round(1.49) = 1, so 90°.
				mTransform.rotation = Quaternion.Euler(0, Mathf.Round(mTransform.eulerAngles.y / 90) * 90, 0);
			}
			// isPickedUp is true only for the OnDrop(null) call, which lets subclasses react to
			// the turn as to a drop.
			isPickedUp = true;
			mTransform.Rotate(Vector3.up, part.rotationSteps[rotationStepIndex]);
			triedRotation += part.rotationSteps[rotationStepIndex];
			OnDrop(null);
			isPickedUp = false;
			// The index moves on even when the search stops, so the next tap starts from the
			// following step.
			rotationStepIndex = GetNextRotationStepIndex(rotationStepIndex);

			// turn on until a step is free, at most once round
			if (part.DetectsCollision && part.CollisionDetector.GetNrofCollidingObjects() > 0 && triedRotation < 360f)
			{
				return TryRotate();
			}
			else
			{
				triedRotation = 0f;
				return true;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Wraps at the array end; with four steps, index 3 goes to 0.
	/// </summary>
	protected int GetNextRotationStepIndex(int currentStepIndex)
	{
		int nextIndex = currentStepIndex + 1;
		if(nextIndex == part.rotationSteps.Length)
		{
			nextIndex = 0;
		}
		
		return nextIndex;
	}

	public virtual bool TryFlip()
	{
		return false;
	}
	
	/// <summary>
	/// Default target is this part; overrides can point events at another part.
	/// </summary>
	protected virtual void SetEventTarget()
	{
		this.eventTarget = this.part;
	}
	
	/// <summary>
	/// By default no view is chosen, so the coroutine zooms in.
	/// </summary>
	protected virtual bool ShouldFocusOnCameraViewInsteadOfZoom(out CameraView view)
	{
		view = null;
		return false;
	}

	/// <summary>
	/// Setting this changes only the flag; it neither takes nor releases the interaction lock and
	/// leaves Part.currentSelectedPart alone.
	/// </summary>
	public bool IsPickedUp
	{
		get { return isPickedUp; }
		set { isPickedUp = value; }
	}

	public Transform Transform
	{
		get { return mTransform; }
	}

	/// <summary>
	/// Position dropped to y = 0.
	/// </summary>
	public Vector3 FlatPosition
	{
		get
		{
			Vector3 pos = mTransform.position;
			pos.y = 0;
			return pos;
		}
	}

	/// <summary>
	/// Play mode and any other state carry at height 0.
	/// </summary>
	private float MoveAtY
	{
		get
		{
			if(GameController.InBuildMode)
			{
				return moveAtY_BuildMode;
			}
			else if(GameController.InTrainGarageMode)
			{
				return moveAtY_TrainGarage;
			}
			else
			{
				return 0;
			}
		}
	}

	/// <summary>
	/// Reads only the flags; unlike IsMoveableInPlayMode it ignores the camera state, and any other
	/// state returns false.
	/// </summary>
	public bool MoveableInCurrentGameState()
	{
		switch(GameController.CurrentGameState)
		{
			case GameState.BuildMode:
				return movableInBuildMode;
			case GameState.PlayMode:
				return movableInPlayMode;
			case GameState.TrainGarageMode:
				return movableInTrainGarageMode;
			default:
				return false;
		}
	}

	public void ShowRotationGUI()
	{
	}
}
