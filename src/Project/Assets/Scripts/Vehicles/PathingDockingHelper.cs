using UnityEngine;
using System.Collections.Generic;
using Ixrinix;

public class PathingDockingHelper : MonoBehaviour
{
	private PathingAI _pathingAI;

	private Part _dockingPart;
	private Part _lastDockingPart;

	// Manual Docking
	private bool _isManuallyDocked;
	
	// AI Docking
	private float _dockingSpeedAdjust = 1f;
	private float _dockingDistance;

	private bool _isDocked;
	private float _remainingDistance;
	private float _distanceDivisor = 1f;

	private const float MAX_DOCKED_TIME = 3f;
	private float _dockedTime = 0f;
	private DockingStatus status;

	private static float _detectionRange = 6f;
	private static int _detectionTrackLimit = 10;

	private CameraMover _playCameraMover;

	private enum DockingStatus
	{
		Roaming,
		Docking,
		Undocking,
		Docked,
		SwitchingWagon,
	}

	private bool _isOnDockingPart = false;
	private float _requestedSpeedBeforeDocking;
	private bool _isMomentumFlipped = false;

	private int _currentCargoIndex = -1;
	private int _currentCharacterIndex = -1;
	private List<int> _followerIndexWithCargoContainers = new List<int>();
	private List<int> _followerIndexWithCharacterContainers = new List<int>();
	public float DockingSpeedAdjust{get{return _dockingSpeedAdjust;} set{_dockingSpeedAdjust = value;}}
	private bool _targetSpeedWasPositiveBeforeDocking = true;

	public bool TargetSpeedWasPositiveRightBeforeDocking {get{ return _targetSpeedWasPositiveBeforeDocking;}}

	void Start()
	{
		_playCameraMover = CameraManager.PlayCameraMover;
	}

	// Methods

	/// <summary>
	/// Gives a <see cref="PathingAI"/> instance to this docking helper so it knows how to use it.
	/// </summary>
	/// <param name="pathingAI"><see cref="PathingAI"/> instance to use.</param>
	public void Init(PathingAI pathingAI)
	{
		_pathingAI = pathingAI;
	}

	public void DockingFixedUpdate()
	{
		if (!_pathingAI.HasFollowers && !_pathingAI.Part.IsCharacterContainer)
		{ // Nothing to dock to with only a locomotive
		}
		else if (_pathingAI.IsPlayerControlling)
		{
			ManualDocking();
		}
		else
		{
			AI_Docking();
		}
	}

	public void DockingUpdate()
	{
		// Manual is done in fixedupdated as its movement based rather than frame based.
		if (_isDocked && _dockedTime < MAX_DOCKED_TIME)
		{
			_dockedTime += Time.deltaTime;
		}

		if (!_pathingAI.IsPlayerControlling)
		{ // Do docking lerping in regular Update (to fit with AI's regular Update
			if (status == DockingStatus.Docking && _isOnDockingPart)
			{
				// adjust speed
				_remainingDistance -= _pathingAI.TravelDistance;
				AdjustToDockingSpeed(_remainingDistance);
			}
			if (status == DockingStatus.SwitchingWagon)
			{
				SwitchingWagonSpot();
			}

		}
	}

	public void TakeManualControl()
	{
		_dockingSpeedAdjust = 1f;
	}
	
	private void ResetDocking()
	{
		_dockingSpeedAdjust = 1f;

		_dockingPart = null;
		_isDocked = false;
		_isManuallyDocked = false;
		_isOnDockingPart = false;
		ResetFlippedMomentum();
		status = DockingStatus.Roaming;
	}

	private void ResetFlippedMomentum()
	{
		if (_isMomentumFlipped)
		{
			_isMomentumFlipped = false;
			_pathingAI.FlipMomentum();
		}
	}

	#region Manual Stuff
	private void ManualDocking()
	{
		if (_pathingAI.IsSpeedValueCloseToZero(_pathingAI.CurrentSpeed))
		{ // went down enough to 0, dock if possible else keep trying to dock
			if (status != DockingStatus.Roaming)
			{
				status = DockingStatus.Roaming;
			}
		  if (!_isDocked)
			{ // we can't be docked if we're going to go undocked, so only check docking if we haven't docked already

				_targetSpeedWasPositiveBeforeDocking = _pathingAI.CurrentHeading > 0;
				if(_dockingPart == null)
				{ // be sure some parts of code isn't repeated multiple times
					_dockingPart = GetFirstDetectedVehiclePartWithDocking();
					if (_dockingPart == null)
					{
						_isDocked = false;
					}
					else
					{
						_isDocked = _dockingPart.VehicleDockingSpot.TryDockVehicle(_pathingAI.Vehicle as MotorizedVehicle);
						if (_isDocked)
						{
							// determine cargo index for manual mode
							DetermineTailVehicleIndexForManualStop(_dockingPart, _pathingAI.CurrentHeading);

							_isManuallyDocked = true;
							_dockedTime = 0f;
						}
						else
						{
							ResetDocking();
						}
					}
				}
			}
		}
		else
		{
			if (_isDocked)
			{
				_isManuallyDocked = false;
				_isDocked = false;
				_isOnDockingPart = false;
				_dockingSpeedAdjust = 1f;
			}
			// From AI to manual
			if (_dockingPart != null)
			{
				_lastDockingPart = _dockingPart;
				_dockingPart = null;
			}
		}
	}
	#endregion

	#region AI Docking

	private void AI_Docking()
	{
		switch (status)
		{
		case DockingStatus.Roaming:
			Roaming();
			break;
		case DockingStatus.Docking:
			Docking();
			break;
		case DockingStatus.Docked:
			Docked();
			break;
		case DockingStatus.SwitchingWagon:
			break;
		case DockingStatus.Undocking:
			Undocking ();
			break;
		}
	}

	private void Roaming()
	{
		if (!_isDocked)
		{
			float distance;
			_dockingPart = DetectDockingSpot(out distance, out _isOnDockingPart);
			if (_dockingPart != null && distance > 0)
			{ // we checked forward from leader, so whatever's found is in front.
				status = DockingStatus.Docking;
				_dockingDistance = distance;
				_remainingDistance = distance;
				_distanceDivisor = 1f / distance;
				if (Tutorial.TutorialInProgress)
				{
					TutorialEventManager.ThrowTrainDetectedDockingSpotEvent();
				}
			}
		}
	}

	private void Docking()
	{
		if (!_isOnDockingPart)
		{
			Part detectedPart = DetectDockingSpot(out _remainingDistance, out _isOnDockingPart);
			if (detectedPart != null && detectedPart == _dockingPart)
			{ // we checked forward from leader, so whatever's found is in front.
				AdjustToDockingSpeed(_remainingDistance);
			}
			else
			{ // something happened, go back to roaming
				status = DockingStatus.Roaming;
			}
		}
	}

	private void AdjustToDockingSpeed(float remainingDistance)
	{
		float result = remainingDistance * _distanceDivisor;

		result = Mathf.Clamp01(EaseOutExpo(0f, 1f, result));
		if (result < 0.01f) // Mathf.Approximately(result, 0f) is too accurate for our use
		{ // docking succesful
			result = 0f;
			if (_dockingPart != null)
			{
				_isDocked = _dockingPart.VehicleDockingSpot.TryDockVehicle(_pathingAI.Vehicle as MotorizedVehicle);
			}
			else
			{
				_isDocked = false;
			}

			if (!_isDocked)
			{ // something else caught up, let the train drive away.
				ResetDocking();
			}
			else
			{
				ResetFlippedMomentum();
				_dockedTime = 0f;
				status = DockingStatus.Docked;
			}
		}
		_dockingSpeedAdjust = result;
	}

	private void Docked()
	{
		bool keepDocked = _playCameraMover.IsZoomedIn && _dockingPart != null && _dockingPart.IsInFocus;
		if (!keepDocked && _dockedTime > MAX_DOCKED_TIME && !Tutorial.TutorialInProgress)
		{
			status = DockingStatus.Undocking;
		}
	}

	private void Undocking()
	{
		_lastDockingPart = _dockingPart;
		_dockingPart = null;
		_isDocked = false;
		_isManuallyDocked = false;
		_dockedTime = 0f;
		_dockingSpeedAdjust = 1f;
		status = DockingStatus.Roaming;
	}

	private Part DetectDockingSpot(out float dockingDistance, out bool isOnDockingPart)
	{
		isOnDockingPart = false;
		Part dockingPart = null;
		dockingDistance = 0f;

		Path trackingPath;
		float trackingPathProgress;

		int followerTestingHeading = _pathingAI.CurrentHeading * _pathingAI.CurrentFlip;

		if (_pathingAI == null)
		{ // not sure why this would happen but let's cover for it.
			Debug.LogWarning("No PathingAI available, maybe destruction order is causing it?");
			return null;
		}

		if (followerTestingHeading < 0 && _pathingAI.HasFollowers) {
			FollowerAI followerAI = _pathingAI.RearmostFollower;
		    if (followerAI == null)
		    {
		        Debug.LogWarning("follower issue");
		        return null;
		    }

		    trackingPath = followerAI.CurrentPath;
		    trackingPathProgress = followerAI.ElapsedTime;
		}
		else
		{
		    trackingPath = _pathingAI.CurrentPath;
		    trackingPathProgress = Mathf.Clamp01(_pathingAI.ElapsedTime);
		}

		if (trackingPath == null || trackingPath.curve == null)
		{
		    Debug.LogWarning("path issue");
		    return null;
		}

		// FIRST WE CHECK IF THERE'S A DOCKING SPOT ON ITS CURRENT PATH IN THE TO PROPERTY. WE KEEP IT TILL WE CROSS THE LINE
		if (_dockingPart == trackingPath.to.Part && IsRelevantVehicleDock(trackingPath.to.Part))
		{
			float dockingOffset = trackingPath.to.Part.VehicleDockingSpot.GetDirectionalDockingOffset(trackingPath, _pathingAI);
			dockingDistance += dockingOffset*trackingPath.curve.GeneratedLength;
			dockingPart = trackingPath.to.Part;

			_targetSpeedWasPositiveBeforeDocking = _pathingAI.targetSpeed > 0;

			_requestedSpeedBeforeDocking = _pathingAI.RequestedSpeed;
			isOnDockingPart = true;
		}
		else
		{ // we can't manually dock there so let's scan forward to check if there's any other dockingspots.
			dockingDistance += trackingPath.GetRemainingCurveLength(trackingPathProgress, _pathingAI);

			for (int splineSteps = 0; splineSteps < _detectionTrackLimit; splineSteps++)
			{ // go next spline and check it, continue to do so if next path is present
				trackingPath = trackingPath.GetNextPath(_pathingAI);
				if (trackingPath == null || dockingDistance >= _detectionRange)
				{ // exception handling if there's no path or if we've checked enough.
					break;
				}

				// Now we want to recheck the path if it has a docking spot, which we only do if the spot is relevant
				if (trackingPath.to.Part.IsVehicleDockingSpot && IsRelevantVehicleDock(trackingPath.to.Part))
				{ // found a relevant vehicle Docking Spot!
					float dockingOffset = trackingPath.to.Part.VehicleDockingSpot.GetDirectionalDockingOffset(trackingPath, _pathingAI);
					dockingDistance += dockingOffset*trackingPath.curve.GeneratedLength;
					dockingPart = trackingPath.to.Part;
					break;
				}
				else
				{
					dockingDistance += trackingPath.curve.GeneratedLength;
				}

			}
		}

		// check how many vehicles are AFTER the trainset's leader
		// if vehiclesAfter = 0, retain current docking head speed, else we need to autodetect how far the train should go
		if (_pathingAI.HasFollowers)
		{
			int vehiclePlacementHeadIndex = DetermineTailVehicleIndexForStop(dockingPart, _pathingAI.CurrentHeading);
			if (vehiclePlacementHeadIndex != -1)
			{
				dockingDistance += _pathingAI.GetDistanceFromLeaderToTailVehicle(vehiclePlacementHeadIndex);
			}
		}

		if (dockingPart == null)
		{
			dockingDistance = 0f;
		}
		return dockingPart;
	}

	/// <summary>
	/// Determines which followerindex one should take towards calculation of docking distance
	/// </summary>
	/// <returns>The tail vehicle index for stop.</returns>
	/// <param name="dockingPart">Docking part.</param>
	/// <param name="heading">Heading.</param>
	private int DetermineTailVehicleIndexForStop(Part dockingPart, int heading)
	{
		int vehiclePlacementHeadIndex = -1;
		if (dockingPart != null && _pathingAI.HasFollowers)
		{
			if (dockingPart.IsCrane)
			{
				if (heading*_pathingAI.CurrentFlip < 0)
				{ // get whether we take 0 or last one if docking to crane
					_currentCargoIndex = _followerIndexWithCargoContainers.Count - 1;
				}
				else
				{
					_currentCargoIndex = 0;
				}
				vehiclePlacementHeadIndex = _followerIndexWithCargoContainers[_currentCargoIndex];
			}
			else if (dockingPart.IsStation && _currentCharacterIndex > -1)
			{ // determine charactercontainerindex if docking to station
				_currentCharacterIndex = 0;
				if (_followerIndexWithCharacterContainers.Count > 0)
				{
					vehiclePlacementHeadIndex = _followerIndexWithCharacterContainers[_currentCharacterIndex];
				}
				else
				{
					Debug.LogWarning("Train has followers but _followerIndexWithCharacterContainers is empty!");
					DetermineFollowerStorageTypes();
				}
			}
		}
		return vehiclePlacementHeadIndex;
	}

	private void DetermineTailVehicleIndexForManualStop(Part dockingPart, int heading)
	{
		if (dockingPart != null && _pathingAI.HasFollowers)
		{
			if (dockingPart.IsCrane)
			{
				if (heading*_pathingAI.CurrentFlip < 0)
				{
					if (_pathingAI.FollowerAIs.Count == 1)
					{ // when a single wagon is present it will always be index 0 when reversing
						_currentCargoIndex = 0;
					}
					else
					{
						_currentCargoIndex = _followerIndexWithCargoContainers.Count - 2;
					}
				}
				else
				{
					_currentCargoIndex = _followerIndexWithCargoContainers.Count - 1;
				}
			}
			else if (dockingPart.IsStation)
			{ // determine charactercontainerindex if docking to station
				_currentCharacterIndex = 0;
			}
		}
	}

	private bool IsRelevantVehicleDock(Part partWithVehicleDock)
	{
		return (partWithVehicleDock.IsCrane && _followerIndexWithCargoContainers.Count > 0) || (partWithVehicleDock.IsStation && (_followerIndexWithCharacterContainers.Count > 0 || _pathingAI.Part.IsCharacterContainer));
	}
	
	/// <summary>
	/// Gets first detected part with vehicle dock spot, null if none found
	/// </summary>
	/// <returns>The first detected vehicle part with docking.</returns>
	public Part GetFirstDetectedVehiclePartWithDocking()
	{
		Part result = null;

		if (_pathingAI.CurrentPath.to != null && _pathingAI.CurrentPath.to.Part != null && _pathingAI.CurrentPath.to.Part.IsVehicleDockingSpot)
		{
			result = _pathingAI.CurrentPath.to.Part;
		}
		else
		{
			List<FollowerAI> followers = _pathingAI.FollowerAIs;
			for (int i = 0; i < followers.Count; i++)
			{
				if (followers[i].CurrentPath.to != null && followers[i].CurrentPath.to.Part != null && followers[i].CurrentPath.to.Part.IsVehicleDockingSpot)
				{
					result = followers[i].CurrentPath.to.Part;
					break;
				}
			}
		}
		return result;
	}

	#endregion

	/// <summary>
	/// Returns a float value from ease-out exponential interpolation.
	/// </summary>
	/// <returns>
	/// The out expo.
	/// </returns>
	/// <param name='start'>
	/// Start.
	/// </param>
	/// <param name='end'>
	/// End.
	/// </param>
	/// <param name='value'>
	/// Value.
	/// </param>
	private float EaseOutExpo(float start, float end, float value)
	{
		end -= start;
		return end * (-Mathf.Pow(3, -10 * value / 1) + 1) + start;
	}

	public void DetermineFollowerStorageTypes()
	{
		_followerIndexWithCargoContainers.Clear();
		_followerIndexWithCharacterContainers.Clear();
		for (int i = 0; i < _pathingAI.FollowerAIs.Count; i++)
		{
			if (_pathingAI.FollowerAIs[i].Part.IsCargoContainer)
			{
				if (_currentCargoIndex == -1)
				{
					_currentCargoIndex = i;
				}
				_followerIndexWithCargoContainers.Add(i);
			}
			if (_pathingAI.FollowerAIs[i].Part.IsCharacterContainer)
			{
				if (_currentCharacterIndex == -1)
				{
					_currentCharacterIndex = i;
				}
				_followerIndexWithCharacterContainers.Add(i);
			}
		}
	}

	/// <summary>
	/// if the next slot is the last, assume 0 else go to next.
	/// </summary>
	/// <returns>
	/// The next cargo index (in the follower list, not the int list)
	/// </returns>
	private int GetNextCargoSlotIndex()
	{
		int result;
		if (_currentCargoIndex == _followerIndexWithCargoContainers.Count - 1)
		{ // If we're getting the last one from the List, instead give the 0.
			result = 0;
		}
		else
		{
			result = _currentCargoIndex + 1;
		}

		return result;
	}

	private int GetNextCharacterSlotIndex()
	{
		return (_currentCharacterIndex + 1) % _followerIndexWithCharacterContainers.Count;
	}

	private void SwitchingWagonSpot()
	{
		// adjust speed
		_remainingDistance -= _pathingAI.TravelDistance;
		AdjustToDockingSpeed(_remainingDistance);
	}

	public void SwitchWagon()
	{
		if (status != DockingStatus.SwitchingWagon && _followerIndexWithCargoContainers.Count > 1)
		{
			if (_dockingPart != null)
			{
				int newFollowerIndex;
				FollowerAI newFollowerAI;
				DetermineNextFollowerForWagonSwitch(out newFollowerIndex, out newFollowerAI);		

				if (newFollowerAI != null)
				{
					int targetDir;
					float distanceDifference = FindDockingDistanceDifference(newFollowerAI, _dockingPart, newFollowerAI.CurrentPath.to.Part, out targetDir);
					if (IsDistanceCloseToZero(distanceDifference))
					{ // if the distance we get is 0, there could be a bug where the distance wouldn't be properly calculated yet
					  // so we'll simply get the next attachment and then it should work properly.
						DetermineNextFollowerForWagonSwitch(out newFollowerIndex, out newFollowerAI);
						distanceDifference = FindDockingDistanceDifference(newFollowerAI, _dockingPart, newFollowerAI.CurrentPath.to.Part, out targetDir);
					}

					_pathingAI.SetSpeedForSwappingWagons();
					_remainingDistance = distanceDifference;
					status = DockingStatus.SwitchingWagon;

					int currentHeading = (_pathingAI.RequestedSpeed > 0) ? 1 : -1; // determine currentHeading independent of CurrentHeading

					// finally, check wether momentum should be flipped or not, based on what heading is required for going backward, and if we're on cargo index 0.
					bool fromForwardToBackwardCargoSwap = targetDir*currentHeading < 0 && _currentCargoIndex == 0;
					bool fromBackwardToForwardCargoSwap = currentHeading < 0 && _currentCargoIndex > 0;
					if ((fromForwardToBackwardCargoSwap || fromBackwardToForwardCargoSwap))
					{
						_pathingAI.FlipMomentum();
						_isMomentumFlipped = true;
					}
				}
			}
		}
	}

	private void DetermineNextFollowerForWagonSwitch(out int followerIndex, out FollowerAI followerAI)
	{
		followerIndex = -1;
		followerAI = null;
		if (_dockingPart.IsCrane && _currentCargoIndex != -1)
		{
			_currentCargoIndex = GetNextCargoSlotIndex();
			followerIndex = _followerIndexWithCargoContainers[_currentCargoIndex];
			followerAI = _pathingAI.FollowerAIs[followerIndex];
		}
		else if (_dockingPart.IsStation && _currentCharacterIndex != -1)
		{
			_currentCharacterIndex = GetNextCharacterSlotIndex();
			followerIndex = _followerIndexWithCharacterContainers[_currentCharacterIndex];
			followerAI = _pathingAI.FollowerAIs[followerIndex];
		}
	}

	public bool IsDistanceCloseToZero(float distance)
	{
		return distance > -0.5f && distance < 0.5f;
	}

	/// <summary>
	/// Method to determine the distance a wagon needs to reach a specific spot, assuming the wagon spot its closest to is in front of the wagon.
	/// </summary>
	/// <param name="follower">The <see cref="FollowerAI"/> of the wagon to check, cargo or passenger container.</param>
	/// <param name="dockingPathPart">The <see cref="Part"/> with the docking spot we're looking for.</param>
	/// <param name="wagonPathPart">The <see cref="Part"/> of the spot the train is on.</param>
	/// <param name="targetDir">The required direction -1 or 1 the wagon should move towards to dock to the spot. Calculation based on current heading.</param>
	private float FindDockingDistanceDifference(FollowerAI follower, Part dockingPathPart, Part wagonPathPart, out int targetDir)
	{
		float resultingDistance = _detectionRange;
		Path currentPath = follower.CurrentPath;
		
		int requestedHeading = _pathingAI.CurrentHeading*_pathingAI.CurrentFlip;
		
		if (dockingPathPart == wagonPathPart)
		{
			targetDir = requestedHeading;
			float distanceFollowerToPath = follower.CurrentPath.GetElapsedCurveLength(follower.ElapsedTime, _pathingAI);
			float dockingOffset = dockingPathPart.VehicleDockingSpot.GetDirectionalDockingOffset(currentPath, _pathingAI);
			float dockingOffsetDistance = dockingOffset*currentPath.curve.GeneratedLength;
			
			resultingDistance = dockingOffsetDistance-distanceFollowerToPath;
		}
		else
		{
			targetDir = requestedHeading;
			bool falseDir = true;
			bool detectedDir = CheckForDockingPartNearFollower(follower, !falseDir, dockingPathPart, out resultingDistance);
			if (!detectedDir || resultingDistance > _detectionRange)
			{ // if we didn't find anything in the other direction
				targetDir = -requestedHeading;
				detectedDir = CheckForDockingPartNearFollower(follower, falseDir, dockingPathPart, out resultingDistance);
			}
		}

		if (resultingDistance < 0f)
		{
			resultingDistance = -resultingDistance; // important when searching reversed into a docking spot, where distance becomes negative
		}
		return resultingDistance;
	}
	
	private bool CheckForDockingPartNearFollower(FollowerAI follower, bool useReverseHeading, Part dockingPathPart, out float resultingDistance)
	{
		bool dockingPartFound = false;
		Path currentPath = follower.CurrentPath;
		if (useReverseHeading)
		{
			resultingDistance = currentPath.GetElapsedCurveLength(follower.ElapsedTime, _pathingAI);
		}
		else
		{
			resultingDistance = currentPath.GetRemainingCurveLength(follower.ElapsedTime, _pathingAI);
		}
		
		for (int i = 0; i < _detectionTrackLimit; i++) {
			currentPath = currentPath.GetNextPath (_pathingAI, useReverseHeading);
			if (currentPath == null || resultingDistance >= _detectionRange)
			{ // we've finished tracking ahead, or we've checked far enough and failed
				break;
			}

			if (currentPath.to.Part == dockingPathPart)
			{
				float dockingOffset = dockingPathPart.VehicleDockingSpot.GetDirectionalDockingOffset(currentPath, _pathingAI);
				
				if (useReverseHeading && _pathingAI.CurrentHeading*_pathingAI.CurrentDir < 0)
				{ // need to swap this value, because getting the result in reverse direction will put it on the other side.
					dockingOffset = 1f-dockingOffset;
				}
				resultingDistance += dockingOffset*currentPath.curve.GeneratedLength;
				dockingPartFound = true;
				break;
			}
			else
			{
				resultingDistance += currentPath.curve.GeneratedLength;
			}
		}
		return dockingPartFound;
	}

	public void Go()
	{
		status = DockingStatus.Undocking;
		_pathingAI.ResetTargetSpeedForStoppedAI(_requestedSpeedBeforeDocking);
	}
}
