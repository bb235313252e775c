/*
 * Runs a vehicle steered by its PathingAI that leads a train of follower vehicles. The followers
 * list is kept in step with the PathingAI's follower AIs through AddFollowVehicle,
 * RemoveFollowVehicle and ClearFollowers. Level saving stores the followers and their pickup local
 * poses, each follower's state in the level's contained-object list, and loading recreates the
 * followers under this part before registering the leader-first train with TrainSetManager.
 * Container queries and the animator speed cover the whole train.
 */
using System.Collections.Generic;
using UnityEngine;

public class MotorizedVehicle : Vehicle
{
    private List<Vehicle> _followers = new List<Vehicle>();
    private PathingAI _pathingAI;


    /// <summary>
    /// Parallel arrays of follower local poses; slot 0 belongs to the leader and is left at its
    /// default.
    /// </summary>
    private Vector3[] pickupPositions = new Vector3[0];
    private Quaternion[] pickupRotations = new Quaternion[0];

    public ParticleSystem steamParticleBurst;

    public PathingAI PathingAI
    {
        get
        {
            return _pathingAI;
        }
    }

    public List<Vehicle> Followers
    {
        get
        {
            return _followers;
        }
    }

    public override void AddStateData(PartStateData partStateData, LevelData levelData)
    {
        base.AddStateData(partStateData, levelData);

        // save follower pickup positions
        partStateData.pickupPositions = new SerializableVector3[pickupPositions.Length];
        // Rotations are saved at the same indexes as positions.
        partStateData.pickupRotations = new SerializableQuaternion[pickupRotations.Length];
        for (int i = 0; i < pickupPositions.Length; i++)
        {
            partStateData.pickupPositions[i] = new SerializableVector3(pickupPositions[i]);
            partStateData.pickupRotations[i] = new SerializableQuaternion(pickupRotations[i]);
        }

        partStateData.indexesOfFollowers = new List<int>();
        for (int i = 0; i < _followers.Count; i++)
        {
            ContainedPartStateData containedPartStateData = new ContainedPartStateData();
            // Each follower's full state is stored in the level data, and only the index returned
            // by AddContainedPartStateData is kept here; containedInSlot records the follower
            // order.
            containedPartStateData.containedPart = _followers[i].Part.GetPartStateData(levelData);
            containedPartStateData.containedInSlot = i;
            partStateData.indexesOfFollowers.Add(levelData.AddContainedPartStateData(containedPartStateData));
        }
    }

    public override void ApplyStateData(PartStateData partStateData, LevelData levelData)
    {
        base.ApplyStateData(partStateData, levelData);

        // Load follower pickup positions
        if (partStateData.pickupPositions != null && partStateData.pickupRotations != null)
        {
            this.pickupPositions = new Vector3[partStateData.pickupPositions.Length];
            this.pickupRotations = new Quaternion[partStateData.pickupRotations.Length];
            for (int i = 0; i < pickupPositions.Length; i++)
            {
                pickupPositions[i] = partStateData.pickupPositions[i].ConvertToVector3();
                pickupRotations[i] = partStateData.pickupRotations[i].ConvertToQuaternion();
            }
        }

        // Load containing parts
        if (partStateData.indexesOfFollowers != null)
        {
            for (int i = 0; i < partStateData.indexesOfFollowers.Count; i++)
            {
                ContainedPartStateData containedPartStateData = levelData.containedObjects[partStateData.indexesOfFollowers[i]];
                // Recreated followers are parented under this part and added back, which also
                // reconnects their follower AI to the PathingAI.
                Part followerPart = PartCreator.Create(containedPartStateData.containedPart, levelData, GameController.VehiclesGroup);
                followerPart.Transform.parent = part.Transform;
                AddFollowVehicle(followerPart.Vehicle);
            }
        }

        // Register this train
        Part[] trainSet = new Part[1 + _followers.Count];
        // The leader is registered first, followed by the followers in list order.
        trainSet[0] = part;
        for (int i = 1; i < trainSet.Length; i++)
        {
            trainSet[i] = _followers[i - 1].Part;
        }
        TrainSetManager.RegisterTrainSet(trainSet);
    }

    public override void Init(Part initializer)
    {
        base.Init(initializer);
        // Other members use _pathingAI without a null check, so a missing PathingAI is logged
        // here.
        _pathingAI = AI as PathingAI;
        if (_pathingAI == null)
        {
            Debug.LogError("Missing PathingAI on MotorizedVehicle", gameObject);
        }

    }

    protected override void Update()
    {
        if (GameController.CurrentGameState == GameState.PlayMode && animator != null)
            animator.SetFloat(speedParam, _pathingAI.CurrentSpeed * _pathingAI.CurrentFlip * _pathingAI.speedMultiplier * 0.4f);
    }

    public override bool IsMoving()
    {
        if (_pathingAI.GetMotionState() == MotionState.running)
            return true;
        else
            return false;
    }

    public void SaveFollowerInformation(Part[] trainSet)
    {
        // For a train of 3 parts, the arrays get length 3 and only slots 1 and 2 are filled, since
        // index 0 is this leader.
        int length = trainSet.Length;
        pickupPositions = new Vector3[length];
        pickupRotations = new Quaternion[length];
        for (int i = 1; i < length; i++)
        {
            // Reparenting happens before the pose is read, so the stored pose is relative to the
            // leader.
            trainSet[i].Transform.parent = this.Part.Transform;
            pickupPositions[i] = trainSet[i].Transform.localPosition;
            pickupRotations[i] = trainSet[i].Transform.localRotation;
            AddFollowVehicle(trainSet[i].Vehicle);
        }
    }

    public void ApplyFollowerInformation(Part[] trainSet)
    {
        // Poses are applied only when the saved arrays match this train's length; otherwise the
        // followers keep their current local poses.
        if (pickupPositions.Length == trainSet.Length && pickupRotations.Length == trainSet.Length)
        {
            for (int i = 1; i < trainSet.Length; i++)
            {
                trainSet[i].Transform.localPosition = pickupPositions[i];
                trainSet[i].Transform.localRotation = pickupRotations[i];
            }
        }
    }

    public void AddFollowVehicle(Vehicle vehicle)
    {
        // Duplicates are ignored, so the follower AI is never added twice.
        if (!_followers.Contains(vehicle))
        {
            _followers.Add(vehicle);
            _pathingAI.AddFollowerAI(vehicle.AI as FollowerAI);
        }
    }

    public void RemoveFollowVehicle(Vehicle vehicle)
    {
        // Removes the vehicle from both the followers list and the PathingAI.
        _followers.Remove(vehicle);
        _pathingAI.RemoveFollowerAI(vehicle.AI as FollowerAI);
    }

    public void ClearFollowers()
    {
        _followers.Clear();
        _pathingAI.ClearFollowerAIs();
    }

    public List<CharacterContainer> GetCharacterContainers()
    {
        // Containers are listed with the leader first, then followers in order; parts without a
        // character container are skipped.
        List<CharacterContainer> characterContainers = new List<CharacterContainer>();
        if (part.IsCharacterContainer)
        {
            characterContainers.Add(part.CharacterContainer);
        }

        for (int i = 0; i < _followers.Count; i++)
        {
            if (_followers[i].Part.IsCharacterContainer)
            {
                characterContainers.Add(_followers[i].Part.CharacterContainer);
            }
        }
        return characterContainers;
    }

    public List<CargoContainer> GetCargoContainers()
    {
        // Collects cargo containers in the same leader-first order.
        List<CargoContainer> cargoContainers = new List<CargoContainer>();
        if (part.IsCargoContainer)
        {
            cargoContainers.Add(part.CargoContainer);
        }

        for (int i = 0; i < _followers.Count; i++)
        {
            if (_followers[i].Part.IsCargoContainer)
            {
                cargoContainers.Add(_followers[i].Part.CargoContainer);
            }
        }
        return cargoContainers;
    }

    public void EmitSteamParticleBurst()
    {
        if (steamParticleBurst != null)
        {
            steamParticleBurst.Play();
        }
    }
}
