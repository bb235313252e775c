// The menu scene's jobs (M1-M9), run from the start with typed commands.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	const string Editor = "Canvas/ProfileEditor/";
	const string Levels = "Canvas/LevelSelect/Levels/";

	/// <summary>
	/// The assert names the missing path so a failure points at it. GetComponent can still return
	/// null when the object exists without a T.
	/// </summary>
	static T Get<T>(string path) where T : Component
	{
		GameObject go = Engine.FindPath(path);
		Assert.True(go != null, "no object " + path);
		return go.GetComponent<T>();
	}

	static bool Active(string path)
	{
		GameObject go = Engine.FindPath(path);
		// The null check lets a path that no longer exists count as inactive, and
		// activeInHierarchy also treats an object with a hidden parent as inactive.
		return go != null && go.activeInHierarchy;
	}

	void CreateProfile(int slot, string name)
	{
		// "done" ends the typing before the editor's Done button is tapped. M1 shows that Done
		// cannot be pressed while typing is still going on.
		Type("tap Canvas/Profiles/Slot" + slot + "/Empty", "tap " + Editor + "Name", "type " + name, "done", "tap " + Editor + "Done", "wait 1");
	}

	// A profile in slot 0 that has saved a new world, after a restart.
	void ProfileWithNewWorld()
	{
		CreateProfile(0, "Anna");
		UserProfile anna = UserProfileManager.ActiveProfile;
		// Selecting index levels.Count points one past the last world. Saving there adds a new
		// world name to the list, and the restart then leaves only what SaveUserProfile wrote.
		anna.selectedLevelIndex = anna.levels.Count;
		anna.OnWillSaveSelectedLevel();
		UserProfileManager.SaveUserProfile(anna);
		Restart();
	}

	LevelIcon[] Icons()
	{
		// The icons come back in hierarchy order: the tutorial first and the create icon last, as
		// M4 shows.
		return Engine.FindPath("Canvas/LevelSelect/Levels").GetComponentsInChildren<LevelIcon>();
	}

	[Fact]
	public void M1_CreatedProfileIsSavedMadeActiveAndShowsItsWorlds()
	{
		Type("tap Canvas/Profiles/Slot1/Empty");
		Assert.True(Active("Canvas/ProfileEditor"));
		// The starting head sprite is read before HeadNext so the saved one can be shown to
		// differ.
		string head = Get<Image>(Editor + "AvatarPortrait(Clone)/Head").sprite.name;
		Type("tap " + Editor + "HeadNext", "tap " + Editor + "Name", "type Anna", "done", "tap " + Editor + "Done", "wait 1");

		UserProfile saved = WonderIO.LoadObject<UserProfile>("Profile1.xml", "Profiles");
		Assert.Equal("Anna", saved.userName);
		Assert.NotEqual(head, saved.headSpriteName);
		Assert.Equal("Anna", UserProfileManager.ActiveProfile.userName);
		Assert.False(Active("Canvas/ProfileEditor"));
		// A new profile shows two icons: the tutorial and the create icon.
		Assert.Equal(2, Icons().Length);
	}

	[Fact]
	public void M1_SteppingTheAvatarWhileTypingEndsTheTyping()
	{
		Type("tap Canvas/Profiles/Slot0/Empty", "tap " + Editor + "Name", "type Ann");
		Assert.False(Get<Button>(Editor + "Done").interactable);

		Type("tap " + Editor + "BodyNext");
		Assert.True(Get<Button>(Editor + "Done").interactable);
		Assert.Null(ProfileEditor.Instance.typeRoutine);
		// The camera animator's parameter string holds "name=value" pairs, and it must show
		// EditName off.
		Assert.Contains("EditName=False", Get<Animator>("Main Camera").Parameters);
	}

	[Fact]
	public void M2_EditedProfileIsSavedAndItsSlotFollows()
	{
		CreateProfile(0, "Anna");
		// Escape leaves the level select for the profiles screen, where the active slot's Edit
		// button is reachable.
		Type("key Escape", "tap Canvas/Profiles/Slot0/Active/Edit", "tap " + Editor + "Name", "type Bert", "done", "tap " + Editor + "Done", "wait 1");

		Assert.Equal("Bert", WonderIO.LoadObject<UserProfile>("Profile0.xml", "Profiles").userName);
		Assert.Equal("Bert", Get<Text>("Canvas/Profiles/Slot0/Active/AvatarPortrait(Clone)/Name").text);
		Assert.Equal("Bert", Get<Text>("Canvas/LevelSelect/SelectedUser/AvatarPortrait(Clone)/Name").text);
	}

	[Fact]
	public void M3_DeletedProfileIsGoneAndTheMenuReturnsToTheProfiles()
	{
		CreateProfile(2, "Anna");
		// The delete-buttons setting is switched on before the editor's Trash button is used.
		Type("key Escape", "tap Canvas/Settings/DeleteButtonsToggle", "tap Canvas/Profiles/Slot2/Active/Edit", "tap " + Editor + "Trash");
		Assert.Equal("Anna", Get<Text>("Canvas/DeleteProfileDialogue/Panel/AvatarPortrait(Clone)/Name").text);
		Type("tap Canvas/DeleteProfileDialogue/Panel/Delete");

		Assert.False(File.Exists(Path.Combine(dataPath, "Profiles", "Profile2.xml")));
		Assert.True(Active("Canvas/Profiles/Slot2/Empty"));
		Assert.False(Active("Canvas/Profiles/Slot2/Active"));
		Assert.False(Active("Canvas/ProfileEditor"));
		Assert.True(Active("Canvas/Profiles"));
	}

	[Fact]
	public void M4_PickedProfileLaysOutTheTutorialItsWorldsAndTheCreateIcon()
	{
		ProfileWithNewWorld();

		Type("tap Canvas/Profiles/Slot0", "wait 1");
		LevelIcon[] icons = Icons();
		Assert.Equal(0, UserProfileManager.ActiveProfile.slotIndex);
		// The three icons are the tutorial, the one saved world and the create icon, with matching
		// flags.
		Assert.Equal(3, icons.Length);
		Assert.True(icons[0].isTutorial);
		Assert.False(icons[1].isTutorial || icons[1].isEmptyLevel);
		Assert.True(icons[2].isEmptyLevel);
		Assert.Equal("TutorialPreview", icons[0].worldScreenShot.texture.name);
		Assert.NotNull(icons[1].worldScreenShot.texture);
	}

	[Fact]
	public void M5_ArrowsAndSwipesMoveTheFocusAndOnlyTheFocusedWorldIsPlayable()
	{
		CreateProfile(0, "Anna");
		Transform levels = Engine.FindPath("Canvas/LevelSelect/Levels").transform;
		Assert.False(Active("Canvas/LevelSelect/ScrollLeft"));

		Type("tap Canvas/LevelSelect/ScrollRight", "wait 1");
		// One step right moves the icon strip to local x = -250. Only the focused icon's Play
		// button can be pressed.
		Assert.Equal(-250f, levels.localPosition.x, 1);
		Assert.True(Active("Canvas/LevelSelect/ScrollLeft"));
		Assert.False(Active("Canvas/LevelSelect/ScrollRight"));
		Assert.False(Icons()[0].playButton.interactable);
		Assert.True(Icons()[1].playButton.interactable);

		// Dragging the create icon's Play button to 800 swipes the focus back to the first icon.
		Type("drag " + Levels + "CreateWorld(Clone)/Group/Play 800 384", "wait 1");
		Assert.Equal(0f, levels.localPosition.x, 1);
		Assert.True(Icons()[0].playButton.interactable);
		Assert.False(Icons()[1].playButton.interactable);

		Type("drag " + Levels + "SavedWorld(Clone)/Group/Play 480 384", "wait 1");
		// This drag leaves the focus on the first icon.
		Assert.Equal(0f, levels.localPosition.x, 1);
	}

	[Fact]
	public void M6_DeletedWorldLeavesTheProfileAndLevelZeroTurnsBackIntoTheTutorial()
	{
		CreateProfile(0, "Anna");
		UserProfile anna = UserProfileManager.ActiveProfile;
		anna.selectedLevelIndex = 0;
		// Saving at index 0 turns the tutorial slot into an own world, and saving at levels.Count
		// adds a second world. A LevelData file is written only for the second world.
		anna.OnWillSaveSelectedLevel();
		anna.selectedLevelIndex = anna.levels.Count;
		anna.OnWillSaveSelectedLevel();
		WonderIO.SaveObject(new LevelData(), anna.levels[1]);
		UserProfileManager.SaveUserProfile(anna);
		string second = anna.levels[1];
		Restart();
		// The delete buttons are switched on before the profile is picked, so each icon shows its
		// Trash button.
		Type("tap Canvas/Settings/DeleteButtonsToggle", "tap Canvas/Profiles/Slot0", "wait 1");
		anna = UserProfileManager.ActiveProfile;

		Type("tap " + Levels + "SavedWorld(Clone)#1/Group/Trash");
		Assert.True(Active("Canvas/DeleteWorldDialogue"));
		Type("tap Canvas/DeleteWorldDialogue/Delete", "wait 2");
		// The saved profile now lists one world, and the deleted world's file is gone.
		Assert.Equal(1, WonderIO.LoadObject<UserProfile>("Profile0.xml", "Profiles").levels.Count);
		Assert.False(WonderIO.FileExists(second));
		Assert.Equal(2, Icons().Length);

		Type("tap " + Levels + "SavedWorld(Clone)/Group/Trash", "tap Canvas/DeleteWorldDialogue/Delete", "wait 2");
		// The profile object taken after the restart must reflect the delete, so it is checked in
		// place.
		Assert.True(anna.IsTutorial(0));
		Assert.True(Icons()[0].isTutorial);
		Assert.True(Active(Levels + "SavedWorld(Clone)/Group/TutorialSign"));
		// Its trash buttons are gone for good: the delete-buttons setting leaves it alone
		Type("key Escape", "tap Canvas/Settings/DeleteButtonsToggle", "tap Canvas/Profiles/Slot0", "wait 1");
		// The Trash object no longer exists at all, rather than being hidden.
		Assert.Null(Engine.FindPath(Levels + "SavedWorld(Clone)/Group/Trash"));
	}

	[Fact]
	public void M7_DeleteButtonsFollowTheSettingsToggle()
	{
		ProfileWithNewWorld();
		Type("tap Canvas/Profiles/Slot0", "wait 1");
		string icon = Levels + "SavedWorld(Clone)#1/Group/";
		Assert.False(Active(icon + "Trash"));

		Type("tap " + icon + "TrashDisabled");
		// A tap on the disabled trash opens a dialog that explains the setting instead of
		// deleting.
		Assert.True(Active("Canvas/ActivateDeleteButtonsDialog"));
		Type("tap Canvas/ActivateDeleteButtonsDialog/Close", "tap Canvas/Settings/DeleteButtonsToggle");
		Assert.True(IxrinixSettingsWindow.AreDeleteButtonsEnabled());
		Assert.True(Active(icon + "Trash"));
		Assert.False(Active(icon + "TrashDisabled"));

		Type("tap Canvas/Settings/DeleteButtonsToggle");
		Assert.False(Active(icon + "Trash"));
	}

	[Fact]
	public void M8_BackKeyLeavesTheEditorAndTheLevelSelect()
	{
		Type("tap Canvas/Profiles/Slot0/Empty", "key Escape", "wait 1");
		Assert.False(Active("Canvas/ProfileEditor"));
		Assert.NotNull(UserProfileManager.GetUserProfileInSlot(0));
		// The animator's parameter string is split on commas and then on "=" to read the
		// SavesGuiVisible value.
		Assert.Equal("True", Get<Animator>("Canvas/LevelSelect").Parameters.Split(',').First(p => p.Contains("SavesGuiVisible")).Split('=')[1]);

		Type("key Escape", "wait 1");
		// A second Escape leaves the level select, clears the active profile and lowers the
		// camera.
		Assert.Null(UserProfileManager.ActiveProfile);
		Assert.Contains("CameraDown=False", Get<Animator>("Main Camera").Parameters);
		Assert.True(Active("Canvas/Profiles"));
	}

	[Fact]
	public void M9_PlayingAWorldSavesTheProfileAndAsksForTheBuildScene()
	{
		CreateProfile(0, "Anna");
		Type("tap Canvas/LevelSelect/ScrollRight", "wait 1", "tap " + Levels + "CreateWorld(Clone)/Group/Play");
		Assert.NotNull(Engine.FindPath("LoadingBarOverlay(Clone)"));
		// The profile is saved with world 1 selected as soon as Play is tapped, while the loading
		// overlay is up and before the scene changes.
		Assert.Equal(1, WonderIO.LoadObject<UserProfile>("Profile0.xml", "Profiles").selectedLevelIndex);

		Type("wait 2");
		Assert.Equal("BuildScene", Engine.ActiveScene);
	}
}
