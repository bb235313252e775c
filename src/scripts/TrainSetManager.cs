using UnityEngine;
using System.Collections.Generic;

public class TrainSetManager : MonoBehaviour {
	static TrainSetManager instance;
	Dictionary<int, Part[]> partIdToTrainSetMapping;

	private void Awake() {
		instance = this;
		partIdToTrainSetMapping = new Dictionary<int, Part[]>();
	}

	public static void RegisterTrainSet(Part[] set) {
		for(int i=0; i<set.Length; i++)
			instance.partIdToTrainSetMapping.Add(set[i].GetInstanceID(), set);
	}

	public static void UnregisterTrainSet(Part[] set) {
		for(int i=0; i<set.Length; i++)
			instance.partIdToTrainSetMapping.Remove(set[i].GetInstanceID());
	}

	//Complies to the idea that a set is the complete circle of parts, including one single part (is actually identical to a single train, a single train is a set itself) 
	public static bool IsPartOfSet(Part part) {
		return instance.partIdToTrainSetMapping.ContainsKey(part.GetInstanceID());
	}

	//by definition, part that is in set in 1st index is leading part in set. select this and do whatever you want with it, motorized idea
	public static Part GetFirstInSetContaining(Part part) {
		int key = part.GetInstanceID();
		if(instance.partIdToTrainSetMapping.ContainsKey(key))
			return instance.partIdToTrainSetMapping[key][0]; //should be a locomotive part
		else {
			Debug.LogError("TrainSetManager: No registered set contains part " + part.GameObject.name);
		}
		return null;
	}

	public static Part[] GetSetContaining(Part part) {
		int key = part.GetInstanceID();
		if(instance.partIdToTrainSetMapping.ContainsKey(key))
			return instance.partIdToTrainSetMapping[key];
		else {
			Debug.LogError("TrainSetManager: No registered set contains part " + part.GameObject.name);
		}
		return null;
	}

	public static bool ArePartOfSameSet(Part part1, Part part2) {
		Part[] set = GetSetContaining(part1);

		if(set != null) {
			for(int i=0; i<set.Length; i++) {
				if(set[i] == part2)
					return true;
			}
		}

		return false;
	}
}
