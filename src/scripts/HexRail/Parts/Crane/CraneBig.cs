/*
 * Runs the big crane's lower-and-raise cycle as a coroutine. Each physics step it raycasts down
 * from the magnet and retargets to the surface below, while DoCranePickup eases the distance,
 * moves the magnet down, stretches the string and spins the cranks. Once the magnet is close
 * enough it either hands held cargo to a vehicle or build-mode cargo slot, or grabs cargo under
 * it. It then sets the target to 0, waits for the rise, unlocks rotation and clears _craneRoutine.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Specialized crane class for the big crane for larger units.
/// </summary>
public class CraneBig : Crane
{
	public Transform magnetString;
	public Transform crank1;
	public Transform crank2;

	public float magnetStringMinScale = 1;
	public float magnetStringMaxScale = 4.9f;

	public override IEnumerator CraneRoutine()
	{
		magnetTargetDistance = magnetMaxDistance;
		_currentCraneState = CraneState.Down;

		float heldCargoHeight = _heldCargo == null ? 0 : _heldCargo.cargoCollider.bounds.size.y;

		// The easing only approaches its target, so the loop ends at 95 percent of it. For
		// example, a target of 3 exits once the distance reaches 2.85.
		while (_magnetCurrentDistance < magnetTargetDistance * 0.95f)
		{
			// The magnet's local y is minus the current distance, so the ray covers only the
			// remaining travel. For example, a maximum of 5 at depth 2 gives 3.
			float maxDistance = magnetMaxDistance + magnet.localPosition.y;

			RaycastHit hit;
			if (Physics.Raycast(magnet.position + Vector3.down * heldCargoHeight, Vector3.down, out hit, maxDistance, Layers.vehicleCargoBuildModeMask))
			{
				// The new target is the current depth plus the gap to the first hit. The ray
				// starts below any held cargo, so the load stops on the surface.
				magnetTargetDistance = -magnet.localPosition.y + hit.distance;
			}
			else
			{
				magnetTargetDistance = magnetMaxDistance;
			}
		
			yield return new WaitForFixedUpdate();
		}

		_currentCraneState = CraneState.Stopped;

		RaycastHit hit2;
		if (_heldCargo != null)
		{
			// look for vehicle below first
			if (Physics.Raycast(magnet.position, Vector3.down, out hit2, 2, Layers.allVehiclesMask))
			{
				Part targetPart = hit2.collider.Part();

				if (targetPart.IsCargoContainer)
				{
					// The load is only accepted by a part with no character container or an empty
					// one. If it is refused, the crane rises still holding the cargo.
					if ((targetPart.IsCharacterContainer && targetPart.CharacterContainer.IsEmpty()) || !targetPart.IsCharacterContainer)
					{
						if (targetPart.CargoContainer.TryAddCargo(_heldCargo.Part))
						{
							_heldCargo = null;
						}
					}
				}
			}
			// look for other cargoContainers below
			else if (Physics.Raycast(magnet.position, Vector3.down, out hit2, 1, Layers.buildModeMask))
			{
				Part targetPart = hit2.collider.Part();
				int indexOfSlot;
			
				if (targetPart.IsCargoContainer && IsPointInDistanceOfCargoSlot(magnet.position, targetPart.CargoContainer, out indexOfSlot))
				{
					if (targetPart.CargoContainer.TryAddCargoInSlot(_heldCargo.Part, indexOfSlot))
					{
						_heldCargo = null;
					}
				}
			}
		}
		else
		{
			if (Physics.Raycast(magnet.position, Vector3.down, out hit2, 2, Layers.cargoMask))
			{
				Part targetPart = hit2.collider.Part();

				if (targetPart.IsCargo)
				{
					_heldCargo = targetPart.Cargo;
					targetPart.Transform.parent = magnet;
            
					// The grabbed cargo hangs below the magnet by its own collider height.
					targetPart.Transform.localPosition = Vector3.zero + Vector3.down * hit2.collider.bounds.size.y;
				}
			}
		}

		yield return new WaitForSeconds(0.15f);

		magnetTargetDistance = 0;
		_currentCraneState = CraneState.Up;

		yield return new WaitForSeconds(1);
		_currentCraneState = CraneState.Stopped;

		_rotationLocked = false;

		_craneRoutine = null;
	}

	protected override void DoCranePickup()
	{
		// Each call closes a share of the remaining gap, about 8 percent at 60 frames per second.
		_magnetCurrentDistance = Mathf.Lerp(_magnetCurrentDistance, magnetTargetDistance, Time.deltaTime * 5);
		magnet.localPosition = new Vector3(magnet.localPosition.x, -_magnetCurrentDistance, magnet.localPosition.z);

		float placement = _magnetCurrentDistance * magnetMaxDistanceDivisor;

		// Example: default scales at placement 0.5 give 1 + 4.9 * 0.5 = 3.45.
		float newMagnetStringScale = magnetStringMinScale + magnetStringMaxScale * placement;
		magnetString.localScale = new Vector3(magnetString.localScale.x, newMagnetStringScale, magnetString.localScale.z);

		// The crank turns add up from call to call: 4*placement degrees per call while lowering,
		// 8*placement in the opposite direction while raising, and none while stopped.
		switch(_currentCraneState)
		{
		case CraneState.Down:
			float pickupTurnFactor = placement * 4;

			crank1.Rotate(Vector3.forward, pickupTurnFactor);
			crank2.Rotate(-Vector3.forward, pickupTurnFactor);
			break;
		case CraneState.Up:
			pickupTurnFactor = placement * 8;

			crank1.Rotate(-Vector3.forward, pickupTurnFactor);
			crank2.Rotate(Vector3.forward, pickupTurnFactor);
			break;
		}
	}
}
