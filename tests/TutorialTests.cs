// The tutorial (P13): a new profile's first world, played from the start with typed commands step by step.
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	// The screen point of a world point for the camera in use.
	static string ScreenOf(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		// Invariant culture keeps a dot as the decimal sign whatever the machine's locale, so a
		// command reads "512.5 384", never "512,5 384".
		return p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
	}

	static Part PartAt(string path)
	{
		return Engine.FindPath(path).GetComponent<Part>();
	}

	void OpenTutorial()
	{
		// This is a fresh profile in slot 0. Its saved world is the tutorial, which opens in play
		// mode.
		Type("tap Canvas/Profiles/Slot0/Empty", "tap Canvas/ProfileEditor/Done", "wait 1", "tap Canvas/LevelSelect/Levels/SavedWorld(Clone)/Group/Play", "wait 4");
		Assert.True(Tutorial.TutorialInProgress);
		Assert.True(GameController.InPlayMode);
	}

	[Fact]
	public void P13_TheTutorialRunsFromTheFirstRideToTheDiplomaAndBackToTheMenu()
	{
		OpenTutorial();
		Part train = PartAt("World/Vehicles/Locomotive");
		Assert.NotNull(Engine.FindPath("GUI/TutorialHand(Clone)"));
		Assert.NotNull(Engine.FindPath("GUI/TutorialCharacter/Character2D/Bubble/Panel/Content/TutorialBubbleDriveTrain(Clone)"));

		// 1: take the train and start it with the throttle
		Type("tap World/Vehicles/Locomotive", "wait 0.5", "drag GUI/VehicleHUD/Throttle 462 84 2");
		// The hand goes as soon as the step it points at is done.
		Assert.Null(Engine.FindPath("GUI/TutorialHand(Clone)"));
		VehicleDockingSpot firstStation = PartAt("World/Parts/Station").VehicleDockingSpot;
		// The failure message gives the train's position, showing where it got stuck.
		Assert.True(WaitFor(() => firstStation.DockedVehicle != null, 20), "at the first station " + train.Transform.position);

		// 2: the passenger boards from the station, and the station sends the train on
		Type("tap World/Parts/Station", "wait 1");
		Type("drag World/Parts/Station/Platform/Seat0/Boy World/Vehicles/Locomotive/PassengerWagon");
		Assert.NotNull(PartAt("World/Vehicles/Locomotive/PassengerWagon").CharacterContainer.GetAllContainedCharacters().Find(c => c.name == "Boy"));
		// Once the passenger is on board, the hand moves to Go.
		Assert.NotNull(Engine.FindPath("GUI/StationHUD/Go/TutorialHand(Clone)"));
		Type("tap GUI/StationHUD/Go", "wait 1");

		// 3: the crane takes the crate off the cargo wagon onto its platform, and sends the train on
		VehicleDockingSpot crane = PartAt("World/Parts/CraneSmall").VehicleDockingSpot;
		Assert.True(WaitFor(() => crane.DockedVehicle != null, 20), "at the crane " + train.Transform.position);
		Type("tap World/Parts/CraneSmall", "wait 1");
		Type("tap GUI/CraneHUD/Lift", "wait 1.5");
		Type(
			"drag GUI/CraneHUD/Rotation 262 84", "wait 3", "drag GUI/CraneHUD/Rotation 362 104", "wait 0.5", "tap GUI/CraneHUD/Lift", "wait 1.5");
		Assert.True(crane.Part.CargoContainer.HasCargo());
		Type("tap GUI/CraneHUD/Go", "wait 2");

		// 4: an obstacle before the switch: the switch sends the train round it
		Assert.True(WaitFor(() => ((PathingAI)train.AI).GetMotionState() == MotionState.stopped, 10));
		Type("wait 1", "tap World/Parts/RailSwitch/Lever", "wait 1");

		// 5: the train stops where a rail is missing; build mode, the rail, play mode
		Assert.True(WaitFor(() => Engine.FindPath("GUI/GameModeToggle/TutorialHand(Clone)") != null, 20), "at the gap " + train.Transform.position);
		Type("tap GUI/GameModeToggle", "wait 1");
		Assert.True(GameController.InBuildMode);
		Type("drag " + Rails + "RailStraight " + ScreenOf(new Vector3(18, 0, 2)) + " 30");
		// In build mode the toggle to press is the one in the parts menu, and the hand moves
		// there.
		Assert.NotNull(Engine.FindPath("GUI/BuildModePartsMenu/GameModeToggle (1)/TutorialHand(Clone)"));
		Type("tap GUI/BuildModePartsMenu/GameModeToggle (1)", "wait 1");
		Assert.True(GameController.InPlayMode);

		// The last station, the joy of the people waiting there, the diploma, and home
		Assert.True(WaitFor(() => Engine.FindPath("GUI/Gift(Clone)") != null, 40), "at the last station " + train.Transform.position);
		Type("tap GUI/Gift(Clone)", "wait 2");
		Assert.Equal("LevelMenu", Engine.ActiveScene);
		Assert.True(UserProfileManager.ActiveProfile.hasCompletedTutorial);
		Type("wait 2");
		// The medal is checked two seconds after the menu opens, later than the completion flag.
		Assert.True(UserProfileManager.ActiveProfile.HasBeenAwardedMedal);
	}

	[Fact]
	public void OnlyThePartTheStepPointsAtTakesInput()
	{
		OpenTutorial();
		Type("tap World/Parts/Station", "wait 1", "tap GUI/GameModeToggle");
		// Before the step's part is tapped, taps on the station and the mode toggle change
		// nothing.
		Assert.Equal(CameraState.World, CameraManager.PlayCameraMover.CurrentCameraState);
		Assert.True(GameController.InPlayMode);
		Type("tap World/Vehicles/Locomotive", "wait 1");
		// The locomotive, which the step points at, does take the tap.
		Assert.Equal(CameraState.Third, CameraManager.PlayCameraMover.CurrentCameraState);

		// The passenger can't be taken before the train stands at the station
		Type("drag World/Parts/Station/Platform/Seat0/Boy World/Vehicles/Locomotive/PassengerWagon");
		// The boy still sits on Seat0.
		Assert.Equal("Seat0", PartAt("World/Parts/Station/Platform/Seat0/Boy").Transform.parent.name);
	}
}
