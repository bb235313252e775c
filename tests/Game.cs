// What every test starts from: a data folder of its own, the program started in its first scene,
// and typed commands as a person would give them.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string dataPath;

	protected GameTest()
	{
		// Every test gets a fresh folder. The variable belongs to the whole process, which is why
		// tests never run in parallel.
		dataPath = Path.Combine(Path.GetTempPath(), "trainset-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("TRAINSET_DATA", dataPath);
		// This has to run after the variable is set, so that profiles are read from the new
		// folder.
		UserProfileManager.Reload();
		Host.Start();
	}

	/// <summary>Quits and starts the program again: only what was saved is left.</summary>
	protected void Restart()
	{
		Engine.Quit();
		UserProfileManager.Reload();
		Host.Start();
	}

	/// <summary>Runs typed commands, one a line.</summary>
	protected void Type(params string[] lines)
	{
		foreach (string line in lines) Host.Execute(line);
	}

	/// <summary>Runs the game until the condition holds, for at most the given seconds.</summary>
	protected bool WaitFor(Func<bool> condition, float seconds)
	{
		// The wait goes on in 0.1 second steps. On timeout the last check returns false, and the
		// caller decides what that means.
		for (float t = 0; t < seconds && !condition(); t += 0.1f) Type("wait 0.1");
		return condition();
	}

	/// <summary>A new profile in slot 0 that opens a new world: the program in the build scene.</summary>
	protected void OpenNewWorld()
	{
		// ScrollRight moves the focus onto the create icon. Only the focused icon is playable
		// (M5).
		Type("tap Canvas/Profiles/Slot0/Empty", "tap Canvas/ProfileEditor/Done", "wait 1",
			"tap Canvas/LevelSelect/ScrollRight", "wait 1", "tap Canvas/LevelSelect/Levels/CreateWorld(Clone)/Group/Play", "wait 2");
		Assert.Equal("BuildScene", Engine.ActiveScene);
	}

	protected const string Rails = "GUI/BuildModePartsMenu/Rails/ButtonPanel(Clone)/";
	protected const string Vehicles = "GUI/TrainStallPartsMenu/Vehicles/ButtonPanel(Clone)/";
	protected const string Roads = "GUI/BuildModePartsMenu/Roads/ButtonPanel(Clone)/";
	protected const string Scenery = "GUI/BuildModePartsMenu/Scenery/ButtonPanel(Clone)/";

	/// <summary>The build camera's screen point of a world point on the ground (before the camera moves).</summary>
	protected static string At(float x, float z)
	{
		// 13.333 is 10 × 1024 / 768: the build camera's half height of 10, stretched to the
		// screen's width. For example, At(-3, 0) gives "396.8 384". InvariantCulture keeps a point
		// as the decimal mark under any locale.
		return ((x / 13.333f + 1) * 512).ToString(System.Globalization.CultureInfo.InvariantCulture) + " "
			+ ((z / 10 + 1) * 384).ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>A locomotive and the given wagons made in the garage: the set waits on the train-set button.</summary>
	protected void MakeTrain(params string[] wagons)
	{
		Type("tap GUI/BuildModePartsMenu/TrainGarageButton", "wait 1", "drag " + Vehicles + "Locomotive 400 384");
		// Wagons go left of the locomotive at 400: 300, 200, 100 and so on.
		for (int i = 0; i < wagons.Length; i++) Type("drag " + Vehicles + wagons[i] + " " + (300 - 100 * i) + " 384");
		Type("tap GUI/GarageGraphics/ExitTrainEnabled", "wait 1");
	}

	protected static PathingAI Train()
	{
		return Engine.FindPath("World/Vehicles/Locomotive").GetComponent<PathingAI>();
	}

	// A loop round x = -3 .. -1, z = -2 .. 4 (its first pieces at (-3, 0, 0) and (-3, 0, 2) as asked), a switch at
	// (-1, 0, 0) whose turn leads onto a dead-end rail at (1, 0, 0).
	protected void LayLoop(string first = "RailStraight", string second = "RailStraight")
	{
		OpenNewWorld();
		Type("drag " + Rails + first + " " + At(-3, 0),
			"drag " + Rails + second + " " + At(-3, 2), "drag " + Rails + "RailCurve " + At(-3, 4), "drag " + Rails + "RailCurve " + At(-1, 4),
			"drag " + Rails + "RailStraight " + At(-1, 2), "drag " + Rails + "RailSwitch " + At(-1, 0), "drag " + Rails + "RailCurve " + At(-1, 0),
			"drag " + Rails + "RailCurve " + At(-2, -1), "drag " + Rails + "RailStraight " + At(1, 0));
		// One child per joint: the eight of the loop plus the dead end.
		Assert.Equal(9, Engine.FindPath("SnapPointManager").transform.childCount);
	}

	// No script may have thrown while the test ran (the player loop logs and goes on, as Unity does).
	public void Dispose()
	{
		// Exceptions are read before Reset clears them. The assert comes last, so the folder is
		// deleted even when the test fails.
		string thrown = string.Join("\n", Engine.Exceptions);
		Engine.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		Assert.True(thrown.Length == 0, thrown);
	}
}
