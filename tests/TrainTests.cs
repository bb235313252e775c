// Trains and road vehicles (P1-P5, P10), run from the start with typed commands: rails laid from the parts
// menu, a train made in the garage and dropped on them, then play mode.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its scene with command strings passed to Type and checks the result with
/// asserts; where motion takes time it polls with WaitFor, whose bool result the asserts test
/// against a limit in seconds.
/// </summary>
public class TrainTests : GameTest
{
	// Lays the loop, makes the train and drops it on the rail at (-1, 0, 2), heading +z.
	PathingAI TrainOnLoop(bool withStation = false)
	{
		// withStation only changes the part name handed to LayLoop, so the same loop is laid with
		// a Station in place of a RailStraight.
		LayLoop(withStation ? "Station" : "RailStraight");
		MakeTrain("PassengerWagon", "PassengerWagon");
		// The locomotive is dragged off the train-set button and dropped at the screen point of
		// At(-1, 2), which P1 expects to be world position (-1, 0, 2).
		Type("drag GUI/TrainSetButton/Locomotive " + At(-1, 2) + " 30");
		// Callers get the placed locomotive's PathingAI, through which they read the wagons,
		// position and motion state.
		return Train();
	}

	[Fact]
	public void P1_ASetDroppedOnRailsStandsOnThemAndATapTurnsIt()
	{
		PathingAI train = TrainOnLoop();
		// The drop point maps exactly onto the rail, so the locomotive stands where it was dropped
		// with no offset.
		Assert.Equal(new Vector3(-1, 0, 2), train.Transform.position);
		// Two units apart along the rails: the second wagon stands on the curve after the switch.
		Assert.Equal(new[] { new Vector3(-1, 0, 0), new Vector3(-1.5f, 0, -1.8f) },
			train.FollowerAIs.Select(f => Round(f.Transform.position)));
		// Once the set stands on it, this rail is blocked from interaction.
		Assert.True(Engine.FindPath("World/Parts/RailStraight#2").GetComponent<Part>().IsInteractionBlocked);

		// A tap on the standing locomotive turns the whole set: the locomotive moves to where the
		// last wagon stood, (-1.5, 0, -1.8), as checked just above.
		Type("tap World/Vehicles/Locomotive");
		Assert.True(train.IsFlipped);
		Assert.Equal(new Vector3(-1.5f, 0, -1.8f), Round(train.Transform.position));
		// After one second of play the turned locomotive has moved from x = -1.5 to below x =
		// -1.9.
		Type("tap GUI/GameModeToggle", "wait 1");
		Assert.True(train.Transform.position.x < -1.9f);
		// The rail is looked up again and polled for up to 4 seconds until the moving set has
		// released it.
		Part rail = Engine.FindPath("World/Parts/RailStraight#2").GetComponent<Part>();
		Assert.True(WaitFor(() => !rail.IsInteractionBlocked, 4));
	}

	// Each physics step, how far the locomotive went against how far it says it went (docking counts on the latter).
	class StepProbe : MonoBehaviour
	{
		/// <summary>
		/// Must be set before play mode starts, because FixedUpdate reads it every step.
		/// </summary>
		public PathingAI train;
		/// <summary>
		/// Largest absolute gap seen between the distance moved in one step and TravelDistance,
		/// e.g. 0.0502 moved against 0.05 counted gives 0.0002.
		/// </summary>
		public float worstMiscount;
		/// <summary>
		/// Position at the previous physics step; it updates outside play mode too, so the first
		/// play step compares against the last build-mode position.
		/// </summary>
		Vector3 last;

		void FixedUpdate()
		{
			if (GameController.InPlayMode) worstMiscount = Mathf.Max(worstMiscount, Mathf.Abs(Vector3.Distance(last, train.Transform.position) - train.TravelDistance));
			last = train.Transform.position;
		}
	}

	static Vector3 Round(Vector3 v)
	{
		// Rounds each coordinate to one decimal so positions can be compared with Vector3
		// equality, e.g. -1.83 → -18.3 → -18 → -1.8.
		return new Vector3(Mathf.Round(v.x * 10) / 10, Mathf.Round(v.y * 10) / 10, Mathf.Round(v.z * 10) / 10);
	}

	[Fact]
	public void P2_TheTrainRunsRoundTakesTheSwitchAsSetAndStopsBeforeTheTrackEnd()
	{
		PathingAI train = TrainOnLoop();
		// The probe is added before play mode so its first counted step is the train's first move.
		StepProbe probe = train.gameObject.AddComponent<StepProbe>();
		probe.train = train;
		Type("tap GUI/GameModeToggle");
		// Waiting first for x < -2.95 and then for x back near -1 with z > 2 makes the train
		// complete one full lap before the switch is touched.
		Assert.True(WaitFor(() => train.Transform.position.x < -2.95f, 10));
		Assert.True(WaitFor(() => train.Transform.position.x > -1.05f && train.Transform.position.z > 2, 10));

		// Tapping the lever after the lap sends the train the other way at the switch, and 12
		// seconds gives it time to reach the track end and stop.
		Type("wait 4", "tap World/Parts/RailSwitch/Lever", "wait 12");
		Assert.Equal(new Vector3(0, 0, 0), Round(train.Transform.position));
		Assert.Equal(MotionState.stopped, train.GetMotionState());
		// Precision 1 compares the heading rounded to one decimal place.
		Assert.Equal(90f, train.Transform.eulerAngles.y, 1);
		// From one rail onto the next too
		Assert.True(probe.worstMiscount < 0.001f, "a step went " + probe.worstMiscount + " more or less than counted");
	}

	[Fact]
	public void P3_TheTrainDocksAtTheStationThenLeavesAgain()
	{
		// The counters are captured by handlers on static events, which the finally block removes
		// again so later tests do not keep counting.
		int stops = 0, leaves = 0;
		GameEventManager.VehicleDockingSpotVehicleHandler stopped = (spot, vehicle) => stops++;
		GameEventManager.VehicleDockingSpotVehicleHandler left = (spot, vehicle) => leaves++;
		GameEventManager.onTrainStopsAtVehicleDockingSpot += stopped;
		GameEventManager.onTrainLeavesVehicleDockingSpot += left;
		try
		{
			PathingAI train = TrainOnLoop(true);
			VehicleDockingSpot station = Engine.FindPath("World/Parts/Station").GetComponent<VehicleDockingSpot>();
			Type("tap GUI/GameModeToggle");
			// Exactly one stop is expected within 12 seconds.
			Assert.True(WaitFor(() => stops == 1, 12));
			Assert.Same(train.Vehicle, station.DockedVehicle);
			Vector3 docked = train.Transform.position;
			Type("wait 2.8");
			// The dock lasts longer than 2.8 seconds: nothing has moved and no leave has fired.
			Assert.Equal(docked, train.Transform.position);
			Assert.Equal(0, leaves);

			Type("wait 0.5");
			// After another 0.5 s (3.3 s in all) the train has left, so the stop lasts between 2.8
			// and 3.3 seconds.
			Assert.Equal(1, leaves);
			Assert.Null(station.DockedVehicle);
			Assert.NotEqual(docked, train.Transform.position);
		}
		finally
		{
			GameEventManager.onTrainStopsAtVehicleDockingSpot -= stopped;
			GameEventManager.onTrainLeavesVehicleDockingSpot -= left;
		}
	}

	[Fact]
	public void P3_ATrainDrivenWithTheThrottlePassesStationsAndDocksWhereThePlayerStopsIt()
	{
		PathingAI train = TrainOnLoop(true);
		VehicleDockingSpot station = Engine.FindPath("World/Parts/Station").GetComponent<VehicleDockingSpot>();
		// A tap on the locomotive in play mode hands it to the player, and dragging the HUD
		// throttle to 412 84 sets a speed of 0.5.
		Type("tap GUI/GameModeToggle", "wait 0.5", "tap World/Vehicles/Locomotive", "drag GUI/VehicleHUD/Throttle 412 84 2");
		Assert.True(train.IsPlayerControlling);
		Assert.True(WaitFor(() => train.Transform.position.z < -1, 10));
		// While the player drives, the train passes the station without docking.
		Assert.Null(station.DockedVehicle);
		Assert.Equal(0.5f, train.CurrentSpeed);

		Assert.True(WaitFor(() => train.Transform.position.x < -2.9f && train.Transform.position.z < 0.5f, 20));
		// Dragging the throttle back to 380 84 stops the train, and it docks at the station there.
		Type("drag GUI/VehicleHUD/Throttle 380 84 2", "wait 1");
		Assert.Same(train.Vehicle, station.DockedVehicle);

		// A second tap on the locomotive gives control back.
		Type("tap World/Vehicles/Locomotive");
		Assert.False(train.IsPlayerControlling);
	}

	[Fact]
	public void P4_TheGarageSendsOutASetOnlyWithALocomotiveAndTheButtonTakesItBack()
	{
		LayLoop();
		// With only a wagon in the garage the exit shows as disabled.
		Type("tap GUI/BuildModePartsMenu/TrainGarageButton", "wait 1", "drag " + Vehicles + "PassengerWagon 300 384", "wait 1");
		Assert.True(Engine.FindPath("GUI/GarageGraphics/ExitTrainDisabled").activeSelf);
		Assert.False(Engine.FindPath("GUI/GarageGraphics/ExitTrainEnabled").activeSelf);

		Type("drag " + Vehicles + "Locomotive 400 384", "wait 1", "tap GUI/GarageGraphics/ExitTrainEnabled", "wait 1");
		Assert.True(GameController.InBuildMode);
		Part locomotive = Engine.FindPath("GUI/TrainSetButton/Locomotive").GetComponent<Part>();
		Assert.True(TrainSetButton.IsPartOfSet(locomotive));
		// The set has two parts with the wagon second, so the locomotive heads it at index 0.
		Assert.Equal(2, TrainSetManager.GetSetContaining(locomotive).Length);
		Assert.Equal("PassengerWagon", TrainSetManager.GetSetContaining(locomotive)[1].name);

		// A drop at (5, 5) misses the rails, so the locomotive stays on the button.
		Type("drag GUI/TrainSetButton/Locomotive " + At(5, 5) + " 30");
		Assert.NotNull(Engine.FindPath("GUI/TrainSetButton/Locomotive"));
		// The set is placed on the rails and then dragged to 62 54, which returns it: the button
		// copy exists again and the world copy is gone.
		Type("drag GUI/TrainSetButton/Locomotive " + At(-1, 2) + " 30", "drag World/Vehicles/Locomotive 62 54 30");
		Assert.NotNull(Engine.FindPath("GUI/TrainSetButton/Locomotive"));
		Assert.Null(Engine.FindPath("World/Vehicles/Locomotive"));
	}

	[Fact]
	public void P5_TappingATrainFollowsItTheHUDTurnsToFirstPersonAndATapLetsGo()
	{
		PathingAI train = TrainOnLoop();
		CameraMover camera = CameraManager.PlayCameraMover;
		Type("tap GUI/GameModeToggle", "wait 1", "tap World/Vehicles/Locomotive", "wait 1");
		// Tapping the locomotive in play mode switches the camera to Third and onto the train's
		// own CameraView.
		Assert.Equal(CameraState.Third, camera.CurrentCameraState);
		Assert.Same(train.Part.CameraView, camera.CurrentView);
		Assert.True(Engine.FindPath("GUI/VehicleHUD").activeSelf);

		Type("tap GUI/VehicleHUD/FirstPerson", "wait 1");
		Assert.Equal(CameraState.First, camera.CurrentCameraState);
		// First person puts the camera within 0.1 units of the view's FirstPersonHelper.
		Assert.True(Vector3.Distance(train.Part.CameraView.FirstPersonHelper.position, camera.transform.position) < 0.1f);
		// A second FirstPerson tap and then a tap on the locomotive let go of the train, back to
		// the World camera with the HUD hidden.
		Type("tap GUI/VehicleHUD/FirstPerson", "wait 1", "tap World/Vehicles/Locomotive", "wait 1");
		Assert.Equal(CameraState.World, camera.CurrentCameraState);
		Assert.False(Engine.FindPath("GUI/VehicleHUD").activeSelf);

		Type("tap 512 384", "wait 1");
		Assert.True(camera.IsZoomedIn);
	}

	[Fact]
	public void P10_TheHUDDrivesAndSteersTheCarAndATapTurnsTheCrossingBeams()
	{
		OpenNewWorld();
		// A road and, below it, a crossing are laid, then a car is dropped onto the road point 600
		// 384 before play starts and the car is tapped.
		Type("tap GUI/BuildModePartsMenu/Roads", "drag " + Roads + "Road 600 384", "drag " + Roads + "RoadCrossing 600 461",
			"drag " + Roads + "Car 600 384 30", "tap GUI/GameModeToggle", "wait 1", "tap World/Parts/Car", "wait 1");
		WheelCollider wheel = Engine.FindPath("World/Parts/Car/Wheels/WheelFL").GetComponent<WheelCollider>();
		Assert.Equal(0f, wheel.motorTorque);

		// Gas is a toggle: the first tap drives the front-left wheel with no brake, and the
		// steering drag to 462 84 turns it to -45 degrees.
		Type("tap GUI/VehicleHUD/Gas", "drag GUI/VehicleHUD/Steering 462 84", "wait 1");
		Assert.True(wheel.motorTorque > 0);
		Assert.Equal(0f, wheel.brakeTorque);
		Assert.Equal(-45f, wheel.steerAngle);
		// The second tap releases gas, and within 0.1 s the wheel brakes with torque 40.
		Type("tap GUI/VehicleHUD/Gas", "wait 0.1");
		Assert.Equal(40f, wheel.brakeTorque);

		HingeJoint beam = Engine.FindPath("World/Parts/RoadCrossing/BeamLeft").GetComponent<HingeJoint>();
		// Each tap on the beam reverses its hinge motor, from -90 to 90.
		Type("tap World/Parts/RoadCrossing/BeamLeft");
		Assert.Equal(-90f, beam.motor.targetVelocity);
		Type("tap World/Parts/RoadCrossing/BeamLeft");
		Assert.Equal(90f, beam.motor.targetVelocity);
	}

	[Fact]
	public void ASetLongerThanTheRailsBehindItGoesBackToTheButton()
	{
		OpenNewWorld();
		// Only two rails are laid, at z = 0 and z = 2, too little track behind At(-3, 2) for a
		// locomotive and two wagons.
		Type("drag " + Rails + "RailStraight " + At(-3, 0), "drag " + Rails + "RailStraight " + At(-3, 2));
		MakeTrain("PassengerWagon", "PassengerWagon");
		Type("drag GUI/TrainSetButton/Locomotive " + At(-3, 2) + " 30");
		Assert.NotNull(Engine.FindPath("GUI/TrainSetButton/Locomotive"));
		// The refused drop leaves the rail unblocked.
		Assert.False(Engine.FindPath("World/Parts/RailStraight#1").GetComponent<Part>().IsInteractionBlocked);
	}

	[Fact]
	public void ATrainStopsBeforeAVehicleOnItsRails()
	{
		PathingAI train = TrainOnLoop();
		Type("tap GUI/BuildModePartsMenu/Roads", "drag " + Roads + "Car " + At(-3, 1) + " 30");
		Vector3 car = Engine.FindPath("World/Parts/Car").transform.position;
		// Precision 0 checks only that the car snapped to x ≈ -3, onto the loop's rail.
		Assert.Equal(-3f, car.x, 0);
		Type("tap GUI/GameModeToggle", "wait 6");
		Assert.Equal(MotionState.stopped, train.GetMotionState());
		float gap = Vector3.Distance(train.Transform.position, car);
		// The train stands between 1.5 and 3.5 units from the car rather than touching it.
		Assert.True(gap > 1.5f && gap < 3.5f, "stopped " + gap + " from the car");
	}
}
