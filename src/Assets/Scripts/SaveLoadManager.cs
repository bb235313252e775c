/*
 * Restores a level's parts when the scene starts and writes the current scene back to a file as an
 * autosave. Awake reads the selected level from the active profile and adjusts the part database
 * for it; Start then rebuilds that level's parts under the parts and vehicles groups before the
 * camera is initialised. AutoSave also runs when the app pauses. It snapshots the Part children of
 * both groups through CreateLevelData, writes them to a file named after the selected level, takes
 * a preview screenshot, and saves the profile and PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine.EventSystems;

public class SaveLoadManager : MonoBehaviour {
	public LevelDataWrapper loadOnP;

	/// <summary>
	/// Set in Awake, then used and cleared in Start, so this component loads the level at most
	/// once.
	/// </summary>
	LevelData selectedLevel;

	/// <summary>
	/// Awake runs before any Start, so the part database is already modified for the level when
	/// LoadLevel creates parts. The tutorial components depend only on the selected level index,
	/// even when no level data was found.
	/// </summary>
	void Awake(){
		if (UserProfileManager.ActiveProfile != null) {
			selectedLevel = UserProfileManager.ActiveProfile.GetSelectedLevelData ();
			if (selectedLevel != null) {
				PartDatabase.Instance.ModifyForLevel (selectedLevel);
			}

			if (UserProfileManager.ActiveProfile.IsTutorial (UserProfileManager.ActiveProfile.selectedLevelIndex)) {
				gameObject.AddComponent<Tutorial> ();
				gameObject.AddComponent<TutorialEventManager> ();
			}
		}
	}

    // Use this for initialization
    void Start () {
		if (selectedLevel != null) {
			LoadLevel (selectedLevel);
		}
		selectedLevel = null;
		// The camera is initialised whether or not a level was loaded.
		CameraManager.Instance.Init ();
	}

	/// <summary>
	/// Passes true so the preview is rendered synchronously by TakeScreenShotImmediate, instead of
	/// by a coroutine that first waits for the end of the frame.
	/// </summary>
	void OnApplicationPause(bool pause){
		if (pause) {
			AutoSave (true);
		}
	}

	public static void AutoSave(bool appIsPausing = false){

		// While a tutorial runs, nothing is saved, not even the profile.
		if (Tutorial.TutorialInProgress) {
			return;
		}

		if (UserProfileManager.ActiveProfile != null && UserProfileManager.ActiveProfile.CanSaveSelectedLevel ()) {
			LevelData levelData = CreateLevelData ();
			UserProfileManager.ActiveProfile.OnWillSaveSelectedLevel ();

			string levelName = UserProfileManager.ActiveProfile.GetSelectedLevelName ();
			Debug.Log ("----------------------------Autosave! " + levelName);
			// With an empty level name the level file and the screenshot are skipped, but the
			// inventory, the profile and PlayerPrefs are still saved below.
			if (!string.IsNullOrEmpty (levelName)) {
				SaveLevelDataToFile (levelData, levelName);

				if (appIsPausing) {					
					WorldScreenshot.TakeScreenShotImmediate (UserProfile.BuildPreviewFileName (levelName));
				} else {
					WorldScreenshot.TakeScreenShot (UserProfile.BuildPreviewFileName (levelName));	// Only take screenshot if level is being saved
				}
			}

			UserProfileManager.ActiveProfile.UpdateInventory ();
			UserProfileManager.SaveUserProfile (UserProfileManager.ActiveProfile, false);

			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// Builds a LevelData from the direct children of the parts and vehicles groups that carry a
	/// Part, skipping any part its mover has picked up. Each part receives the levelData being
	/// built. containedObjects is created before the parts are visited, and its part states are
	/// tallied afterwards together with the two group lists.
	/// </summary>
	public static LevelData CreateLevelData(){
		LevelData levelData = new LevelData ();

		levelData.partsGroupObjects = new List<PartStateData>();
		levelData.vehiclesGroupObjects = new List<PartStateData>();
		levelData.containedObjects = new List<ContainedPartStateData>();

		List<Part> parts = GetIndependentParts(GameController.PartsGroup);
		for (int i = 0; i < parts.Count; i++) {			
			if (parts [i].PartMover != null && parts [i].PartMover.IsPickedUp) {
				Debug.Log (parts [i].name + "was not saved, because it is picked up.");
				continue;
			} else {
				levelData.partsGroupObjects.Add (parts [i].GetPartStateData (levelData));
			}
		}

		parts = GetIndependentParts(GameController.VehiclesGroup);
		for (int i = 0; i < parts.Count; i++) {			
			if (parts [i].PartMover != null && parts [i].PartMover.IsPickedUp) {
				Debug.Log (parts [i].name + "was not saved, because it is picked up.");
				continue;
			} else {
				levelData.vehiclesGroupObjects.Add (parts [i].GetPartStateData (levelData));
			}
		}

		levelData.partAmountAdjustments = new List<PartAmountLevelMod> ();
		// Keyed by prefab name so each prefab yields one adjustment entry; the list order follows
		// the dictionary's enumeration order.
		Dictionary<string, PartAmountLevelMod> amountMods = new Dictionary<string, PartAmountLevelMod> ();

		AddAmountsFromPartListToDictionary (levelData.partsGroupObjects, ref amountMods);
		AddAmountsFromPartListToDictionary (levelData.vehiclesGroupObjects, ref amountMods);
		AddAmountsFromPartListToDictionary (levelData.GetPartStatesOfContainedPartStates(), ref amountMods);

		foreach (KeyValuePair<string, PartAmountLevelMod> amountMod in amountMods) {
			levelData.partAmountAdjustments.Add (amountMod.Value);
		}

		return levelData;
	}

	/// <summary>
	/// Lowers the adjustment by one for each part state and merges flipped and unflipped variants
	/// by removing "Flipped" from the prefab name. Example: states named Crate, CrateFlipped and
	/// Crate give a single Crate entry with amountAdjustment -3, if a new PartAmountLevelMod starts
	/// at zero. The category comes from the first state seen for that name.
	/// </summary>
	static void AddAmountsFromPartListToDictionary(List<PartStateData> parts, ref Dictionary<string, PartAmountLevelMod> amountMods){
		PartAmountLevelMod amountMod;
		for (int i = 0; i < parts.Count; i++) {			
			string partPrefabName = parts [i].partPrefabName.Replace ("Flipped", string.Empty);
			if (amountMods.ContainsKey (partPrefabName)) {
				amountMods [partPrefabName].amountAdjustment--;
			} else {
				amountMod = new PartAmountLevelMod ();
				amountMod.partPrefabName = partPrefabName;
				amountMod.partCategoryName = parts [i].partPrefabFolder;
				amountMod.amountAdjustment--;
				amountMods.Add (amountMod.partPrefabName, amountMod);
			}
		}
	}

	/// <summary>
	/// Only direct children are checked, so parts nested deeper under another object are not
	/// returned here.
	/// </summary>
	static List<Part> GetIndependentParts(Transform parentGroup){
		List<Part> independentParts = new List<Part> ();
		Part part;
		int numChildren = parentGroup.childCount;
		for (int i = 0; i < numChildren; i++) {
			part = parentGroup.GetChild (i).GetComponent<Part> ();
			if (part != null) {
				independentParts.Add (part);
			}
		}
		return independentParts;
	}

	static void SaveLevelDataToFile(LevelData levelData, string filename){
		if (levelData != null) {
			// An empty folder writes straight into the persistent data folder; SaveObject logs any
			// failure and this method ignores it.
			WonderIO.SaveObject<LevelData> (levelData, filename, string.Empty);
		}
	}

	/// <summary>
	/// Recreates each saved part under the same group it was saved from, then unloads assets that
	/// are no longer referenced.
	/// </summary>
	static void LoadLevel(LevelData levelData){
		if (levelData != null) {
			for (int i = 0; i < levelData.partsGroupObjects.Count; i++) {				
				PartCreator.Create(levelData.partsGroupObjects [i], levelData, GameController.PartsGroup);	
			}
			for (int i = 0; i < levelData.vehiclesGroupObjects.Count; i++) {			
				PartCreator.Create (levelData.vehiclesGroupObjects [i], levelData, GameController.VehiclesGroup);
			}
				
			Resources.UnloadUnusedAssets ();
		}
	}

	/// <summary>
	/// Returns null when no file with that name exists in the persistent data folder.
	/// </summary>
	static LevelData LoadLevelDataFromFile(string filename){
		if (WonderIO.FileExists (filename, string.Empty)) {
			return WonderIO.LoadObject<LevelData> (filename, string.Empty);
		}

		return null;
	}

	/// <summary>
	/// Logs the count of each list, each contained prefab name and each amount adjustment, and
	/// warns for every null list; it changes nothing.
	/// </summary>
	static void CheckLevelData(LevelData levelData){
		if (levelData != null) {
			if (levelData.partsGroupObjects != null) {
				Debug.Log ("LevelData partsGroupObjects: " + levelData.partsGroupObjects.Count);
			} else {
				Debug.LogWarning ("LevelData.partsGroupObjects is null!");
			}
			if (levelData.vehiclesGroupObjects != null) {
				Debug.Log ("LevelData vehiclesGroupObjects: " + levelData.vehiclesGroupObjects.Count);
			} else {
				Debug.LogWarning ("LevelData.vehiclesGroupObjects is null!");
			}
			if (levelData.containedObjects != null) {
				Debug.Log ("LevelData containedObjects: " + levelData.containedObjects.Count);
				for (int i = 0; i < levelData.containedObjects.Count; i++) {
					Debug.Log (i + ": " + levelData.containedObjects [i].containedPart.partPrefabName);
				}
			} else {
				Debug.LogWarning ("LevelData.containedObjects is null!");
			}

			if (levelData.partAmountAdjustments != null) {
				Debug.Log ("LevelData amount adjustments: " + levelData.partAmountAdjustments.Count);
				for (int i = 0; i < levelData.partAmountAdjustments.Count; i++) {
					Debug.Log (levelData.partAmountAdjustments [i].partPrefabName + ": " + levelData.partAmountAdjustments [i].amountAdjustment);
				}
			} else {
				Debug.LogWarning ("LevelData.partAmountAdjustments is null!");
			}
		} else {
			Debug.LogWarning ("LevelData is null!");
		}
	}

	void OnDestroy(){
		
	}
}
