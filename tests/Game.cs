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
		dataPath = Path.Combine(Path.GetTempPath(), "trainset-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("TRAINSET_DATA", dataPath);
		UserProfileManager.Reload();
		Host.Start();
	}

	/// <summary>Quits and starts the program again: only what was saved is left.</summary>
	protected void Restart()
	{
		UserProfileManager.Reload();
		Host.Start();
	}

	/// <summary>Runs typed commands, one a line.</summary>
	protected void Type(params string[] lines)
	{
		foreach (string line in lines) Host.Execute(line);
	}

	/// <summary>A new profile in slot 0 that opens a new world: the program in the build scene.</summary>
	protected void OpenNewWorld()
	{
		Type("tap Canvas/Profiles/Slot0/Empty", "tap Canvas/ProfileEditor/Done", "wait 1",
			"tap Canvas/LevelSelect/ScrollRight", "wait 1", "tap Canvas/LevelSelect/Levels/CreateWorld(Clone)/Group/Play", "wait 2");
		Assert.Equal("BuildScene", Engine.ActiveScene);
	}

	// No script may have thrown while the test ran (the player loop logs and goes on, as Unity does).
	public void Dispose()
	{
		string thrown = string.Join("\n", Engine.Exceptions);
		Engine.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		Assert.True(thrown.Length == 0, thrown);
	}
}
