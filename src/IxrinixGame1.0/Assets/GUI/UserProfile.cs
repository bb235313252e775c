using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A player's profile: the avatar and name, the worlds (level 0 is the tutorial until it is played through),
/// joy and level, medal and tutorial, and the parts the player has been given. Saved by UserProfileManager.
/// </summary>
[Serializable]
public class UserProfile
{
	public const string TutorialLevelName = "Tutorial";
	const string predefinedLevelPrefix = "Predefined_";
	const string previewSuffix = "_Preview.png";

	public int slotIndex;
	public string userName = string.Empty;
	public string headSpriteName;
	public string faceSpriteCollectionName;
	public string bodySpriteCollectionName;

	public List<string> levels = new List<string>();
	public int selectedLevelIndex;
	public int positionInLevelMenu;
	public int nextLevelNumber;

	public int profileJoy;
	public int profileLevel;
	public bool canPlaceTrains;
	public bool hasCompletedTutorial;
	public bool hasBeenAwardedMedal;

	public List<PartDataUserMod> partMods = new List<PartDataUserMod>();

	//---- Creation ----

	public static UserProfile CreateEmptyProfile()
	{
		UserProfile profile = new UserProfile();

		bool isGirl = UnityEngine.Random.Range(0, 2) == 0;
		bool hasDarkSkin = UnityEngine.Random.Range(0, 2) == 0;
		profile.headSpriteName = isGirl ? AvatarAssetsDatabase.GetRandomGirlHeadAssetName(hasDarkSkin) : AvatarAssetsDatabase.GetRandomBoyHeadAssetName(hasDarkSkin);
		profile.faceSpriteCollectionName = AvatarAssetsDatabase.GetAvatarFaceSpriteCollectionName(AvatarAssetsDatabase.GetRandomFaceAssetIndex());
		profile.bodySpriteCollectionName = AvatarAssetsDatabase.GetAvatarBodySpriteCollectionName(AvatarAssetsDatabase.GetRandomBodyAssetIndex(), hasDarkSkin);

		profile.AddTutorial();
		return profile;
	}

	//---- Levels ----

	public void AddTutorial()
	{
		levels.Insert(0, TutorialLevelName);
	}

	public bool IsTutorial(int levelIndex)
	{
		return levelIndex >= 0 && levelIndex < levels.Count && levels[levelIndex] == TutorialLevelName;
	}

	public bool IsPredefinedLevel(int levelIndex)
	{
		return levelIndex >= 0 && levelIndex < levels.Count && levels[levelIndex].StartsWith(predefinedLevelPrefix);
	}

	public string GetPredefinedLevelName(int levelIndex)
	{
		return IsPredefinedLevel(levelIndex) ? levels[levelIndex].Substring(predefinedLevelPrefix.Length) : null;
	}

	public static string BuildPreviewFileName(string levelName)
	{
		return levelName + previewSuffix;
	}

	public string GetSelectedLevelName()
	{
		return selectedLevelIndex >= 0 && selectedLevelIndex < levels.Count ? levels[selectedLevelIndex] : null;
	}

	/// <summary>
	/// The selected world: the player's saved file, the asset of the tutorial or a predefined level, or an empty world.
	/// </summary>
	public LevelData GetSelectedLevelData()
	{
		string levelName = GetSelectedLevelName();
		if (levelName == null)
		{
			return new LevelData();
		}
		if (IsTutorial(selectedLevelIndex) || IsPredefinedLevel(selectedLevelIndex))
		{
			string assetName = IsTutorial(selectedLevelIndex) ? TutorialLevelName : GetPredefinedLevelName(selectedLevelIndex);
			LevelDataWrapper wrapper = Resources.Load<LevelDataWrapper>("Levels/" + assetName);
			return wrapper != null ? wrapper.levelData : null;
		}
		return WonderIO.LoadObject<LevelData>(levelName);
	}

	public bool CanSaveSelectedLevel()
	{
		return selectedLevelIndex >= 0 && selectedLevelIndex <= levels.Count;
	}

	/// <summary>
	/// A new world, or a played tutorial or predefined world, becomes one of the player's own worlds with a name of its own.
	/// </summary>
	public void OnWillSaveSelectedLevel()
	{
		string newName = "Slot" + slotIndex + "_World" + nextLevelNumber;
		if (selectedLevelIndex == levels.Count)
		{
			nextLevelNumber++;
			levels.Add(newName);
		}
		else if (IsTutorial(selectedLevelIndex) || IsPredefinedLevel(selectedLevelIndex))
		{
			nextLevelNumber++;
			levels[selectedLevelIndex] = newName;
		}
	}

	/// <summary>
	/// Removes one of the player's own worlds and its files; the tutorial and predefined worlds can't be deleted.
	/// </summary>
	public bool DeleteLevel(int levelIndex)
	{
		if (levelIndex < 0 || levelIndex >= levels.Count || IsTutorial(levelIndex) || IsPredefinedLevel(levelIndex))
		{
			return false;
		}

		WonderIO.DeleteFile(levels[levelIndex]);
		WonderIO.DeleteFile(BuildPreviewFileName(levels[levelIndex]));
		levels.RemoveAt(levelIndex);

		if (positionInLevelMenu > levelIndex) positionInLevelMenu--;
		if (selectedLevelIndex > levelIndex) selectedLevelIndex--;
		return true;
	}

	//---- Progress ----

	public bool HascompletedTutorial
	{
		get { return hasCompletedTutorial; }
	}

	public bool HasBeenAwardedMedal
	{
		get { return hasBeenAwardedMedal; }
	}

	public void OnCompletedTutorial()
	{
		hasCompletedTutorial = true;
	}

	public void OnAwardedMedal()
	{
		hasBeenAwardedMedal = true;
	}

	//---- Parts ----

	public Dictionary<string, PartDataUserMod> GetPartMods()
	{
		Dictionary<string, PartDataUserMod> mods = new Dictionary<string, PartDataUserMod>();
		for (int i = 0; i < partMods.Count; i++)
		{
			mods[partMods[i].partPrefabName] = partMods[i];
		}
		return mods;
	}

	/// <summary>
	/// The parts given to the player have been seen in a world: they are no longer new.
	/// </summary>
	public void UpdateInventory()
	{
		for (int i = 0; i < partMods.Count; i++)
		{
			partMods[i].isNew = false;
		}
	}
}
