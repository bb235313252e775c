/*
 * Handles dragging of vehicle parts, which is allowed in build and train-garage modes but not in
 * play mode. In build mode, pick-up detaches a motorized set member into the vehicles group at the
 * pointer and readies its path AI. Drop either returns the set through the train-set button or
 * raycasts down to a part with snap points and attaches to the path there; any failure goes back
 * to the pickup state. In garage mode a drop adds the part to the garage set. SetEventTarget
 * routes pointer events to the set's first part, or to consumable cargo.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VehicleMover : PartMover
{
    public override void Init(Part initializer)
    {

        base.Init(initializer);
        movableInBuildMode = true;
        movableInPlayMode = false;
        movableInTrainGarageMode = true;
    }

    public override void OnPickUp(PointerEventData eventData)
    {
        if (GameController.InBuildMode && TrainSetManager.IsPartOfSet(part) && part.IsMotorizedVehicle)
        {
            part.Transform.parent = GameController.VehiclesGroup;
            part.Transform.localScale = Vector3.one;
            // The base orientation is 90° about Y; a flipped path AI turns the vehicle a further
            // 180° below.
            part.Transform.localRotation = Quaternion.Euler(0, 90, 0);
            part.Transform.position = Camera.main.ScreenToWorldPoint(eventData.position);

            MotorizedVehicle followVehicle = part.Vehicle as MotorizedVehicle;
            // The follower data is pushed from the whole set before the path AI is told of the
            // pick-up.
            followVehicle.ApplyFollowerInformation(TrainSetManager.GetSetContaining(part));
            followVehicle.PathingAI.OnPickUp();

            if (followVehicle.PathingAI.IsFlipped)
            {
                part.Transform.Rotate(Vector3.up, 180f);
            }

            if (TrainSetButton.IsPartOfSet(part))
            {
                TrainSetButton.Reset();
                // Marks this pick-up so the vehicle goes back to the train garage.
                pickupState.returnToTrainGarage = true;
            }
        }
    }

    public override void OnDrop(PointerEventData eventData)
    {
        if (GameController.InBuildMode)
        {
            bool success = false;
            if (TrainSetButton.PointerIsOverButton(eventData))
            {
                success = TrainSetButton.TryReturnTrainSet(TrainSetManager.GetSetContaining(part), true);
            }
            else
            {
                RaycastHit hit;
                // The ray starts one unit above the vehicle and points down, up to 5000 units, to
                // find the track part beneath it.
                Physics.Raycast(new Ray(mTransform.position + Vector3.up, Vector3.down), out hit, 5000.0f);

                if (hit.collider != null)
                {
                    Part hitPart = ReferenceManager.GetPart(hit.collider);
                    if (hitPart != null && hitPart.HasSnapPoints)
                    {
                        SnapPoint closestSnapPoint = GetClosestSnapPoint(mTransform.position, hitPart.snapPoints);
                        // The nearest snap point is replaced by the `from` end of its current
                        // path, or null when it has no path.
                        closestSnapPoint = GetForwardSnapPoint(closestSnapPoint);

                        if (closestSnapPoint == null)
                        {
                            Debug.LogError("Null SnapPoint on object that says it has SnapPoints.", hitPart.gameObject);
                        }
                        else
                        {
                            if (part.Vehicle != null)
                            {
                                // A vehicle whose AI is not a PathingAI counts as placed; a
                                // PathingAI succeeds only if it attaches, and on failure is reset
                                // through OnPickUp.
                                success = true;
                                AI ai = part.Vehicle.AI;
                                if (ai is PathingAI)
                                {
                                    success = (ai as PathingAI).AttachToPath(closestSnapPoint.CurrentPath, PathingAI.START_AT_PERCENT, (ai as PathingAI).IsFlipped);
                                    if (!success)
                                    {
                                        (ai as PathingAI).OnPickUp();
                                    }
                                }
                            }

                            // The profile flag is set only after a successful placement.
                            if (UserProfileManager.ActiveProfile != null && success)
                            {
                                UserProfileManager.ActiveProfile.canPlaceTrains = true;
                            }
                        }
                    }
                }
            }

            if (!success)
            {
                // Any failed branch restores the vehicle to where it was picked up.
                TryReturnToPickupState();
            }
        }
        else if (GameController.InTrainGarageMode)
        {
            TrainGarage.AddPartToSet(part);
        }
    }

    public void ReturnToTrainGarage()
    {
        TrainSetButton.TryReturnTrainSet(TrainSetManager.GetSetContaining(part), false);
    }

    public SnapPoint GetForwardSnapPoint(SnapPoint snapPoint)
    {
        if (snapPoint.CurrentPath != null)
        {
            return snapPoint.CurrentPath.from;
        }

        return null;
    }

    /// <summary>
    /// Linear search with a strict comparison, so the first of equally near points wins; an empty
    /// array returns null.
    /// </summary>
    public SnapPoint GetClosestSnapPoint(Vector3 position, SnapPoint[] snapPoints)
    {
        SnapPoint closestSnapPoint = null;
        float distToSnapPoint;
        float minDistance = float.MaxValue;

        for (int i = 0; i < snapPoints.Length; i++)
        {
            distToSnapPoint = Vector3.Distance(position, snapPoints[i].Position);
            if (distToSnapPoint < minDistance)
            {
                minDistance = distToSnapPoint;
                closestSnapPoint = snapPoints[i];
            }
        }

        return closestSnapPoint;
    }

    /// <summary>
    /// Rotation flips the path AI's direction; without a PathingAI nothing changes and false is
    /// returned.
    /// </summary>
    public override bool TryRotate()
    {
        bool success = false;
        if (part.Vehicle != null)
        {
            AI ai = part.Vehicle.AI;
            if (ai is PathingAI)
            {
                (ai as PathingAI).Flip();
                success = true;
            }
        }
        return success;
    }

    protected override void SetEventTarget()
    {
        if (!GameController.InTrainGarageMode && TrainSetManager.IsPartOfSet(part))
        {
            eventTarget = TrainSetManager.GetFirstInSetContaining(part);
            Part consumableCargo;
            // Redirects to consumable cargo only in play mode, while the set's first part is
            // stopped and this part is a cargo container holding such cargo.
            if (eventTarget.AI is PathingAI && Mathf.Approximately((eventTarget.AI as PathingAI).CurrentSpeed, 0) && GameController.InPlayMode && part.IsCargoContainer
                                         && part.CargoContainer.HasConsumableCargo(out consumableCargo))
            {
                eventTarget = consumableCargo;
            }
        }
        else
        {
            eventTarget = part;
        }
    }
}
