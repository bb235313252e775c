/*
 * Runs one lower-and-raise cycle of the small crane as a coroutine. It raycasts down to pick a
 * target depth, lets DoCranePickup ease toward that depth for 0.4 s, then freezes the target
 * wherever the easing got to. At that depth it either hands held cargo to a vehicle or a
 * build-mode cargo slot under cargoSpot, or grabs loose cargo and parents it to cargoSpot. It then
 * sets the target back to 0, waits for the rise, unlocks rotation and clears _craneRoutine.
 * DoCranePickup turns the eased distance into arm and crank angles.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Crane implementation for the smaller ones used in the regular track.
/// </summary>
public class CraneSmall : Crane
{
	public Transform arm;
	public Transform crank;
	public Transform cargoSpot;
	public Transform rayTransform;
	float _armMaxRotation;

	protected override void Start()
	{
		base.Start();
	}

	public override IEnumerator CraneRoutine()
	{
		_currentCraneState = CraneState.Down;
		float heldCargoHeight = _heldCargo == null ? 0 : _heldCargo.cargoCollider.bounds.size.y;

		RaycastHit hit;
		if (Physics.Raycast(rayTransform.position - rayTransform.up * heldCargoHeight, -rayTransform.up, out hit, magnetMaxDistance, Layers.vehicleCargoBuildModeMask))
		{
			Debug.Log("hit " + hit.distance);
			Part p = hit.collider.Part();
			float magneticCargoHeight = 0.2f;
			if (p != null && p.IsCargoContainer && !p.CargoContainer.HasCargo() && p.IsVehicle)
			{
				Debug.Log("empty");
				magneticCargoHeight = 0.6f;
			}

			float placement = _magnetCurrentDistance * magnetMaxDistanceDivisor;

			// Worked example: current distance 0 and a hit 1.5 below onto an empty vehicle
			// container gives 0 + 1.5 + 0.6 = 2.1.
			magnetTargetDistance = placement*magnetMaxDistance + hit.distance + magneticCargoHeight;
		}
		else
		{
			magnetTargetDistance = magnetMaxDistance;
		}

		yield return new WaitForSeconds(0.4f);

		// Setting the target to the eased distance stops the arm wherever it reached after 0.4 s,
		// even if it fell short of the computed depth.
		magnetTargetDistance = _magnetCurrentDistance;
		_currentCraneState = CraneState.Stopped;

		yield return null;

		if(_heldCargo != null)
		{
			// look for vehicle first
			RaycastHit hit2;

			if(Physics.Raycast(cargoSpot.position, -cargoSpot.up, out hit2, 1, Layers.allVehiclesMask))
			{
				Part targetPart = hit2.collider.Part();

				// Cargo is dropped only on a vehicle part with no character container or an empty
				// one. If TryAddCargo refuses it, _heldCargo stays set and the crane rises still
				// holding it.
				if((targetPart.IsCharacterContainer && targetPart.CharacterContainer.IsEmpty()) || !targetPart.IsCharacterContainer)
				{
					if(targetPart.IsCargoContainer && targetPart.CargoContainer.TryAddCargo(_heldCargo.Part))
					{
						_heldCargo = null;
					}
				}
			}
			else if(Physics.Raycast(cargoSpot.position, -cargoSpot.up, out hit2, 1, Layers.buildModeMask))
			{
				Part targetPart = hit2.collider.Part();
				int placementIndex;

				if(targetPart.IsCargoContainer && IsPointInDistanceOfCargoSlot(cargoSpot.position, targetPart.CargoContainer, out placementIndex))
				{
					if(targetPart.CargoContainer.TryAddCargoInSlot(_heldCargo.Part, placementIndex))
					{
						_heldCargo = null;
					}
				}
			}
		}
		else
		{
			RaycastHit hit2;
			if (Physics.Raycast(cargoSpot.position, -cargoSpot.up, out hit2, 1, Layers.cargoMask))
			{
				Part targetPart = hit2.collider.Part();

				if(targetPart.IsCargo)
				{
					targetPart.Transform.parent = cargoSpot;
					targetPart.Transform.localPosition = Vector3.zero + Vector3.down * hit2.collider.bounds.size.y;
					_heldCargo = targetPart.Cargo;

					if(Tutorial.TutorialInProgress)
					{
						TutorialEventManager.ThrowCranePickedUpCargoEvent();
					}
				}
			}
		}

		yield return new WaitForSeconds(0.1f);

		magnetTargetDistance = 0;
		_currentCraneState = CraneState.Up;

		yield return new WaitForSeconds(0.6f);

		_currentCraneState = CraneState.Stopped;
		_rotationLocked = false;

		_craneRoutine = null;
	}

	protected override void DoCranePickup()
	{
		magnet.rotation = Quaternion.Euler(Vector3.down) * craneRotationTransform.rotation;
		// Each call closes a share of the remaining gap. At 60 frames per second, deltaTime*8 is
		// about 0.13, so the distance approaches the target without landing on it exactly.
		_magnetCurrentDistance = Mathf.Lerp(_magnetCurrentDistance, magnetTargetDistance, Time.deltaTime * 8);

		float placement = _magnetCurrentDistance * magnetMaxDistanceDivisor;

		// The arm angle follows the eased distance and the crank turns four times as far, e.g.
		// placement 0.5 gives 42.5 and 170 degrees about Z.
		arm.localRotation = Quaternion.Euler(0, 0, 85 * placement);
		crank.localRotation = Quaternion.Euler(0, 0, 85 * placement * 4);
	}
}
