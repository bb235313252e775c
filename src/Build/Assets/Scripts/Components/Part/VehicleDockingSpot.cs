/*
 * Holds at most one MotorizedVehicle at a station part. TryDockVehicle claims the spot only while
 * it is empty, caches the vehicle's character and cargo containers and raises stop events. When a
 * train-starting event names the docked vehicle, the spot undocks it, raises leave events and may
 * play a camera event view. The event subscription made in Start is removed in OnDestroy.
 */
using System.Collections.Generic;
using Ixrinix;
using UnityEngine;
public class VehicleDockingSpot : PartComponent
{
    private MotorizedVehicle dockedVehicle;
    List<CharacterContainer> vehicleCharacterContainers;
    List<CargoContainer> vehicleCargoContainers;
   
    [Range(0f, 1f)]
    public float dockingOffset = 0.5f;

    public MotorizedVehicle DockedVehicle
    {
        get
        {
            return dockedVehicle;
        }
    }

    public override void Init(Part initializer)
    {
        base.Init(initializer);
        part.MakeVehicleDockingSpot(this);
    }

    public void Start()
    {
        GameEventManager.onTrainStarting += HandleOnTrainStarting;
    }

    void HandleOnTrainStarting(Vehicle train)
    {
        // Reacts only to the vehicle docked here; other starting trains are ignored.
        if (part.IsVehicleDockingSpot && dockedVehicle != null && dockedVehicle == train)
        {
            UndockVehicle();
            // PÅ VÄG UT FRÅN STATION
            GameEventManager.ThrowTrainLeavesVehicleDockingSpotEvent(part.VehicleDockingSpot, train);
            TutorialEventManager.ThrowTrainLeavesVehicleDockingSpotEvent(part.VehicleDockingSpot, train);
            // The leave view plays only outside a tutorial and only while the play camera shows
            // this part's own view.
            if (!Tutorial.TutorialInProgress)
                if (part.HasCameraView)
                    if (CameraManager.PlayCameraMover.CurrentView == part.CameraView)
                        part.CameraView.StartEventView("LeaveStationLeft");
        }
    }

    public float GetDirectionalDockingOffset(Path dockingPath, PathingAI pathingAI)
    {
        // The sign of the product picks the end the offset is measured from. Example: ReversedInt
        // -1, heading 1, dir 1 gives -1, so an offset of 0.3 becomes 0.7.
        return ((dockingPath.ReversedInt * pathingAI.CurrentHeading * pathingAI.CurrentDir) < 0) ? (1 - dockingOffset) : dockingOffset;
    }

    public bool IsFree()
    {
        return dockedVehicle == null;

    }

    public bool TryDockVehicle(MotorizedVehicle vehicle)
    {
        Debug.Log("trying to dock vehicle...");
        // A second vehicle is refused while the spot is occupied; the caller gets false and
        // nothing else changes.
        if (dockedVehicle == null)
        {
            Debug.Log("Docked vehicle!");

            dockedVehicle = vehicle;

            vehicleCharacterContainers = dockedVehicle.GetCharacterContainers();
            vehicleCargoContainers = dockedVehicle.GetCargoContainers();

            GameEventManager.ThrowTrainStopsAtVehileDockingSpotEvent(this, dockedVehicle);
            TutorialEventManager.ThrowTrainStoppedAtDockingSpotEvent(part);

            return true;
        }

        return false;
    }

    public void UndockVehicle()
    {
        if (dockedVehicle != null)
        {
            Debug.Log("Undock vehicle");
            // The cached lists are emptied before the reference is dropped, and the next
            // successful dock fills them again.
            vehicleCargoContainers.Clear();
            vehicleCharacterContainers.Clear();

            dockedVehicle = null;
        }
    }

    private void EnableCharacterPickupOnDockedVehicle(bool enable)
    {
        if (dockedVehicle != null)
        {
            for (int i = 0; i < vehicleCharacterContainers.Count; i++)
            {
                vehicleCharacterContainers[i].EnableCharacterPickup(enable);
            }
        }
    }

    void OnDestroy()
    {
        GameEventManager.onTrainStarting -= HandleOnTrainStarting;
    }
}
