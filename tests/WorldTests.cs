// Play mode's world (P6-P9, P11, P12): cranes, passengers, hay, the monkey, missions and joy, run from the start
// with typed commands.
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
	/// <summary>
	/// Prefix of the character buttons in the parts menu; a part name is appended to it, e.g.
	/// Characters + "Boy".
	/// </summary>
	const string Characters = "GUI/BuildModePartsMenu/Characters/ButtonPanel(Clone)/";

	// A straight line of rails from z = -1 to z = 7 at x = -3, with a locomotive and the given wagons on it,
	// running towards the end (where it stops).
	PathingAI TrainOnLine(params string[] wagons)
	{
		Type("tap GUI/BuildModePartsMenu/Rails");
		// Four drags, at z = 0, 2, 4 and 6, one rail for every two units.
		for (int z = 0; z <= 6; z += 2) Type("drag " + Rails + "RailStraight " + At(-3, z));
		MakeTrain(wagons);
		Type("drag GUI/TrainSetButton/Locomotive " + At(-3, 2) + " 30");
		return Train();
	}

	float TowerAngle()
	{
		float angle = Engine.FindPath("World/Parts/CraneSmall/Tower").transform.localEulerAngles.y;
		// localEulerAngles.y is read in 0..360, so angles above 180 are moved to negative, e.g.
		// 260 → -100, while 100 stays 100.
		return angle > 180 ? angle - 360 : angle;
	}

	[Fact]
	public void P6_TheCraneTakesTheCrateOffTheWagonAtItOntoItsPlatformAndSendsTheTrainOn()
	{
		OpenNewWorld();
		LayLoop("RailStraight", "CraneSmall");
		MakeTrain("CargoWagon", "PassengerWagon");
		Type("drag GUI/TrainSetButton/Locomotive " + At(-1, 2) + " 30", "tap GUI/GameModeToggle", "tap World/Parts/CraneSmall", "wait 0.5");
		Assert.True(Engine.FindPath("GUI/CraneHUD").activeSelf);
		Part crane = Engine.FindPath("World/Parts/CraneSmall").GetComponent<Part>();
		Part wagon = Engine.FindPath("World/Vehicles/Locomotive/CargoWagon").GetComponent<Part>();
		// The crate is read from slot 0 before play so its identity can be followed through the
		// moves.
		Part crate = wagon.CargoContainer.GetCargoInSlot(0);
		VehicleDockingSpot spot = crane.VehicleDockingSpot;
		Assert.True(WaitFor(() => spot.DockedVehicle != null, 10));

		// Take the crate and send the train on: the passenger wagon passing under the crane takes no cargo
		Type("tap GUI/CraneHUD/Lift", "wait 1.5");
		// After Lift the crate hangs from the crane's CargoSpot and the wagon is empty.
		Assert.Equal("CargoSpot", crate.Transform.parent.name);
		Assert.False(wagon.CargoContainer.HasCargo());
		Type("tap GUI/CraneHUD/Go", "wait 1");
		Assert.Null(spot.DockedVehicle);
		// Lifting again 0.5 s after Go, while the passenger wagon passes, leaves the crate where
		// it was.
		Type("wait 0.5", "tap GUI/CraneHUD/Lift", "wait 1.5");
		Assert.Equal("CargoSpot", crate.Transform.parent.name);

		// Round to the platform (the crane's limit) and set it down there
		Type("drag GUI/CraneHUD/Rotation 262 84", "wait 3", "drag GUI/CraneHUD/Rotation 362 104", "wait 0.5");
		// The two rotation drags end with the tower at 100 degrees, the angle the asserts expect.
		Assert.Equal(100f, TowerAngle(), 0);
		Type("tap GUI/CraneHUD/Lift", "wait 1.5");
		// Lowering puts the same crate into the crane's own slot 0.
		Assert.Same(crate, crane.CargoContainer.GetCargoInSlot(0));
	}

	[Fact]
	public void P7_APassengerWaitingAtTheStationBoardsTheTrainAndRidesWithIt()
	{
		OpenNewWorld();
		LayLoop("Station");
		// The boy dropped at (-3.6, 0) lands on the station's Seat0, the path read next.
		Type("tap GUI/BuildModePartsMenu/Characters", "drag " + Characters + "Boy " + At(-3.6f, 0));
		Part boy = Engine.FindPath("World/Parts/Station/Platform/Seat0/Boy").GetComponent<Part>();
		MakeTrain("PassengerWagon");
		Type("drag GUI/TrainSetButton/Locomotive " + At(-1, 2) + " 30", "tap GUI/GameModeToggle");
		VehicleDockingSpot station = Engine.FindPath("World/Parts/Station").GetComponent<VehicleDockingSpot>();
		Assert.True(WaitFor(() => station.DockedVehicle != null, 15));

		Type("tap World/Parts/Station", "wait 0.5", "drag World/Parts/Station/Platform/Seat0/Boy World/Vehicles/Locomotive/PassengerWagon");
		Part wagon = Engine.FindPath("World/Vehicles/Locomotive/PassengerWagon").GetComponent<Part>();
		// The boy's slot now belongs to the wagon's container, and the station's container is
		// empty.
		Assert.Same(wagon.CharacterContainer, boy.Character.Slot.CharacterContainer);
		Assert.True(station.Part.CharacterContainer.IsEmpty());
		// The station in view keeps its train until Go
		Type("wait 4");
		Assert.NotNull(station.DockedVehicle);
		Type("tap GUI/StationHUD/Go", "wait 3");
		// Three seconds after Go the boy is within 1.5 units of the moving wagon, away from his
		// seat at x = -3.6.
		Assert.True(Vector3.Distance(wagon.Transform.position, boy.Transform.position) < 1.5f);
		Assert.True(boy.Transform.position.x > -3.5f);
	}

	[Fact]
	public void P8_HayDraggedFromAStandingWagonFeedsTheAnimal()
	{
		OpenNewWorld();
		Type("tap GUI/BuildModePartsMenu/Characters", "drag " + Characters + "Cow 600 300");
		Part cow = Engine.FindPath("World/Parts/Cow").GetComponent<Part>();
		Part fed = null;
		// Starts at None, so it changes only if the pick-up event fires.
		ConsumableItemType picked = ConsumableItemType.None;
		GameEventManager.PartHandler onFed = animal => fed = animal;
		GameEventManager.ConsumableItemTypeHandler onPicked = item => picked = item;
		GameEventManager.onFedAnimal += onFed;
		GameEventManager.onPickedUpConsumableItemEvent += onPicked;
		try
		{
			PathingAI train = TrainOnLine("HayWagon");
			// Five seconds let the train reach the end of the line and stop, so the hay can be
			// dragged off a standing wagon.
			Type("tap GUI/GameModeToggle", "wait 5", "tap World/Vehicles/Locomotive", "wait 1");
			Assert.Equal(MotionState.stopped, train.GetMotionState());
			Type("drag World/Vehicles/Locomotive/HayWagon World/Parts/Cow", "wait 0.5");
			Assert.Equal(ConsumableItemType.Hay, picked);
			Assert.Same(cow, fed);
			Part hayWagon = Engine.FindPath("World/Vehicles/Locomotive/HayWagon").GetComponent<Part>();
			// Exactly one of the two hay slots still holds a bale, so one bale went to the cow.
			Assert.Single(Enumerable.Range(0, 2), i => hayWagon.CargoContainer.GetCargoInSlot(i) != null);
		}
		finally
		{
			GameEventManager.onFedAnimal -= onFed;
			GameEventManager.onPickedUpConsumableItemEvent -= onPicked;
		}
	}

	[Fact]
	public void P9_TheMonkeyGrabsCargoPassingItsTreeAndThrowsItAwayInASmokePuff()
	{
		OpenNewWorld();
		// The tree stands at x = -4.1, beside the line of rails at x = -3.
		Type("tap GUI/BuildModePartsMenu/Scenery", "drag " + Scenery + "MonkeyTree " + At(-4.1f, 3));
		TrainOnLine("HayWagon");
		Part hayWagon = Engine.FindPath("World/Vehicles/Locomotive/HayWagon").GetComponent<Part>();
		Part tree = Engine.FindPath("World/Parts/MonkeyTree").GetComponent<Part>();
		Type("tap GUI/GameModeToggle");
		Assert.True(WaitFor(() => tree.CargoContainer.HasCargo(), 6));
		Part bale = tree.CargoContainer.GetCargoInSlot(0);
		// At the moment the monkey has it, the wagon still has one bale left.
		Assert.Single(Enumerable.Range(0, 2), i => hayWagon.CargoContainer.GetCargoInSlot(i) != null);

		// The bale reference compares equal to null once Unity destroys the object.
		Assert.True(WaitFor(() => bale == null, 3));
		Assert.False(tree.CargoContainer.HasCargo());
		Assert.NotNull(Engine.FindPath("ExplosionParticleEffect(Clone)"));
	}

	[Fact]
	public void P11_P12_AMissionDoneGivesJoyAndALevelUpUnlocksAPartForTheProfile()
	{
		Type("tap Canvas/Profiles/Slot0/Empty", "tap Canvas/ProfileEditor/Done", "wait 1");
		// The joy is set before the world opens, so the mission's reward is counted on top of 19.
		UserProfileManager.ActiveProfile.profileJoy = 19;
		Type("tap Canvas/LevelSelect/ScrollRight", "wait 1", "tap Canvas/LevelSelect/Levels/CreateWorld(Clone)/Group/Play", "wait 2");
		// The giraffe button has a Locked child, and it is shown.
		Assert.False(Engine.FindPath("GUI/BuildModePartsMenu/Characters/ButtonPanel(Clone)/Giraffe/Locked") == null);
		Assert.True(Engine.FindPath(Characters + "Giraffe/Locked").activeSelf);

		Type("tap GUI/BuildModePartsMenu/Scenery", "drag " + Scenery + "MonkeyTree " + At(-4.1f, 3));
		TrainOnLine("HayWagon");
		Part tree = Engine.FindPath("World/Parts/MonkeyTree").GetComponent<Part>();
		Type("tap GUI/GameModeToggle", "wait 1");
		Assert.IsType<LoadCargoMission>(tree.Mission);
		Assert.NotNull(Engine.FindPath("World/Parts/MonkeyTree/SpeachBubble(Clone)"));

		Assert.True(WaitFor(() => tree.CargoContainer.HasCargo(), 6));
		Assert.True(WaitFor(() => Engine.FindPath("GUI/Gift(Clone)") != null, 8));
		// Joy of 19 plus the finished mission reaches level 2.
		Assert.Equal(2, JoyManager.Instance.CurrentLevel);
		// Each star rings at a higher pitch; the level up sounds
		float[] stars = AudioManager.Instance.GetComponentsInChildren<AudioSource>().Where(s => s.LastPlayed != null && s.LastPlayed.name == "star")
			.Select(s => s.pitch).ToArray();
		// At least two star sounds played, and not all at one pitch.
		Assert.True(stars.Length > 1 && stars.Max() > stars.Min());
		Assert.Equal("levelUp", AudioManager.Instance.sfx.LastPlayed.name);
		// Assert.Single returns the profile's only part mod, which the level up added for the
		// giraffe.
		PartDataUserMod giraffe = Assert.Single(UserProfileManager.ActiveProfile.partMods);
		Assert.Equal("Giraffe", giraffe.partPrefabName);
		Assert.True(giraffe.isUnlocked);

		Type("tap GUI/Gift(Clone)", "tap GUI/GameModeToggle", "wait 1", "tap GUI/BuildModePartsMenu/Characters");
		Assert.False(Engine.FindPath(Characters + "Giraffe/Locked").activeSelf);
	}

	[Fact]
	public void AMissionIsGivenOnlyWhereItCanBeDoneAndEndsWhenItsTargetGoes()
	{
		OpenNewWorld();
		// The boy is at (4, -5) and the windmill, the only other part, is at (-8, 6).
		Type("tap GUI/BuildModePartsMenu/Characters", "drag " + Characters + "Boy " + At(4, -5),
			"tap GUI/BuildModePartsMenu/Scenery", "drag " + Scenery + "Windmill " + At(-8, 6));
		Part boy = Engine.FindPath("World/Parts/Boy").GetComponent<Part>();
		Type("tap GUI/GameModeToggle", "wait 2");
		Assert.IsType<TravelToLocationMission>(boy.Mission);

		// The windmill thrown away in build mode: the mission can't be done any more
		Type("tap GUI/GameModeToggle", "drag World/Parts/Windmill 950 300", "wait 0.1", "tap GUI/GameModeToggle", "wait 1");
		Assert.False(boy.HasMission);
		Assert.Null(Engine.FindPath("World/Parts/Boy/SpeachBubble(Clone)"));
	}
}
