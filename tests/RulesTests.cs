// The rules the jobs rest on: worlds of a profile, part amounts in a saved world, the interaction lock,
// the back key's handlers, game state switching, random pools, limited stacks and text files.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
	[Fact]
	public void ProfileWorlds_TutorialStaysUntilPlayedAndOwnWorldsAreDeletedWithTheirFiles()
	{
		// In a new profile, index 0 is the tutorial and cannot be deleted, so DeleteLevel returns
		// false. Index 1 is not a tutorial.
		UserProfile profile = UserProfile.CreateEmptyProfile();
		Assert.True(profile.IsTutorial(0));
		Assert.False(profile.DeleteLevel(0));
		Assert.False(profile.IsTutorial(1));

		profile.selectedLevelIndex = 1;
		profile.OnWillSaveSelectedLevel();
		profile.selectedLevelIndex = 2;
		profile.OnWillSaveSelectedLevel();
		// Each save at index levels.Count adds one new world name: tutorial plus two gives three
		// distinct names.
		Assert.Equal(3, profile.levels.Distinct().Count());

		profile.selectedLevelIndex = 0;
		profile.OnWillSaveSelectedLevel();
		Assert.False(profile.IsTutorial(0));
		// Saving the tutorial slot replaces its name with an own world name, and the count stays
		// at three.
		Assert.Equal(3, profile.levels.Distinct().Count());
		Assert.DoesNotContain(UserProfile.TutorialLevelName, profile.levels);

		WonderIO.SaveObject(new LevelData(), profile.levels[1]);
		WonderIO.SaveText("png", UserProfile.BuildPreviewFileName(profile.levels[1]));
		string deleted = profile.levels[1];
		profile.selectedLevelIndex = 2;
		profile.positionInLevelMenu = 2;
		// Deleting world 1 removes its data and preview files. Both indexes above it shift down,
		// from 2 to 1.
		Assert.True(profile.DeleteLevel(1));
		Assert.False(WonderIO.FileExists(deleted));
		Assert.False(WonderIO.FileExists(UserProfile.BuildPreviewFileName(deleted)));
		Assert.Equal(1, profile.selectedLevelIndex);
		Assert.Equal(1, profile.positionInLevelMenu);
		// Deleting an index past the end returns false.
		Assert.False(profile.DeleteLevel(5));
	}

	[Fact]
	public void SavedWorld_CountsPlacedPartsAgainstTheMenuAmounts()
	{
		Type("tap Canvas/Profiles/Slot0/Empty", "tap Canvas/ProfileEditor/Done", "wait 1",
			"tap Canvas/LevelSelect/ScrollRight", "wait 1", "tap Canvas/LevelSelect/Levels/CreateWorld(Clone)/Group/Play", "wait 2");
		PartCreator.Create("RailStraight", "Rails", new Vector3(0, 0, 0));
		PartCreator.Create("RailStraight", "Rails", new Vector3(4, 0, 0));
		PartCreator.Create("PassengerWagon", "Vehicles", new Vector3(-4, 0, 0));

		LevelData level = SaveLoadManager.CreateLevelData();
		Dictionary<string, PartAmountLevelMod> mods = level.GetPartAmountMods();
		// CreateLevelData counts placed parts as negative adjustments: two rails give -2 and one
		// wagon gives -1.
		Assert.Equal(-2, mods["RailStraight"].amountAdjustment);
		Assert.Equal(-1, mods["PassengerWagon"].amountAdjustment);

		PartData rail = PartDatabase.Instance.GetPartData("RailStraight");
		PartDatabase.Instance.ModifyForLevel(level);
		// ModifyForLevel applies the adjustment to the menu amount: a rail amount of n becomes n -
		// 2.
		Assert.Equal(rail.amount - 2, rail.GetLevelModifiedAmount());
	}

	[Fact]
	public void InteractionLock_IsHeldByOneKeyAtATime()
	{
		InteractionLock interactionLock = new InteractionLock();
		Assert.True(interactionLock.TryLock("move"));
		Assert.True(interactionLock.TryLock("move"));
		// The holding key can lock again, and any other key is refused.
		Assert.False(interactionLock.TryLock("zoom"));
		interactionLock.Unlock("zoom");
		// An Unlock from a key that does not hold the lock leaves the lock held.
		Assert.True(interactionLock.IsLockedBy("move"));
		interactionLock.Unlock("move");
		Assert.True(interactionLock.IsOpen);
	}

	class BackHandler : IAndroidBackButtonHandler
	{
		/// <summary>
		/// Counts the back-key presses that reach this handler.
		/// </summary>
		public int presses;
		public void HandleAndroidBackButton() { presses++; }
	}

	[Fact]
	public void BackKey_GoesToTheNewestHandlerOnly()
	{
		BackHandler older = new BackHandler(), newer = new BackHandler();
		AndroidBackButtonListener.NotifyMe(older);
		AndroidBackButtonListener.NotifyMe(newer);
		Type("key Escape");
		// Only the newest registration gets the key. After it is removed, the older one receives
		// the next press.
		Assert.Equal(0, older.presses);
		Assert.Equal(1, newer.presses);

		AndroidBackButtonListener.RemoveMe(newer);
		Type("key Escape");
		Assert.Equal(1, older.presses);
		// Both handlers are removed at the end, leaving the listener's registrations as they were.
		AndroidBackButtonListener.RemoveMe(older);
	}

	[Fact]
	public void GameState_SwitchingToTheSameStateThrowsNoEvent()
	{
		List<GameState> switched = new List<GameState>();
		GameEventManager.SwitchedGameStateHandler handler = (oldState, newState) => switched.Add(newState);
		GameEventManager.onSwitchedGameStateEvent += handler;
		GameController.SwitchGameState(GameState.PlayMode);
		// The repeated PlayMode switch adds nothing to the list. The handler is removed before the
		// assert.
		GameController.SwitchGameState(GameState.PlayMode);
		GameController.SwitchGameState(GameState.BuildMode);
		GameEventManager.onSwitchedGameStateEvent -= handler;
		Assert.Equal(new[] { GameState.PlayMode, GameState.BuildMode }, switched);
	}

	[Fact]
	public void RandomPool_DrawsEachNumberOnce()
	{
		RandomPool pool = new RandomPool(5);
		List<int> drawn = new List<int>();
		while (!pool.IsEmpty()) drawn.Add(pool.GetRandomNumber());
		// The draws are random, so they are sorted before being compared with 0 to 4.
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, drawn.OrderBy(n => n));
	}

	[Fact]
	public void LimitedStack_DropsTheOldestWhenFull()
	{
		LimitedStack<int> stack = new LimitedStack<int>(3);
		for (int i = 1; i <= 5; i++) stack.Push(i);
		// With a capacity of 3, pushes 1 to 5 keep 5, 4, 3, and the stack enumerates newest first.
		// Pop then leaves two.
		Assert.Equal(new[] { 5, 4, 3 }, stack);
		Assert.Equal(5, stack.Pop());
		Assert.Equal(2, stack.Count);
	}

	[Fact]
	public void TextFiles_AreWrittenAndReadBackAndAMissingOneIsEmpty()
	{
		WonderIO.SaveText("hello", "note.txt");
		Assert.Equal("hello", WonderIO.LoadText("note.txt"));
		// Loading a missing file gives an empty string rather than an error.
		Assert.Equal(string.Empty, WonderIO.LoadText("missing.txt"));
	}
}
