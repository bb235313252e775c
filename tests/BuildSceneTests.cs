// The build scene's jobs (B1-B3), run from the start with typed commands.
using System.IO;
using UnityEngine;
using Xunit;

public class BuildSceneTests : GameTest
{
	[Fact]
	public void B1_PartsSavedByAutoSaveComeBackWhereTheyWere()
	{
		OpenNewWorld();
		Assert.True(GameController.InBuildMode);
		Assert.Equal(0, GameController.PartsGroup.childCount);
		// Parts are made directly in code. The rotation is set after creation, and AutoSave then
		// writes both parts to disk.
		Part rail = PartCreator.Create("RailStraight", "Rails", new Vector3(2, 0, 3));
		rail.Transform.rotation = Quaternion.Euler(0, 90, 0);
		PartCreator.Create("PassengerWagon", "Vehicles", new Vector3(-4, 0, 1));
		SaveLoadManager.AutoSave();

		Type("tap GUI/HomeButton", "wait 2", "tap Canvas/LevelSelect/Levels/SavedWorld(Clone)#1/Group/Play", "wait 2");
		Assert.Equal("BuildScene", Engine.ActiveScene);
		Transform parts = GameController.PartsGroup;
		Assert.Equal(2, parts.childCount);
		// After loading, the parts come back in the order they were made, so child 0 is the rail.
		Part loadedRail = parts.GetChild(0).GetComponent<Part>();
		Assert.Equal("RailStraight", loadedRail.name);
		Assert.Equal(new Vector3(2, 0, 3), loadedRail.Transform.position);
		Assert.Equal(90f, loadedRail.Transform.eulerAngles.y, 1);
		Assert.True(loadedRail.HasSnapPoints);
		Assert.True(parts.GetChild(1).GetComponent<Part>().IsVehicle);
	}

	[Fact]
	public void B2_PauseAndGoingHomeSaveTheWorldItsPreviewAndTheProfile()
	{
		OpenNewWorld();
		// Pausing writes the preview file while the build scene stays open.
		Type("pause");
		string world = UserProfileManager.ActiveProfile.GetSelectedLevelName();
		Assert.True(WonderIO.FileExists(UserProfile.BuildPreviewFileName(world)));
		Assert.Equal("BuildScene", Engine.ActiveScene);

		PartCreator.Create("RailStraight", "Rails", Vector3.zero);
		Type("tap GUI/HomeButton", "wait 2");
		UserProfile saved = WonderIO.LoadObject<UserProfile>("Profile0.xml", "Profiles");
		// The world's name is stored at index 1 of the profile's levels, after the tutorial slot.
		Assert.Equal(world, saved.levels[1]);
		Assert.Single(WonderIO.LoadObject<LevelData>(world).partsGroupObjects);
		Texture2D preview = WonderIO.LoadImage(UserProfile.BuildPreviewFileName(world));
		// The preview is a full 1024x768 screen capture, and the level icon later shows that same
		// texture.
		Assert.Equal(1024, preview.width);
		Assert.Equal(768, preview.height);
		Assert.Equal("LevelMenu", Engine.ActiveScene);
		LevelIcon icon = Engine.FindPath("Canvas/LevelSelect/Levels/SavedWorld(Clone)#1").GetComponent<LevelIcon>();
		Assert.Equal(1024, icon.worldScreenShot.texture.width);
	}

	[Fact]
	public void B3_TheGameModeToggleSwitchesStateAndCameras()
	{
		OpenNewWorld();
		Assert.True(Engine.FindPath("BuildCamera").activeSelf);
		Assert.False(Engine.FindPath("PlayCamera").activeSelf);

		Type("tap GUI/GameModeToggle", "wait 1");
		Assert.True(GameController.InPlayMode);
		Assert.True(Engine.FindPath("PlayCamera").activeSelf);
		Assert.False(Engine.FindPath("BuildCamera").activeSelf);
		Assert.Same(Engine.FindPath("PlayCamera").GetComponent<Camera>(), Camera.main);

		Type("tap GUI/BuildModePartsMenu/TrainGarageButton");
		// In play mode, the garage button does nothing. It opens the garage only after switching
		// back to build mode.
		Assert.False(GameController.InTrainGarageMode);
		Type("tap GUI/GameModeToggle", "wait 1", "tap GUI/BuildModePartsMenu/TrainGarageButton", "wait 1");
		Assert.True(GameController.InTrainGarageMode);
		Assert.True(Engine.FindPath("TrainStallCamera").activeSelf);
		Assert.True(Engine.FindPath("GUI/GarageGraphics").activeSelf);

		// Leaving the garage returns to build mode and its camera.
		Type("tap GUI/TrainStallPartsMenu/BackFromTrainGarage", "wait 1");
		Assert.True(GameController.InBuildMode);
		Assert.True(Engine.FindPath("BuildCamera").activeSelf);
	}
}
