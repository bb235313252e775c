/*
 * Drives the lead vehicle of a train along a chain of curve paths on each physics step. It eases
 * the speed toward a target, advances a 0–1 parameter along the current path, and rolls onto the
 * next path with any leftover distance carried across. Speed passes from RequestTargetSpeed or
 * RequestedSpeed into targetSpeed, which is scaled by the flip sign and gated by
 * PathingCollisionHelper checks, then into _currentSpeed through DetermineSpeed. That speed moves
 * the position, the rotation and the chained followers. AttachToPath must run first, because
 * FixedUpdate returns while there is no path, and AddStateData and ApplyStateData save and restore
 * the motion fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathingAI : AI
{
    // Value to move the train from straight after startup
    public const float START_AT_PERCENT = 0.5f;
    public AudioSource engineAudioSource;
    public AudioClip engineStopSound;

	[Range(0.1f, 1.0f)]
	public float acceleration = 0.4f;
	[Range(-1f, 1f)]
	public float targetSpeed = 0.4f;
	/// <summary>
	/// Converts speed into path-parameter change per second, together with the path velocity and
	/// Time.deltaTime.
	/// </summary>
	public float speedMultiplier = 3f;
    private Ixrinix.Path _currentPath;
    private float _initialTargetSpeed;
    /// <summary>
    /// Speed asked for by player or docking code, before the flip sign is applied;
    /// RequestTargetSpeed snaps values inside ±0.2 to zero.
    /// </summary>
    private float _requestedSpeed;
    private float _currentSpeed;
    /// <summary>
    /// Sign of the current speed, +1 or -1; it keeps the previous sign while the speed is
    /// approximately zero.
    /// </summary>
    private int _currentHeading = 1;
    /// <summary>
    /// Sign applied to motion along the current path; it is reset from the speed sign whenever a
    /// new path is entered.
    /// </summary>
    private int _currentDir;
    /// <summary>
    /// -1 when the vehicle is turned around, otherwise 1; it multiplies the requested speed and the
    /// facing direction.
    /// </summary>
    private int _currentFlip;
    private int _lastHeading;
	private float _elapsedTime;
    /// <summary>
    /// World distance covered in the last physics step, including any overshoot carried onto a new
    /// path.
    /// </summary>
    private float _travelDistance;

    /// <summary>
    /// Set once a collision stop has been applied, so later steps can let the train reverse away
    /// from the obstacle.
    /// </summary>
    private bool _isForcedStop;
    private PathingCollisionHelper _collisionHelper;
    private PathingDockingHelper _dockingHelper;
    private bool _isPlayerControlling;
    private List<FollowerAI> _followerAIs = new List<FollowerAI>();
    private FollowerAI _rearmostFollower;
    [SerializeField]
    private LimitedStack<Ixrinix.Path> _forwardPathHistory = new LimitedStack<Ixrinix.Path>(4);
    private MotionState _motionState;

    private float _timeStep;

    private bool _collisionDetected;
    /// <summary>
    /// Distance reported by the collision check; below 1 it forces an immediate halt.
    /// </summary>
    private float _checkedDistance;
    private RaycastHit _vehicleHit;

    #region properties
    public float CurrentSpeed
    {
        get { return _currentSpeed; }
    }
    public Ixrinix.Path CurrentPath
    {
        get { return _currentPath; }
    }
    public int CurrentHeading
    {
        get { return _currentHeading; }
    }
	public int CurrentDir
	{
		get { return _currentDir; }
	}
	public int CurrentFlip
	{
		get { return _currentFlip; }
	}
	public bool IsFlipped
	{
		get { return _currentFlip < 0; }
        set 
        {
            if (value)
            {
                _currentFlip = -1;
            }
            else
            {
                _currentFlip = 1;
            }
        }
	}
	public float ElapsedTime
	{
		get { return _elapsedTime; }
	}
    public bool HasFollowers
    {
        get{return _followerAIs.Count > 0;}
    }
    public LimitedStack<Ixrinix.Path> ForwardPathHistory
    {
        get { return _forwardPathHistory; }
    }
    public bool IsPlayerControlling
    {
        get
        {
            // Reports false during the tutorial whatever the stored flag says.
            if (Tutorial.TutorialInProgress)
            {
                return false;
            }

            return _isPlayerControlling;
        }
    }
    public List<FollowerAI> FollowerAIs
    {
        get { return _followerAIs; }
    }
    public float RequestedSpeed
    {
        get { return _requestedSpeed; }
        set { _requestedSpeed = value; }
    }
    public PathingDockingHelper DockingHelper
    {
        get { return _dockingHelper; }
    }
    public FollowerAI RearmostFollower
    {
        get { return _rearmostFollower; }
    }
    public float TravelDistance
    {
        get { return _travelDistance; }
    }
    public float TimeStep
    {
        get { return _timeStep; }
    }
    #endregion

    #region UnityCallbacks
    protected override void Awake()
    {
        base.Awake();

        GameEventManager.onSwitchedGameStateEvent += OnGameStateChanged;
        GameEventManager.onVehicleDockingSpotReleaseVehicle += OnStationReleaseVehicle;

        // During the tutorial the train starts with zero speed. AttachToPath and
        // ResetTargetSpeedForStoppedAI reuse this value as the starting request.
        _initialTargetSpeed = Tutorial.TutorialInProgress ? 0 : targetSpeed;

        Debug.Log("Tutorial in progress (pathing ai) " + Tutorial.TutorialInProgress);

        // Both helpers receive this instance and are destroyed again in OnDestroy.
        _collisionHelper = gameObject.AddComponent<PathingCollisionHelper>();
        _collisionHelper.Init(this);

        _dockingHelper = gameObject.AddComponent<PathingDockingHelper>();
        _dockingHelper.Init(this);
    }

    private void OnGameStateChanged(GameState oldState, GameState newState)
    {
        // FixedUpdate stops running outside play mode, so UpdateEngineSound could not silence the
        // engine; it is stopped here instead.
        if (engineAudioSource != null && !(newState == GameState.PlayMode))
        {
            engineAudioSource.Stop();
        }
    }
    private void OnStationReleaseVehicle(VehicleDockingSpot spot)
    {
        // Every release event calls Go on this train's docking helper; the spot argument is not
        // checked.
        _dockingHelper.Go();
    }
    #endregion
    #region Methods
	public MotionState GetMotionState()
	{
		return _motionState;
	}
    public void TakeManualControl()
    {
        // The request becomes the current target scaled by the docking adjustment (snapped to zero
        // inside ±0.2), and targetSpeed is then set to that same value.
        RequestTargetSpeed(targetSpeed * _dockingHelper.DockingSpeedAdjust);
        targetSpeed = RequestedSpeed;
        _dockingHelper.TakeManualControl();
    }
    public void SetTrailerVehicleCollidersEnabled(bool isEnabled)
    {
        Vehicle.SetVehicleColliderEnabled(isEnabled);

        for (int i = 0; i < FollowerAIs.Count; i++)
        {
            FollowerAIs[i].Vehicle.SetVehicleColliderEnabled(isEnabled);
        }
    }
    public bool IsSpeedValueCloseToZero(float speed)
    {
        // Exclusive band: 0.19 counts as zero, 0.2 does not.
        return (speed > -0.2f && speed < 0.2f);
    }

    public float GetIndicatorSpeedForUIAnimations()
    {
        float speed = targetSpeed;
        if(IsSpeedValueCloseToZero(speed))
        {
            speed = 0;
        }
        return speed;
    }
    public void FlipMomentum()
    {
        // All three speeds are negated together, so the easing in DetermineSpeed continues from
        // the mirrored value instead of swinging across zero.
        targetSpeed *= -1;
        _currentSpeed *= -1;
        _requestedSpeed *= -1;
    }
    public void RequestTargetSpeed(float speed)
    {
        if (IsSpeedValueCloseToZero(speed))
        {
            speed = 0;
        }
        _requestedSpeed = speed;

        // In the tutorial the speed changes at once instead of being eased.
        if (Tutorial.TutorialInProgress)
        {
            _currentSpeed = _requestedSpeed;
        }
    }
    public void AddFollowerAI(FollowerAI followerAI)
    {
        // Sets the back reference; List.Add does not reject an entry that is already present.
        followerAI.Leader = this;
        _followerAIs.Add(followerAI);
    }
    public void RemoveFollowerAI(FollowerAI followerAI)
    {
        // Neither Leader nor _rearmostFollower is changed here.
        _followerAIs.Remove(followerAI);
    }
    public void ClearFollowerAIs()
    {
        _followerAIs.Clear();
    }
    public void SetPlayerInControl(bool enablePlayerControl)
    {
        _isPlayerControlling = enablePlayerControl;
    }
    public bool AttachToPath(Ixrinix.Path path, float elapsedTime = START_AT_PERCENT, bool flipped = false)
    {
        // Resets history, speed, forced stop, heading and direction to a clean start; flipped sets
        // the facing, and the request returns to the initial speed.
        _forwardPathHistory.Clear();

        _currentPath = path;

        _currentSpeed = 0;
        _isForcedStop = false;
        _currentHeading = 1;
        _currentDir = 1;
        _currentFlip = (flipped ? -1 : 1);
        _requestedSpeed = _initialTargetSpeed;

        PlaceOnPath(path, elapsedTime);

        // A flipped attach skips the placement collision check and only repositions the followers.
        return PlaceFollowers(!flipped);
    }
    private bool PlaceFollowers(bool needsPositionValidation)
    {
        // Returns false when the train would overlap something or a follower cannot be placed; in
        // that case the rearmost follower is not recomputed.
        bool validPlacement = !needsPositionValidation || (needsPositionValidation && IsValidPlacement());
        if (validPlacement && UpdateFollowers())
        {
            DetermineRearmostFollower();
            return true;
        }
       
        return false;
    }
    private bool IsValidPlacement()
    {
        // Sum of all vehicle lengths minus the leader's front part. Example: leader Length 4 with
        // FrontLength 1 and two followers of Length 3 gives 4+3+3-1 = 9.
        float trainLength = DeterminetrailerLength() - Vehicle.FrontLength;

        // The train's own colliders are disabled around the check so it cannot hit itself, and are
        // re-enabled right after.
        SetTrailerVehicleCollidersEnabled(false);
        bool validPlacement = !_collisionHelper.CheckPlacementCollision(trainLength);
        SetTrailerVehicleCollidersEnabled(true);

        return validPlacement;
    }
    private bool UpdateFollowers()
    {
        if (_followerAIs.Count > 0)
        {
            // Each follower gets the path and parameter by ref and returns the path it ended on,
            // which the next follower starts from. A null result aborts the remaining followers.
            float distanceBetweenFollowers = Vehicle.RearLength;
            Ixrinix.Path followerPath = _currentPath;
            float followerElapsedTime = _elapsedTime;

            for (int i = 0; i < _followerAIs.Count; i++)
            {
                followerPath = _followerAIs[i].UpdateFollower(followerPath, ref followerElapsedTime, ref distanceBetweenFollowers, i);

                //don't update any further if placement fails...
                if (followerPath == null)
                {
                    return false;
                }
            }
        }

        return true;
    }
    private void PlaceOnPath(Ixrinix.Path path, float elapsedTime)
    {
        _currentPath = path;
        _elapsedTime = elapsedTime;

        // Claims the block on the part at the end of the path.
        part.EnforceBlock(path.to.Part);

        // With speed at zero, DetermineHeading falls back to this value and yields +1.
        _lastHeading = 1;
        UpdatePositionInstantly(_elapsedTime);
        UpdateRotation(_elapsedTime);
        // After AttachToPath zeroed the speed, this moves it by at most one acceleration step
        // toward targetSpeed.
        _currentSpeed = DetermineSpeed();
        _currentHeading = DetermineHeading();

        //Replace the docking helper so it doesn't react to the placement event...
        if (_dockingHelper != null)
        {
            // The helper is replaced here and DetermineFollowerStorageTypes is then called on the
            // new instance.
            Destroy(_dockingHelper);
            _dockingHelper = gameObject.AddComponent<PathingDockingHelper>();
            _dockingHelper.Init(this);
        }

        _dockingHelper.DetermineFollowerStorageTypes();
    }
    #endregion

    #region CSD
    private float DeterminetrailerLength()
    {
        // Full length of the leader plus every follower.
        float length = Vehicle.Length;

        for (int i = 0; i < FollowerAIs.Count; i++)
        {
            length += FollowerAIs[i].Vehicle.Length;
        }

        return length;
    }
    #endregion
    
    private void UpdateMotionState()
    {
        // Events fire only on a change between running and stopped, judged by the ±0.2 band; other
        // states are left alone.
        switch (_motionState)
        {
            case MotionState.running:
                if (IsSpeedValueCloseToZero(_currentSpeed))
                {
                    GameEventManager.ThrowTrainStoppingEvent(Vehicle);
                    TutorialEventManager.ThrowTrainStoppingEvent(Vehicle);
                    _motionState = MotionState.stopped;
                }
                break;
            case MotionState.stopped:
                if(!IsSpeedValueCloseToZero(_currentSpeed))
                { 
                    GameEventManager.ThrowTrainStartingEvent(Vehicle);
                    TutorialEventManager.ThrowTrainStartingEvent(Vehicle);
                    _motionState = MotionState.running;
                }
                break;
        }
    }
	private void FixedUpdate()
	{
        // Nothing moves outside play mode or before a path has been attached.
        if (!GameController.InPlayMode || _currentPath == null)
        {
            return;
        }

		_currentSpeed = DetermineSpeed();

		// The previous heading is kept so DetermineHeading can fall back to it when the speed is
		// near zero.
		_lastHeading = _currentHeading;
		_currentHeading = DetermineHeading();

        float absSpeed = _currentSpeed < 0 ? -_currentSpeed : _currentSpeed ;

        bool previouslyCollidingWithObstacle = _collisionDetected;
        //also increase the check ahead distance depending on the speed (Pretty weird atm)
        if (_collisionHelper == null)
        {
            _collisionDetected = false;
            Debug.Log("Missing collisionHelper!");
        }
        else
        {
            // The look-ahead grows with speed: at absSpeed 0.4 it checks 2 + 0.8 = 2.8.
            _collisionDetected = _collisionHelper.CheckVehicleCollision(2 + absSpeed * 2, 0, out _vehicleHit, out _checkedDistance);
        }

        // Change in path parameter for this step. Example: speed 0.4, multiplier 3, direction 1
        // and deltaTime 0.02 give 0.024 times the path velocity.
        float rightHandedDelta = _currentSpeed * speedMultiplier * CurrentDir * Time.deltaTime * _currentPath.GetVelocity();

        float newElapsedOffset = _elapsedTime + rightHandedDelta;
        bool overlap = (newElapsedOffset < 0.0f || newElapsedOffset > 1.0f);

        float overlapCounter = 0;
        if (overlap)
        {
            // Parameter overshoot beyond either end, converted to length. Example: 0.98 + 0.05 =
            // 1.03 overshoots by 0.03, which on a path of length 50 is 1.5 units.
            overlapCounter = (newElapsedOffset < 0.0f) ? -newElapsedOffset : (newElapsedOffset - 1.0f);
            if (newElapsedOffset < -1.0f)
            {
                Debug.LogError("overlap bigger than curve!!");
            }

            overlapCounter *= _currentPath.GetGeneratedLength();
        }

        _elapsedTime += rightHandedDelta;
        
        rightHandedDelta = rightHandedDelta < 0 ? -rightHandedDelta : rightHandedDelta;

        // Runs after the parameter has advanced but before any switch to a new path.
        _dockingHelper.DockingUpdate();

        if (_elapsedTime < 0.0f || _elapsedTime > 1.0f)
        {
            // Distance still on the old path, which is the full step minus the overshoot; the
            // overshoot is added back after the switch.
            float newDist = rightHandedDelta * _currentPath.curve.GeneratedLength - overlapCounter;
            _travelDistance = newDist;

            // History is updated with the path being left, before _currentPath changes.
            UpdateForwardHistory(_currentPath);

            // Releases the old path's end block before claiming the next one.
            part.CeaseBlock(_currentPath.to.Part);

            _currentPath = _currentPath.GetNextPath(this, false);

            part.EnforceBlock(_currentPath.to.Part);

            // The direction on the new path follows the sign of the speed at the moment of
            // crossing.
            _currentDir = _currentSpeed < 0 ? -1 : 1;

            // The overshoot length becomes the start parameter. Example: 1.5 units on a new path
            // of length 30 gives 0.05.
            _elapsedTime = overlapCounter / _currentPath.curve.GeneratedLength;

            float overlapDist = _elapsedTime * _currentPath.curve.GeneratedLength;
            _travelDistance += overlapDist;
        }
        else
        {
            _travelDistance = rightHandedDelta * _currentPath.curve.GeneratedLength;
        }
        if(Tutorial.TutorialInProgress)
        {
            // The tutorial event fires only on the step where an obstacle first appears.
            if(!previouslyCollidingWithObstacle && _collisionDetected)
            {
                TutorialEventManager.ThrowDetectedObstacleEvent();
            }
        }
        _dockingHelper.DockingFixedUpdate();

        if (_collisionDetected)
        {
            // An obstacle closer than 1 halts the train at once instead of easing it to a stop.
            if (_checkedDistance < 1.0f)
            {
                _isForcedStop = true;
                targetSpeed = 0;
                _currentSpeed = 0;
            }

            // The first colliding step only zeroes the target. On later steps the target becomes
            // the request again if the requested direction opposes the heading, so the train can
            // back away; otherwise it stays zero. Example: heading +1 and request×flip = -0.4
            // gives target -0.4.
            if (!_isForcedStop)
            {
                _isForcedStop = true;
                targetSpeed = 0;
            }
            else
            {
                float direction = _requestedSpeed * _currentFlip < 0f ? -1 : 1;

                if (_currentHeading != direction)
                {
                    targetSpeed = _requestedSpeed * _currentFlip;
                }
                else
                {
                    targetSpeed = 0;
                }
            }
        }
        else
        {
            // A clear path releases the forced stop and restores the target from the request times
            // the flip.
            _isForcedStop = false;
            targetSpeed = _requestedSpeed * _currentFlip;
        }

        UpdateEngineSound();
		UpdateMotionState();
		// Transform is updated before the followers so they chain off the leader's new parameter.
		UpdatePosition(_elapsedTime);
		UpdateRotation(_elapsedTime);
		UpdateFollowers();

        
    }

    private void UpdateEngineSound()
    {
        if (engineAudioSource != null)
        {
            // Uses a narrower ±0.05 band than the ±0.2 zero band used elsewhere.
            bool speedIsNotZero = !IsSpeedValueCloseTo(_currentSpeed, 0.05f);
            if (speedIsNotZero)
            {
                float modPitch = Mathf.Sin(Time.time) * 0.05f;
                    // Pitch is 1 plus half the absolute speed plus a ±0.05 sine wobble; at speed
                    // 0.4 it is about 1.2.
                    engineAudioSource.pitch = 1 + (_currentSpeed < 0 ? -_currentSpeed : _currentSpeed) * 0.01f * 50 + modPitch;

                if (!_isEngineSoundPlaying)
                {
                    _isEngineSoundPlaying = true;
                    engineAudioSource.Play();
                }
            }
            else if (_isEngineSoundPlaying)
            {
                engineAudioSource.Stop();
                // Plays the stop clip once, on the transition to standing still.
                engineAudioSource.PlayOneShot(engineStopSound);
                _isEngineSoundPlaying = false;
            }
        }
    }

    private bool _isEngineSoundPlaying = false;
    public bool IsSpeedValueCloseTo(float speed, float halfSpan)
    {
        return (speed > -halfSpan && speed < halfSpan);
    }
    private void UpdateForwardHistory(Ixrinix.Path path)
    {
        // A positive heading×flip means moving in the vehicle's facing direction.
        if (_currentHeading * CurrentFlip > 0)
        {
            _forwardPathHistory.Push(path);
        }
        else if (_forwardPathHistory.Count > 0)
        {
            _forwardPathHistory.Pop();
        }
    }
    private float DetermineSpeed()
    {
        float accel;
        if (_dockingHelper.DockingSpeedAdjust < 1.0f)
        {
            // While docking reduces speed, a fixed fast rate of 3 per second is used.
            accel = 3;
        }
        else
        {
            accel = acceleration * 2;
        }

        // Example: from 0 toward 0.4 with an adjustment of 1, rate 0.8 and deltaTime 0.02, the
        // speed becomes 0.016.
        return Mathf.MoveTowards(_currentSpeed, targetSpeed * _dockingHelper.DockingSpeedAdjust, accel * Time.deltaTime);
    }

    public int DetermineHeading()
    {
        int heading;

        // Approximately only matches near-exact zero, unlike the ±0.2 band, so the heading follows
        // the sign as soon as the speed crosses it.
        if (Mathf.Approximately(CurrentSpeed, 0))
        {
            heading = _lastHeading;
        }
        else
        {
            heading = _currentSpeed < 0 ? -1 : 1;
        }

        return heading;
    }
    private void UpdatePosition(float elapsedTime)
    {
        _transform.position = _currentPath.GetGeneratedPoint(elapsedTime);
    }

    private void UpdatePositionInstantly(float elapsedTime)
    {
        _transform.position = _currentPath.GetGeneratedPoint(elapsedTime);
    }

    private void UpdateRotation(float elapsedTime)
    {
        // Negating any one of direction, flip or the path's reversed sign turns the facing by 180
        // degrees.
        Vector3 dir = _transform.position + (_currentPath.GetDirection(elapsedTime) * _currentDir * _currentFlip * _currentPath.ReversedInt);
        _transform.LookAt(dir, Vector3.up);
    }
    public void DetermineRearmostFollower()
    {
        if (_followerAIs.Count > 0)
        {
            // The rearmost follower is the last list entry; it is left unchanged when the list is
            // empty.
            _rearmostFollower = _followerAIs[_followerAIs.Count - 1];            
        }
    }
    public void SetFollowersVisible(bool isVisible)
    {
        for (int i = 0; i < _followerAIs.Count; i++)
        {
            // Null entries are skipped.
            if (_followerAIs[i] != null)
            {
                _followerAIs[i].Vehicle.Part.SetVisible(isVisible);
            }
        }
    }

    public void ResetTargetSpeedForStoppedAI(float requestedSpeedBeforeDocking)
    {
        // A non-zero speed from before docking wins. Otherwise a zero request falls back to the
        // initial speed, signed by the pre-docking direction; any other request is kept.
        if (!IsSpeedValueCloseToZero(requestedSpeedBeforeDocking))
        {
            _requestedSpeed = requestedSpeedBeforeDocking;
        }
        else if (IsSpeedValueCloseToZero(_requestedSpeed))
        {
            _requestedSpeed = _initialTargetSpeed * (_dockingHelper.TargetSpeedWasPositiveRightBeforeDocking ? 1 : -1);
        }
    }

    public void SetSpeedForSwappingWagons()
    {
        // Full magnitude 1, signed by the pre-docking direction.
        _requestedSpeed = 1 * (_dockingHelper.TargetSpeedWasPositiveRightBeforeDocking ? 1: -1);
    }

	public void OnPickUp()
	{
        part.CeaseAllBlocks();

        for (int i = 0; i < FollowerAIs.Count; i++)
        {
            FollowerAIs[i].LeaderPickUp();
        }
	}

    public float GetDistanceFromLeaderToTailVehicle(int followerIndex)
    {
        // The direction defaults to the sign of heading times flip.
        return GetDistanceFromLeaderToTailVehicle(followerIndex, CurrentHeading * CurrentFlip);
    }

    public float GetDistanceFromLeaderToTailVehicle(int followerIndex, int direction)
    {
         float distanceFromLeaderToTail = 0;
        if (HasFollowers)
        {
            bool goingBackwards = direction < 0;
            
            if (goingBackwards)
            {
                // Backward, distances are summed from the rear vehicle forward; the rear
                // follower's own index yields 0. Example with three followers and index 0:
                // follower 2 RearLength plus follower 1 Length plus follower 0 FrontLength.
                int backVehicleValue = FollowerAIs.Count - 1;
                if (followerIndex != backVehicleValue)
                {
                    for (int i = backVehicleValue; i >= 0; i--)
                    {
                        if (i == followerIndex)
                        {
                            if (i == backVehicleValue)
                            {
                                distanceFromLeaderToTail += FollowerAIs[i].Vehicle.RearLength;
                            }
                            else
                            {
                                distanceFromLeaderToTail += FollowerAIs[i].Vehicle.FrontLength;
                            }
                            break;
                        }
                        if (i == backVehicleValue)
                        {
                            distanceFromLeaderToTail += FollowerAIs[i].Vehicle.RearLength;
                        }
                        else
                        {
                            distanceFromLeaderToTail += FollowerAIs[i].Vehicle.Length;
                        }
                    }
                }
            }
            else
            {
                // Forward, distances are summed from the leader's rear. Example for index 1:
                // leader RearLength 1, follower 0 Length 3 and follower 1 FrontLength 1 give 5.
                distanceFromLeaderToTail += Vehicle.RearLength;
                for (int i = 0; i < FollowerAIs.Count; i++)
                {
                    if (i == followerIndex)
                    {
                        distanceFromLeaderToTail += FollowerAIs[i].Vehicle.FrontLength;
                        break;
                    }
                    distanceFromLeaderToTail += FollowerAIs[i].Vehicle.Length;
                }
            }
        }
        return distanceFromLeaderToTail;
    }

	public void Flip()
	{
        if (_currentPath != null)
        {
            Debug.Log("Flip");

            // A positive flip×direction product makes the reattachment flipped.
            bool flipped = _currentFlip * _currentDir > 0;
            part.CeaseAllBlocks();

            if (_followerAIs.Count > 0)
            {
                // The train is reattached at the rear follower's position, so its tail becomes the
                // head; the placement result is ignored.
                FollowerAI rearFollower = _followerAIs[_followerAIs.Count - 1];
                Ixrinix.Path path = rearFollower.CurrentPath;
                float elapsedTime = rearFollower.ElapsedTime;

                AttachToPath(path, elapsedTime, flipped);
            }
            else
            {
                Ixrinix.Path path = _currentPath;
                AttachToPath(path, _elapsedTime, flipped);
            }
        }
	}

    private void OnDestroy()
    {
        // Unsubscribes from the static events so they no longer call into this destroyed
        // component.
        GameEventManager.onVehicleDockingSpotReleaseVehicle -= OnStationReleaseVehicle;
        GameEventManager.onSwitchedGameStateEvent -= OnGameStateChanged;

        Destroy(_dockingHelper);
        Destroy(_collisionHelper);
    }

public override void AddStateData (PartStateData partStateData, LevelData levelData)
	{
		base.AddStateData (partStateData, levelData);
		partStateData.elapsedTime = _elapsedTime;
		partStateData.currentFlip = _currentFlip;
		partStateData.currentDir = _currentDir;
		partStateData.currentHeading = _currentHeading;
		partStateData.currentSpeed = _currentSpeed;
        partStateData.isForcedStop = _isForcedStop;
        partStateData.requestedSpeed = _requestedSpeed;
        // Stored as false when no path is attached.
        partStateData.currentPathIsReversed = _currentPath == null ? false : _currentPath.isReversed;
	}

	public override void ApplyStateData (PartStateData partStateData, LevelData levelData)
	{
		base.ApplyStateData (partStateData, levelData);

        _elapsedTime = partStateData.elapsedTime;

        // Casts downward from 10 units above the vehicle over 100 units. The first hit part with
        // snap points decides, and the search stops there even if it finds no path.
        RaycastHit[] hits = Physics.RaycastAll(new Ray(part.Transform.position + Vector3.up *  10.0F, Vector3.down), 100.0f);


        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider != null)
            {
                Part hitPart = ReferenceManager.GetPart(hits[i].collider);
                if (hitPart != null && hitPart.HasSnapPoints)
                {
                    SnapPoint snapPoint = ((VehicleMover)part.PartMover).GetClosestSnapPoint(part.Transform.position, hitPart.snapPoints);
                    if (snapPoint.CurrentPath != null)
                    {
                        Debug.Log("Found underlying path!");
                        // The saved reversed flag picks the snap point at the path's end or start,
                        // and that point's path is used.
                        snapPoint = partStateData.currentPathIsReversed ? snapPoint.CurrentPath.to : snapPoint.CurrentPath.from;

                        _forwardPathHistory.Clear();
                        AttachToPath(snapPoint.CurrentPath, _elapsedTime, partStateData.currentFlip < 0);
                        // AttachToPath resets direction, heading and speeds, so the saved values
                        // are written afterwards. The tutorial forces both speeds to zero, and the
                        // rotation is recomputed for the restored direction.
                        _currentDir = partStateData.currentDir;
                        _currentHeading = partStateData.currentHeading;
                        _currentSpeed = Tutorial.TutorialInProgress ? 0 : partStateData.currentSpeed;
                        _isForcedStop = partStateData.isForcedStop;
                        _requestedSpeed = Tutorial.TutorialInProgress ? 0 : partStateData.requestedSpeed;
                        UpdateRotation(_elapsedTime);
                    }
                    break;
                }
            }
        }
	}
}
