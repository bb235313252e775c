using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A saved world: the parts in the parts and vehicles groups, the parts contained in other parts,
/// and how the world changes the amounts of parts in the menu. Saved as XML by WonderIO.
/// </summary>
[Serializable]
public class LevelData
{
	public List<PartStateData> partsGroupObjects = new List<PartStateData>();
	public List<PartStateData> vehiclesGroupObjects = new List<PartStateData>();
	public List<ContainedPartStateData> containedObjects = new List<ContainedPartStateData>();
	public List<PartAmountLevelMod> partAmountAdjustments = new List<PartAmountLevelMod>();

	/// <summary>
	/// Adds the data of a contained part, and returns its index.
	/// </summary>
	public int AddContainedPartStateData(ContainedPartStateData data)
	{
		containedObjects.Add(data);
		return containedObjects.Count - 1;
	}

	public Dictionary<string, PartAmountLevelMod> GetPartAmountMods()
	{
		Dictionary<string, PartAmountLevelMod> mods = new Dictionary<string, PartAmountLevelMod>();
		if (partAmountAdjustments != null)
		{
			for (int i = 0; i < partAmountAdjustments.Count; i++)
			{
				mods[partAmountAdjustments[i].partPrefabName] = partAmountAdjustments[i];
			}
		}
		return mods;
	}

	/// <summary>
	/// Keeps a part that sits in a container's slot; returns its index in the contained objects.
	/// </summary>
	public int AddContainedPart(Part part, int slot, LevelData levelData)
	{
		ContainedPartStateData data = new ContainedPartStateData();
		data.containedPart = part.GetPartStateData(levelData);
		data.containedInSlot = slot;
		return AddContainedPartStateData(data);
	}

	public List<PartStateData> GetPartStatesOfContainedPartStates()
	{
		List<PartStateData> states = new List<PartStateData>();
		for (int i = 0; i < containedObjects.Count; i++)
		{
			states.Add(containedObjects[i].containedPart);
		}
		return states;
	}
}

/// <summary>
/// The asset of a world that comes with the game (the tutorial, predefined levels).
/// </summary>
public class LevelDataWrapper : ScriptableObject
{
	public LevelData levelData;
}

/// <summary>
/// The saved state of one part: which prefab it is, where it stands, and what its components add.
/// </summary>
[Serializable]
public class PartStateData
{
	public string partPrefabName;
	public string partPrefabFolder;
	public SerializableVector3 position;
	public SerializableQuaternion rotation;
	public int rotationStepIndex;

	// Vehicles
	public int currentDir;
	public int currentFlip;
	public int currentHeading;
	public bool currentPathIsReversed;
	public float currentSpeed;
	public float requestedSpeed;
	public float elapsedTime;
	public bool isForcedStop;
	public List<int> indexesOfFollowers;
	public SerializableVector3[] pickupPositions;
	public SerializableQuaternion[] pickupRotations;

	// Containers: the parts in their slots (in the level's contained objects)
	public List<int> indexesOfContainedParts;

	// Track switches
	public bool isSwitched;

	// Tutorial
	public string tutorialLabel;
}

[Serializable]
public class ContainedPartStateData
{
	public int containedInSlot;
	public PartStateData containedPart;
}

[Serializable]
public class SerializableVector3
{
	public float x, y, z;

	public SerializableVector3()
	{
	}

	public SerializableVector3(Vector3 v)
	{
		x = v.x;
		y = v.y;
		z = v.z;
	}

	public Vector3 ConvertToVector3()
	{
		return new Vector3(x, y, z);
	}
}

[Serializable]
public class SerializableQuaternion
{
	public float x, y, z, w;

	public SerializableQuaternion()
	{
		w = 1f;
	}

	public SerializableQuaternion(Quaternion q)
	{
		x = q.x;
		y = q.y;
		z = q.z;
		w = q.w;
	}

	public Quaternion ConvertToQuaternion()
	{
		return new Quaternion(x, y, z, w);
	}
}
