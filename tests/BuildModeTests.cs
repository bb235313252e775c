// Build mode's jobs (B4-B9): the parts menu, moving, rails, water and grass, the build camera and the unlock
// cheat, run from the start with typed commands. The build camera shows world (x, z) at screen
// ((x / 13.33 + 1) * 512, (z / 10 + 1) * 384) until it moves.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildModeTests : GameTest
{
	/// <summary>
	/// Prefix of the Ground tab's button panel; a part name appended to it gives that part's menu
	/// button, as with the Rails and Roads prefixes.
	/// </summary>
	const string Ground = "GUI/BuildModePartsMenu/Ground/ButtonPanel(Clone)/";

	/// <summary>
	/// Keeps only the children of the parts group that carry a Part, in sibling order. Tests index
	/// the result as if it held parts in the order they were laid, so Parts()[3] is the curve laid
	/// after three rails.
	/// </summary>
	Part[] Parts()
	{
		return GameController.PartsGroup.Cast<Transform>().Select(t => t.GetComponent<Part>()).Where(p => p != null).ToArray();
	}

	/// <summary>
	/// The counter counts as shown only while its Text object is active itself, so a part shown
	/// without a count yields "" rather than stale text.
	/// </summary>
	string Counter(string button)
	{
		Text text = Engine.FindPath(button + "/Counter/Text").GetComponent<Text>();
		return text.gameObject.activeSelf ? text.text : "";
	}

	// Three straight rails end to end, from (-3, 0, 0) up to (-3, 0, 4).
	void LayThreeRails()
	{
		// By the header formula z = (y / 384 - 1) * 10, the drops 384, 461 and 538 give z = 0, 2.0
		// and 4.0. The x of 397 gives (397 / 512 - 1) * 13.33 ≈ -3.
		Type("drag " + Rails + "RailStraight 397 384", "drag " + Rails + "RailStraight 397 461", "drag " + Rails + "RailStraight 397 538");
	}

	[Fact]
	public void B4_DraggingAButtonOutCreatesItsPartAndALimitedOneCountsDown()
	{
		OpenNewWorld();
		// A fresh world starts with eight curves, the straight rail shows no count, and the buffer
		// button does not exist until a gift package adds it (see B9).
		Assert.Equal("8", Counter(Rails + "RailCurve"));
		Assert.Equal("", Counter(Rails + "RailStraight"));
		Assert.Null(Engine.FindPath(Rails + "RailBuffer"));

		// The drop point 600 300 is about world (2.3, -2.2) before any snapping.
		Type("drag " + Rails + "RailCurve 600 300");
		Part curve = Assert.Single(Parts());
		Assert.Equal("RailCurve", curve.name);
		Assert.Equal(0f, curve.Transform.position.y);
		Assert.Equal("7", Counter(Rails + "RailCurve"));
		// The drag has to release the interaction lock when it ends, or later drags and pinches
		// would be refused.
		Assert.True(GameController.InteractionLock.IsOpen);

		// Switching tabs shows the Ground panel and hides the Rails panel, so the rail buttons are
		// no longer active in the hierarchy.
		Type("tap GUI/BuildModePartsMenu/Ground");
		Assert.True(Engine.FindPath(Ground + "Water").activeInHierarchy);
		Assert.False(Engine.FindPath(Rails + "RailCurve").activeInHierarchy);
	}

	[Fact]
	public void B5_ADropOnAnotherPartGoesBackAndADropOnTheMenuThrowsThePartAway()
	{
		OpenNewWorld();
		LayThreeRails();
		Type("drag " + Rails + "RailCurve 600 300");
		Part curve = Parts()[3];
		Vector3 placed = curve.Transform.position;

		// 397 461 lands on the middle rail at (-3, 0, 2), so the drop is refused and the curve
		// keeps its old position.
		Type("drag World/Parts/RailCurve 397 461");
		Assert.Equal(placed, curve.Transform.position);
		Type("drag World/Parts/RailCurve 700 250");
		Assert.NotEqual(placed, curve.Transform.position);

		// Dropping the part at 950 300 is the menu drop from the test name. The part is removed,
		// and its curve goes back onto the counter, from 7 to 8.
		Type("drag World/Parts/RailCurve 950 300", "wait 0.1");
		Assert.Equal(3, Parts().Length);
		Assert.Equal("8", Counter(Rails + "RailCurve"));
	}

	[Fact]
	public void B5_ALaidCarMovesToAnotherRoadGoesBackOffTheRoadsAndKeepsItsPlace()
	{
		OpenNewWorld();
		// Road drops at x 358 are about world x = -4, and at y 384 and 531 they are z = 0 and
		// about 3.8. The car is then moved from the first road onto the second.
		Type("tap GUI/BuildModePartsMenu/Roads", "drag " + Roads + "Road 358 384", "drag " + Roads + "Road 358 531",
			"drag " + Roads + "Car 358 384 30", "drag World/Parts/Car 358 531 30");
		Transform car = Engine.FindPath("World/Parts/Car").transform;
		Assert.True(car.position.z > 3, "car at " + car.position);

		Vector3 laid = car.position;
		// 150 200 is off both roads, so the car returns to where it was last laid.
		Type("drag World/Parts/Car 150 200 30");
		Assert.Equal(laid, car.position);

		// Going home and replaying the first saved world checks that the position was saved, not
		// just kept in memory.
		Type("tap GUI/HomeButton", "wait 2", "tap Canvas/LevelSelect/Levels/SavedWorld(Clone)#1/Group/Play", "wait 2");
		Assert.Equal(laid, Engine.FindPath("World/Parts/Car").transform.position);
		Type("tap GUI/GameModeToggle", "wait 1", "tap World/Parts/Car", "tap GUI/VehicleHUD/Gas", "wait 1");
		// The car drives: after Gas is held for a second, the front-left wheel has positive motor
		// torque.
		Assert.True(Engine.FindPath("World/Parts/Car/Wheels/WheelFL").GetComponent<WheelCollider>().motorTorque > 0);
	}

	[Fact]
	public void B6_RailsSnapEndToEndTurnOnATapAndStayConnectedAfterSaving()
	{
		OpenNewWorld();
		// The curve is dropped near world (-2.4, 1.5) and snaps to (-3, 0, 2), where its first
		// snap point meets the straight rail's second.
		Type("drag " + Rails + "RailStraight 397 384", "drag " + Rails + "RailCurve 420 440");
		Part[] rails = Parts();
		Assert.Equal(new Vector3(-3, 0, 2), rails[1].Transform.position);
		Assert.Same(rails[0].snapPoints[1], rails[1].snapPoints[0].ConnectedSnapPoint);
		Assert.Single(Engine.FindPath("SnapPointManager").transform.Cast<Transform>());

		Type("drag " + Rails + "RailStraight 700 200", "tap World/Parts/RailStraight#1");
		// A tap on the third rail turns it a quarter turn to 90 degrees, with a tolerance of one
		// decimal place.
		Assert.Equal(90f, Parts()[2].Transform.eulerAngles.y, 1);

		Type("tap World/Parts/RailCurve", "wait 0.1");
		// Tapping a curve replaces it with a part named RailCurveFlipped, and that part is still
		// joined to the first rail.
		Part flipped = Parts().Single(p => p.name == "RailCurveFlipped");
		Assert.Same(rails[0].snapPoints[1], flipped.snapPoints[0].ConnectedSnapPoint);

		Type("tap GUI/HomeButton", "wait 2", "tap Canvas/LevelSelect/Levels/SavedWorld(Clone)#1/Group/Play", "wait 2");
		Part[] loaded = Parts();
		Assert.Equal(new[] { "RailStraight", "RailStraight", "RailCurveFlipped" }, loaded.Select(p => p.name));
		// The flipped curve still counts as a curve, so the saved world shows 7 of 8.
		Assert.Equal("7", Counter(Rails + "RailCurve"));
		Assert.Same(loaded[0].snapPoints[1], loaded[2].snapPoints[0].ConnectedSnapPoint);

		// A new world counts none of them
		Type("tap GUI/HomeButton", "wait 2", "tap Canvas/LevelSelect/ScrollRight", "wait 1", "tap Canvas/LevelSelect/Levels/CreateWorld(Clone)/Group/Play", "wait 2");
		Assert.Empty(Parts());
		// The count of 8 shows that part amounts are kept per world.
		Assert.Equal("8", Counter(Rails + "RailCurve"));
	}

	[Fact]
	public void B6_ATapTurnsARailPastTheStepsWhereItWouldOverlapAndARailDroppedPastTheEdgeStaysInside()
	{
		OpenNewWorld();
		// At(0, 0) is "512 384", and At(-1, 0) is about 473.6 384, one unit to the left, where the
		// straight lies next to the bend.
		Type("drag " + Rails + "RailCurve " + At(0, 0), "drag " + Rails + "RailStraight " + At(-1, 0), "tap World/Parts/RailCurve");
		// A quarter and a half turn would lay the bend over the straight
		Assert.Equal(270f, Engine.FindPath("World/Parts/RailCurve").transform.eulerAngles.y, 1);

		// Panned to the far edge and dragged past it (world z = 21): the bend is laid just inside
		Type("drag 512 700 512 100", "wait 2", "drag World/Parts/RailCurve 512 730 30");
		// The collider's far side ends at z = 20, within two decimal places, even though the drop
		// was at z = 21.
		Assert.Equal(20f, Engine.FindPath("World/Parts/RailCurve/Colliders/Box").GetComponent<Collider>().bounds.max.z, 2);
	}

	[Fact]
	public void B7_WaterJoinsItsNeighboursAndGrassErasesIt()
	{
		OpenNewWorld();
		// Drops at x 600 and 692 are about world x 2.3 and 3.5. At y 200, z is about -4.8. The
		// tiles snap to (2, 0, -4) and (4, 0, -4).
		Type("tap GUI/BuildModePartsMenu/Ground", "drag " + Ground + "Water 600 200", "drag " + Ground + "Water 692 200", "wait 0.1");
		Part[] water = Parts();
		Assert.Equal(new Vector3(2, 0, -4), water[0].Transform.position);
		Assert.Equal(new Vector3(4, 0, -4), water[1].Transform.position);
		// Joined neighbours change graphics: the left tile takes WaterR and the right tile takes
		// WaterL.
		Assert.Equal("WaterR(Clone)", water[0].SmartWater.graphics.name);
		Assert.Equal("WaterL(Clone)", water[1].SmartWater.graphics.name);

		Type("drag " + Ground + "Water 692 200", "wait 0.1");
		// A second water drop on an occupied tile adds nothing.
		Assert.Equal(2, Parts().Length);

		Type("drag " + Ground + "Grass 600 200", "wait 0.1");
		// Grass laid on the left tile erases it, and the remaining tile falls back to plain Water
		// graphics.
		Assert.Same(water[1], Assert.Single(Parts()));
		Assert.Equal("Water(Clone)", water[1].SmartWater.graphics.name);
	}

	[Fact]
	public void B8_DraggingTheGroundPansAndPinchingZoomsTheBuildCamera()
	{
		OpenNewWorld();
		Camera camera = Engine.FindPath("BuildCamera").GetComponent<Camera>();
		Type("drag 200 384 100 384");
		// A drag of the ground 100 pixels to the left moves the camera more than 2 units in +x.
		Assert.True(camera.transform.position.x > 2);

		Type("pinch 300 384 100 200");
		// After the pinch, the orthographic size has shrunk below its starting 10 but has not gone
		// under 5.
		Assert.True(camera.orthographicSize < 10);
		Assert.True(camera.orthographicSize >= 5);
		Assert.True(GameController.InteractionLock.IsOpen);
	}

	[Fact]
	public void B9_TheCheatUnlocksEveryItemAndAGiftPackageAddsItsParts()
	{
		OpenNewWorld();
		Type("tap GUI/ItemUnlockCheat");
		Assert.False(PartDatabase.Instance.IgnoreItemAmountAndAvailability);
		Type("tap GUI/ItemUnlockCheat", "tap GUI/ItemUnlockCheat", "tap GUI/ItemUnlockCheat");
		// The flag is checked after one, four and eight taps: it is still off after one, on after
		// four and off again after eight.
		Assert.True(PartDatabase.Instance.IgnoreItemAmountAndAvailability);
		Type("tap GUI/ItemUnlockCheat", "tap GUI/ItemUnlockCheat", "tap GUI/ItemUnlockCheat", "tap GUI/ItemUnlockCheat");
		Assert.False(PartDatabase.Instance.IgnoreItemAmountAndAvailability);

		PartDatabase.Instance.UnlockGiftPackage(2);
		Assert.Equal(new[] { 2 }, PartDatabase.Instance.GetUnlockedPackages());
		Type("tap GUI/HomeButton", "wait 2", "tap Canvas/LevelSelect/Levels/SavedWorld(Clone)#1/Group/Play", "wait 2");
		// The unlock is applied when a world is loaded, so the buffer button only appears after a
		// reload.
		Assert.NotNull(Engine.FindPath(Rails + "RailBuffer"));
	}
}
