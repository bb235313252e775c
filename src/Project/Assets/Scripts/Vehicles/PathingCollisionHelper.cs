using UnityEngine;
using Ixrinix;

/// <summary>
/// Class to help <see cref="PathingAI"/> with collision detection of vehicles.
/// </summary>
public class PathingCollisionHelper : MonoBehaviour
{
	/// <summary>
	/// Stays null until Init is called; CheckVehicleCollision reports a collision with zero checked
	/// distance while it is unset.
	/// </summary>
	private PathingAI _pathingAI;
	/// <summary>
	/// Every ray point is lifted by this same offset, so all rays in a scan run at one height above
	/// the curve points.
	/// </summary>
	private static readonly Vector3 _pathCheckHeight = Vector3.up * 0.5f;

	/// <summary>
	/// Initialize the helper class with a <see cref="PathingAI"/> instance.
	/// </summary>
	/// <param name="pathingAI"><see cref="PathingAI"/> instance.</param>
	public void Init(PathingAI pathingAI)
	{
		_pathingAI = pathingAI;
	}

	/// <summary>
	/// Simulates path movement to check for any collisions with terrain or other trains.
	/// </summary>
	/// <param name="clearPathDistance">Distance to check for the PathingAI.</param>
	/// <param name="frontalCollisionAvoidanceDistance">Extra distance will be considered when there is Incomming traffic.</param>
	/// <param name="hit">out parameter with collision data.</param>
	/// <param name="checkedDistance">out parameter with the checked distance.</param>
	/// <returns>Boolean as proof of detected collision.</returns>
	public bool CheckVehicleCollision(float clearPathDistance, float frontalCollisionAvoidanceDistance, out RaycastHit hit, out float checkedDistance)
	{
		// Out parameters must be assigned before the early returns below; callers get an empty hit
		// when nothing was struck.
		hit = new RaycastHit();
		// Total scan budget, e.g. 20 clear path plus 10 avoidance gives 30 units of ray length.
		float distanceToCheck = clearPathDistance + frontalCollisionAvoidanceDistance;
		bool hasDetectedCollision = false;
		
		// Missing or broken data is reported as a collision, so the vehicle is treated as blocked
		// rather than free to move.
		if (_pathingAI == null)
		{
			Debug.LogWarning("No pathing AI!");
			checkedDistance = 0f;
			return true;
		}

		Transform checkFromTransform;
		Path checkFromPath;
		BezierCurve checkFromPathCurve;
		float progressAlongPath;

		// With followers and a negative heading times flip, the scan starts from the rearmost
		// follower instead of this vehicle.
		if (_pathingAI.CurrentHeading*_pathingAI.CurrentFlip < 0 && _pathingAI.HasFollowers)
		{
			FollowerAI follower = _pathingAI.RearmostFollower;
			if (follower == null)
			{
				Debug.LogWarning("No follower AI!");
				checkedDistance = 0f;
				return true;
			}
			if (follower.CurrentPath == null || follower.Transform == null)
			{
				Debug.LogWarning("Broken follower!");
				checkedDistance = 0f;
				return true;
			}
			
			checkFromPath = follower.CurrentPath;
			checkFromTransform = follower.Transform;
			progressAlongPath = follower.ElapsedTime;
		}
		else
		{
			if (_pathingAI == null)
			{
				Debug.LogWarning("No pathing AI!");
				checkedDistance = 0f;
				return true;
			}
			if (_pathingAI.Transform == null || _pathingAI.CurrentPath == null)
			{
				Debug.LogWarning("Broken PathingAI!");
				checkedDistance = 0f;
				return true;
			}
			
			checkFromTransform = _pathingAI.Transform;
			checkFromPath = _pathingAI.CurrentPath;
			progressAlongPath = Mathf.Clamp01(_pathingAI.ElapsedTime);
		}
		
		// Ray points are stored in the asset's order, so on a reversed path progress 0.3 maps to
		// 0.7.
		progressAlongPath = checkFromPath.isReversed ? (1-progressAlongPath) : progressAlongPath; // determine progress on asset path if path is reversed
		checkFromPathCurve = checkFromPath.curve;
		if (checkFromPath.curve == null)
		{
			Debug.LogWarning("Path has no curve!" + checkFromPath);
			checkedDistance = 0f;
			return true;
		}
		
		if (checkFromPathCurve.RaycastPath == null)
		{
			Debug.LogWarning("Curve has no RaycastPath!");
			checkedDistance = 0f;
			return true;
		}

		// determine scan direction
		int heading = _pathingAI.CurrentHeading * checkFromPath.ReversedInt * _pathingAI.CurrentDir; /* CurrentPath.ReserveInt and _pathingAI.CurrentDir will change the scanning
	                                                                                                 * direction depending on which path we're on and to which direction we're going. */
		checkedDistance = 0f;
		// N ray points form N-1 segments; this is the segment count, not the point count.
		int totalIterations = checkFromPathCurve.RaycastPath.Length - 1;
		int startPosition;
		int endPosition;
		if (heading < 0)
		{ // Going backwards.
			// With 11 points (10 segments) and progress 0.37, backwards starts at point 3, the
			// nearest point behind; forwards starts at point 4, the first point ahead.
			startPosition = (int)(totalIterations*progressAlongPath);
			endPosition = 0;
		}
		else
		{ // Going forward
			startPosition = (int)(totalIterations*progressAlongPath)+1;
			endPosition = totalIterations;
		}
		
		if (checkFromTransform == null)
		{
			Debug.LogWarning("checkFromTransform is null!");
			checkedDistance = 0f;
			return true;
		}
		
		Vector3 currentPoint;
		Vector3 nextPoint;
		// The first ray covers the partial segment from the actual vehicle position to the first
		// ray point, which the fixed segment lengths cannot describe.
		if (startPosition >= 0 && startPosition < checkFromPathCurve.RaycastPath.Length)
		{ // fractional bits in between the curve ray segments.
			currentPoint = checkFromTransform.position + _pathCheckHeight;
			nextPoint = checkFromPathCurve.GetRayPoint(startPosition) + _pathCheckHeight;
			float fractionalDistance = Vector3.Distance(currentPoint, nextPoint);
			float minRemainingClearPathDistance = distanceToCheck - checkedDistance;
			// The ray never exceeds the remaining budget, e.g. 8 units left and a 12 unit gap
			// casts only 8.
			float actualCheckDistance = minRemainingClearPathDistance < fractionalDistance ? minRemainingClearPathDistance : fractionalDistance;
			hasDetectedCollision = CollisionCheckPoints(currentPoint, nextPoint, out hit, actualCheckDistance, Color.green);
			if (hasDetectedCollision)
			{
				// On a hit only the distance to the obstacle is added, so checkedDistance ends as
				// the free distance ahead.
				checkedDistance += hit.distance;
			}
			else
			{
				checkedDistance += actualCheckDistance;
			}
		}
		
		if (!hasDetectedCollision && checkedDistance < distanceToCheck)
		{ // Check the rest of the current spline
			for (int index = startPosition; index != endPosition; index+=heading)
			{ // start at current position and end at final position. (heading can be used as a +1/-1 here)
				// Stops before reading points outside RaycastPath.
				if (index <= 0 || index >= checkFromPathCurve.RaycastPath.Length)
				{
					break;
				}
				if (checkedDistance > distanceToCheck)
				{ // we've checked enough.
					break;
				}

				currentPoint = checkFromPathCurve.GetRayPoint(index) + _pathCheckHeight;
				nextPoint = checkFromPathCurve.GetRayPoint(index+heading) + _pathCheckHeight;

				// RaycastDistance[i] is the length from point i to point i+1, so going backwards
				// from point 5 uses RaycastDistance[4].
				int segmentIndex = heading > 0 ? index : Mathf.Max(index-1, 0);
				float minRemainingClearPathDistance = distanceToCheck - checkedDistance;
				float segmentDistance = checkFromPathCurve.RaycastDistance[segmentIndex];
				float actualCheckDistance = minRemainingClearPathDistance < segmentDistance ? minRemainingClearPathDistance : segmentDistance;
				hasDetectedCollision = CollisionCheckPoints(currentPoint, nextPoint, out hit, actualCheckDistance, Color.yellow);
				if (hasDetectedCollision)
				{ // Check for any results that indicate there's a collision.
					checkedDistance += hit.distance;
					break;
				}
				else
				{
					checkedDistance += actualCheckDistance;
				}
			}
		}

		
		// Keeps following connected paths until something is hit or the budget is spent.
		while (!hasDetectedCollision && checkedDistance < distanceToCheck)
		{
			// Running out of track counts as a collision; checkedDistance then holds how far the
			// track reached.
			checkFromPath = checkFromPath.GetNextPath(_pathingAI, false);
			if (checkFromPath == null)
			{
				hasDetectedCollision = true;
				break;
			}
			
			checkFromPathCurve = checkFromPath.curve;
			if (checkFromPath.curve == null)
			{
				Debug.LogWarning("NextPath has no curve!" + checkFromPath);
				checkedDistance =0f;
				return true;
			}
			
			if (checkFromPathCurve.RaycastPath == null)
			{
				Debug.LogWarning("Nextpath Curve has no RaycastPath!");
				checkedDistance = 0f;
				return true;
			}
			
			// Check the next spline(s) from beginning (if possible)
			if (checkFromPath.ReversedInt < 0)
			{
				for (int index = checkFromPathCurve.RaycastPath.Length-1; index > 0; index--)
				{
					if (checkedDistance > distanceToCheck)
					{ // we've checked enough.
						break;
					}
					
					currentPoint = checkFromPathCurve.GetRayPoint(index) + _pathCheckHeight;
					nextPoint = checkFromPathCurve.GetRayPoint(index-1) + _pathCheckHeight;

					float minRemainingClearPathDistance = distanceToCheck - checkedDistance;
					// Walking backwards from point index, the segment ends at index-1 and its
					// length is stored there.
					float segmentDistance = checkFromPathCurve.RaycastDistance[index-1];
					float actualCheckDistance = minRemainingClearPathDistance < segmentDistance ? minRemainingClearPathDistance : segmentDistance;
					hasDetectedCollision = CollisionCheckPoints(currentPoint, nextPoint, out hit, actualCheckDistance, Color.magenta);
					if (hasDetectedCollision)
					{
						checkedDistance += hit.distance;
						break;
					}
					else
					{
						checkedDistance += actualCheckDistance;
					}
				}
			}
			else
			{
				for (int index = 0; index < checkFromPathCurve.RaycastPath.Length-1; index++)
				{
					if (checkedDistance > distanceToCheck)
					{ // we've checked enough.
						break;
					}
					
					currentPoint = checkFromPathCurve.GetRayPoint(index) + _pathCheckHeight;
					nextPoint = checkFromPathCurve.GetRayPoint(index+1) + _pathCheckHeight;
					
					float minRemainingClearPathDistance = distanceToCheck - checkedDistance;
					float segmentDistance = checkFromPathCurve.RaycastDistance[index];
					float actualCheckDistance = minRemainingClearPathDistance < segmentDistance ? minRemainingClearPathDistance : segmentDistance;
					hasDetectedCollision = CollisionCheckPoints(currentPoint+Vector3.up*0.1f, nextPoint+Vector3.up*0.1f, out hit, actualCheckDistance, Color.magenta);
					if (hasDetectedCollision)
					{
						checkedDistance += hit.distance;
						break;
					}
					else
					{
						checkedDistance += actualCheckDistance;
					}
				}
			}
		}

		// True means either a vehicle was hit or no further path existed; checkedDistance tells
		// how far was clear in both cases.
		return hasDetectedCollision;
	}

	/// <summary>
	/// Checks if there's a collision from a certain distance from the PathingAI starting point in the currentheading direction.
	/// </summary>
	/// <param name="distanceToCheck">Distance from starting point to check for collision.</param>
	/// <returns>Boolean with a true value if some collision is found.</returns>
	public bool CheckPlacementCollision(float distanceToCheck)
	{
		bool hasDetectedCollision = false;
		// Without followers no placement scan is done and no collision is reported.
		if (_pathingAI.HasFollowers)
		{
			RaycastHit hit = new RaycastHit();
			
			// Always scans from this vehicle itself, regardless of heading or followers.
			Transform checkFromTransform = _pathingAI.Transform;
			Path checkFromPath = _pathingAI.CurrentPath;
			BezierCurve checkFromPathCurve = checkFromPath.curve;
			float progressAlongPath = Mathf.Clamp01(_pathingAI.ElapsedTime);
			
			progressAlongPath = checkFromPath.isReversed ? (1-progressAlongPath) : progressAlongPath; // determine progress on asset path if path is reversed
			
			// determine scan direction
			int heading = _pathingAI.CurrentHeading * checkFromPath.ReversedInt * _pathingAI.CurrentDir; /* CurrentPath.ReserveInt and _pathingAI.CurrentDir will change the scanning
		                                                                                             * direction depending on which path we're on and to which direction we're going. */
			float checkedDistanceForPlacement = 0f;
			int totalIterations = checkFromPathCurve.RaycastPath.Length - 1;
			int startPosition = 0;
			// Ceiling rounds up, e.g. 10 segments at progress 0.37 gives end point 4.
			int endPosition = Mathf.CeilToInt(totalIterations*progressAlongPath);
		
			Vector3 currentPoint;
			Vector3 nextPoint;
			if (startPosition >= 0 && startPosition < checkFromPathCurve.RaycastPath.Length)
			{ // fractional bits in between the curve ray segments.
				// The first ray runs from the vehicle to point 0 of its current path.
				currentPoint = checkFromTransform.position + _pathCheckHeight;
				nextPoint = checkFromPathCurve.GetRayPoint(startPosition) + _pathCheckHeight;
				float fractionalDistance = Vector3.Distance(currentPoint, nextPoint);
				float minRemainingClearPathDistance = distanceToCheck - checkedDistanceForPlacement;
				float actualCheckDistance = minRemainingClearPathDistance < fractionalDistance ? minRemainingClearPathDistance : fractionalDistance;
				hasDetectedCollision = CollisionCheckPoints(currentPoint, nextPoint, out hit, actualCheckDistance, Color.green, isPlacement: true);
				if (hasDetectedCollision)
				{
					checkedDistanceForPlacement += hit.distance;
				}
				else
				{
					checkedDistanceForPlacement += actualCheckDistance;
				}
			}
			
			if (!hasDetectedCollision && checkedDistanceForPlacement < distanceToCheck)
			{ // Check the rest of the current spline
				for (int index = startPosition + heading; index != endPosition; index+=heading)
				{ // start at current position and end at final position. (heading can be used as a +1/-1 here)
					if (index <= 0 || index >= checkFromPathCurve.RaycastPath.Length)
					{
						break;
					}
					if (checkedDistanceForPlacement > distanceToCheck)
					{ // we've checked enough.
						break;
					}

					currentPoint = checkFromPathCurve.GetRayPoint(index) + _pathCheckHeight;
					nextPoint = checkFromPathCurve.GetRayPoint(index-1) + _pathCheckHeight;

					int segmentIndex = Mathf.Max(index-1, 0);
					float minRemainingClearPathDistance = distanceToCheck - checkedDistanceForPlacement;
					float segmentDistance = checkFromPathCurve.RaycastDistance[segmentIndex];
					float actualCheckDistance = minRemainingClearPathDistance < segmentDistance ? minRemainingClearPathDistance : segmentDistance;
					hasDetectedCollision = CollisionCheckPoints(currentPoint, nextPoint, out hit, actualCheckDistance, Color.yellow, isPlacement:true);
					if (hasDetectedCollision)
					{ // Check for any results that indicate there's a collision.
						checkedDistanceForPlacement += hit.distance;
						break;
					}
					else
					{
						checkedDistanceForPlacement += actualCheckDistance;
					}
				}
			}

			
			while (!hasDetectedCollision && checkedDistanceForPlacement < distanceToCheck)
			{ // We haven't hit anything, let's start checking the next splines
				// The second argument is true only for the step from the vehicle's own current
				// path.
				checkFromPath = checkFromPath.GetNextPath(_pathingAI, (checkFromPath == _pathingAI.CurrentPath));
				if (checkFromPath == null)
				{ // well if we don't have any more paths, treat it as a hit.
					hasDetectedCollision = true;
					break;
				}
				
				checkFromPathCurve = checkFromPath.curve;
				
				
				// Check the next spline(s) from beginning (if possible)
				if (checkFromPath.ReversedInt < 0)
				{
					for (int index = checkFromPathCurve.RaycastPath.Length-1; index > 0; index--)
					{
						if (checkedDistanceForPlacement > distanceToCheck)
						{ // we've checked enough.
							break;
						}
						
						currentPoint = checkFromPathCurve.GetRayPoint(index) + _pathCheckHeight;
						nextPoint = checkFromPathCurve.GetRayPoint(index-1) + _pathCheckHeight;

						float minRemainingClearPathDistance = distanceToCheck - checkedDistanceForPlacement;
						float segmentDistance = checkFromPathCurve.RaycastDistance[index-1];
						float actualCheckDistance = minRemainingClearPathDistance < segmentDistance ? minRemainingClearPathDistance : segmentDistance;
						hasDetectedCollision = CollisionCheckPoints(currentPoint, nextPoint, out hit, actualCheckDistance, Color.magenta, isPlacement: true);
						if (hasDetectedCollision)
						{
							checkedDistanceForPlacement += hit.distance;
							break;
						}
						else
						{
							checkedDistanceForPlacement += actualCheckDistance;
						}
					}
				}
				else
				{
					for (int index = 0; index < checkFromPathCurve.RaycastPath.Length-1; index++)
					{
						if (checkedDistanceForPlacement > distanceToCheck)
						{ // we've checked enough.
							break;
						}
						
						currentPoint = checkFromPathCurve.GetRayPoint(index) + _pathCheckHeight;
						nextPoint = checkFromPathCurve.GetRayPoint(index+1) + _pathCheckHeight;
						
						float minRemainingClearPathDistance = distanceToCheck - checkedDistanceForPlacement;
						float segmentDistance = checkFromPathCurve.RaycastDistance[index];
						float actualCheckDistance = minRemainingClearPathDistance < segmentDistance ? minRemainingClearPathDistance : segmentDistance;
						hasDetectedCollision = CollisionCheckPoints(currentPoint+Vector3.up*0.1f, nextPoint+Vector3.up*0.1f, out hit, actualCheckDistance, Color.magenta, isPlacement: true);
						if (hasDetectedCollision)
						{
							checkedDistanceForPlacement += hit.distance;
							break;
						}
						else
						{
							checkedDistanceForPlacement += actualCheckDistance;
						}
					}
				}
			}
		}
		else
		{
			hasDetectedCollision = false;
		}
		
		return hasDetectedCollision;
	}
	
	private bool CollisionCheckPoints(Vector3 point1, Vector3 point2, out RaycastHit hit, float maxDistance, Color debugColor, bool isPlacement = false)
	{
		// The direction is normalized so maxDistance is measured in world units, not as a fraction
		// of the segment.
		Vector3 direction = (point2 - point1).normalized;
		// Only colliders on Layers.allVehiclesMask are hit; anything on other layers is ignored by
		// this check.
		return Physics.Raycast(point1, direction, out hit, maxDistance, Layers.allVehiclesMask);
	}
}
