/*
 * Drives a rotatable crane from HUD input. The slider sets a requested speed, which Update turns
 * each frame into a clamped target yaw and then eases onto the rotation transform; engine audio
 * follows that movement. The lift button starts one overridable coroutine and locks rotation while
 * it runs. Update also calls a pickup hook that is empty here. Init registers the part as crane
 * and HUD component, and Start queues it as a mission target and subscribes to game state changes,
 * which OnDestroy undoes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Base class for the different crane types. Handles basic functionality like rotation, cranelift button state and 
/// hud connectivity, the concrete implementation are different between types.
/// </summary>
public class Crane : PartComponent, IHUDComponent
{
	public enum CraneState
	{
		Stopped,
		Up,
		Down
	}

	public Transform magnet;
	public Transform craneRotationTransform;
	public float rotationSpeedModifier = 20f;
	public Vector2 limits = new Vector2(-100, 100);
	public float magnetMaxDistance = 3f;

	protected float magnetMaxDistanceDivisor;
	protected float _magnetCurrentDistance;
	protected float magnetTargetDistance;

	protected CraneHUD _attachedHUD;

	protected float _requestedMovement;
	protected float _currentAngle;
	protected float _targetAngle;
	protected Part eventTarget;
	protected Cargo _heldCargo;
	protected bool _rotationLocked;
	protected IEnumerator _craneRoutine;
	protected CraneState _currentCraneState = CraneState.Stopped;
	protected bool _isCraneEngineStopped = true;

	public AudioSource engineAudioSource;
	public AudioClip engineStopSound;
	protected bool _isAtRotationLimit;

	protected virtual void Start()
	{
		// Stored as a reciprocal so that later code can multiply instead of divide.
		magnetMaxDistanceDivisor = 1 / magnetMaxDistance;
		MissionManager.AddPartToMissionTargetQueue(part);

		GameEventManager.onSwitchedGameStateEvent += OnGameStateChanged;
	}

	public override void Init(Part initializer)
	{
		base.Init(initializer);

		part.MakeCrane(this);
		part.MakeHUDComponent(this);

		MissionManager.RegisterCrane(part);
	}

	protected virtual void SetEventTarget()
	{
		eventTarget = part;
	}

	public void AttachHUD(HUD hud)
	{
		// hud must be a CraneHUD, because any other type casts to null and the next call throws.
		_attachedHUD = hud as CraneHUD;
		_attachedHUD.Activate(part);
	}

	public void DetachHUD()
	{
		_attachedHUD.Deactivate(part);
		_attachedHUD = null;
	}

	public float GetCraneRotation()
	{
		return craneRotationTransform.rotation.eulerAngles.y;
	}

	public bool IsSpeedValueCloseToZero(float speed)
	{
		// A dead zone of ±0.2, so a slider value of 0.15 counts as no movement.
		return speed > -0.2f && speed < 0.2f;
	}

	bool IsAngularVelocityCloseToZero(float speed)
	{
		return speed > -0.01f && speed < 0.01f;
	}

	public void OnLiftButtonClick()
	{
		StartCraneRoutine();
	}

	public void StartCraneRoutine()
	{
		// The lock and the stored routine together keep a second press from starting another
		// routine while one is held.
		if (!_rotationLocked && _craneRoutine == null)
		{
			_rotationLocked = true;

			_craneRoutine = CraneRoutine();
			StartCoroutine(_craneRoutine);
		}
	}

	public virtual IEnumerator CraneRoutine()
	{
		yield return null;
	}

	public void OnSliderDragEnd()
	{
		_requestedMovement = 0;
	}

	public void OnRotationValueChanged(float newValue)
	{
		_requestedMovement = IsSpeedValueCloseToZero(newValue) ? 0 : newValue;
	}

	public void OnSwitchWagonButtonClick()
	{
		// Only cranes on a vehicle docking spot pass commands to a docked vehicle, and only when
		// one is docked.
		if(part.IsVehicleDockingSpot)
		{
			Debug.Log("switch wagon!");
			MotorizedVehicle vehicle = part.VehicleDockingSpot.DockedVehicle;
			if(vehicle != null)
			{
				vehicle.PathingAI.DockingHelper.SwitchWagon();
			}
		}
	}

	public void OnTrainGoButtonClick()
	{
		if(part.IsVehicleDockingSpot)
		{
			Debug.Log("go!");
			MotorizedVehicle vehicle = part.VehicleDockingSpot.DockedVehicle;
			if(vehicle != null)
			{
				vehicle.PathingAI.DockingHelper.Go();
			}
		}
	}

	void Update()
	{
		DoCraneRotation();
		DoCranePickup();
	}

	protected virtual void DoCraneRotation()
	{
		if (!_rotationLocked)
		{
			// The sign is inverted and the value scaled; for example, 0.5 with a modifier of 20
			// gives a step of -10.
			_currentAngle = _requestedMovement * -1 * rotationSpeedModifier;

			// This advances the target by step × deltaTime × 4 each frame, which at 60 fps is
			// about -0.67 degrees for a step of -10.
			_targetAngle = Mathf.LerpAngle(_targetAngle, _targetAngle + _currentAngle, Time.deltaTime * 4);

			// Checked before clamping, so it is true only while the input pushes past a limit, and
			// it silences the engine there.
			_isAtRotationLimit = _targetAngle < limits.x || _targetAngle > limits.y;

			_targetAngle = Mathf.Clamp(_targetAngle, limits.x, limits.y);

			Quaternion targetRotation = Quaternion.Euler(0, _targetAngle, 0);
			// The transform eases toward the target, so the visible rotation lags the target
			// angle.
			Quaternion craneRotation = Quaternion.Slerp(craneRotationTransform.localRotation, targetRotation, Time.deltaTime * 6);
			craneRotationTransform.localRotation = craneRotation;
		}

		UpdateEngineSound();
	}

	void OnGameStateChanged(GameState oldState, GameState newState)
	{
		if(engineAudioSource != null)
		{
			// Leaving play mode stops the engine loop.
			if(newState != GameState.PlayMode)
			{
				engineAudioSource.Stop();
			}
		}
	}

	void UpdateEngineSound()
	{
		if(engineAudioSource != null)
		{
			// Sound plays only while movement is requested and the crane is not pressing against a
			// limit.
			bool shouldPlaySound = !IsSpeedValueCloseToZero(_requestedMovement) && !_isAtRotationLimit;

			if(shouldPlaySound)
			{
				if(!engineAudioSource.isPlaying)
				{
					_isCraneEngineStopped = false;
					engineAudioSource.Play();
				}
			}
			else
			{
				// The flag makes the stop clip play once per stop instead of every frame.
				if(engineAudioSource.isPlaying && !_isCraneEngineStopped)
				{
					_isCraneEngineStopped = true;
					engineAudioSource.Stop();

					engineAudioSource.PlayOneShot(engineStopSound);
				}
			}
		}
	}

	protected virtual void DoCranePickup()
	{
	}

	protected virtual bool IsPointInDistanceOfCargoSlot(Vector3 point, CargoContainer cargoContainer, out int indexOfSlot)
	{
		indexOfSlot = -1;

		// Returns the first slot within 0.3 units in the horizontal plane, ignoring height, and
		// leaves the index at -1 when no slot is close enough.
		for(int i = 0; i < cargoContainer.cargoSlots.Length; ++i)
		{
			float distance = Utilities.DistanceXZ(cargoContainer.cargoSlots[i].position, point);

			if(distance <= 0.3f)
			{
				indexOfSlot = i;

				return true;
			}
		}

		return false;
	}

	protected virtual void OnDestroy()
	{
		GameEventManager.onSwitchedGameStateEvent -= OnGameStateChanged;
	}
}
