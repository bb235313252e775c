/*
 * Asset loaded lazily from Resources lists part prefab names. GetQueueOfPartsToTest turns them
 * into PartData in list order, skipping and logging names the PartDatabase does not resolve.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelUpRewardTest : ScriptableObject {
	private static LevelUpRewardTest instance = null;
	public bool overrideRewardSystem;
	public List<string> partPrefabNames;

	public static LevelUpRewardTest Instance {
		get {
			if(instance == null) {
				// If no such asset exists this yields null, the field stays null, and the next
				// access tries again.
				instance = Resources.Load("LevelUpRewardTest") as LevelUpRewardTest;
			}
			return instance;
		}
	}

	public Queue<PartData> GetQueueOfPartsToTest() {
		Queue<PartData> queue = new Queue<PartData>();

		for(int i=0; i<partPrefabNames.Count; i++) {
			PartData nextPart = PartDatabase.Instance.GetPartData(partPrefabNames[i], false);
			
			if(nextPart != null)
				queue.Enqueue(nextPart);
			else
				Debug.Log("LevelUpRewardTest: Part " + partPrefabNames[i] + " does not exist in the PartDatabase! Check spelling!");
		}
		
		return queue;
	}

	public static void Wat() {
		Debug.Log("WAT!");
	}
}
