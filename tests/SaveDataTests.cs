/*
 * A LevelData holding one placed rail, one contained crate and one amount adjustment is saved
 * through WonderIO, read back, and each entry is checked.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SaveDataTests : GameTest
{
	[Fact]
	public void LevelDataSavedByWonderIOIsReadBack()
	{
		LevelData level = new LevelData();
		PartStateData rail = new PartStateData { partPrefabName = "RailStraight", partPrefabFolder = "Rails",
			position = new SerializableVector3(new Vector3(2, 0, -4)), rotation = new SerializableQuaternion(Quaternion.Euler(0, 90, 0)) };
		level.partsGroupObjects.Add(rail);
		// Contained parts go in through AddContainedPartStateData and are read back with
		// GetPartStatesOfContainedPartStates.
		level.AddContainedPartStateData(new ContainedPartStateData { containedInSlot = 1, containedPart = new PartStateData { partPrefabName = "Crate" } });
		level.partAmountAdjustments.Add(new PartAmountLevelMod { partPrefabName = "RailStraight", amountAdjustment = -1 });

		Assert.True(WonderIO.SaveObject(level, "World1"));
		LevelData loaded = WonderIO.LoadObject<LevelData>("World1");

		Assert.Equal("RailStraight", loaded.partsGroupObjects[0].partPrefabName);
		Assert.Equal(new Vector3(2, 0, -4), loaded.partsGroupObjects[0].position.ConvertToVector3());
		// The rotation is checked by its y angle to two decimal places, not by exact quaternion
		// equality.
		Assert.Equal(90f, loaded.partsGroupObjects[0].rotation.ConvertToQuaternion().eulerAngles.y, 2);
		Assert.Equal("Crate", loaded.GetPartStatesOfContainedPartStates()[0].partPrefabName);
		Assert.Equal(-1, loaded.GetPartAmountMods()["RailStraight"].amountAdjustment);
	}
}
