/*
 * Maps water-tile conditions to prefab names through one static instance. Awake pairs the
 * inspector lists keys and prefabNames by index into a dictionary, then registers itself as the
 * instance, which OnDestroy clears. The static lookup turns an eight-flag condition into a byte
 * key and reads the name stored for it, or returns an empty string when no instance exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterGraphicsMapper : MonoBehaviour {
    public List<byte> keys;
    public List<string> prefabNames;

    private Dictionary<byte, string> graphicsMap;

    static WaterGraphicsMapper instance = null;

    #region Mono
    void Awake()
    {
        BuildGraphicsMap();

        instance = this;
    }
    #endregion

    void BuildGraphicsMap()
    {
        graphicsMap = new Dictionary<byte, string>();

        if(keys != null && prefabNames != null)
        {
            if (keys.Count == prefabNames.Count)
            {
                // Build map
                for (int i = 0; i < keys.Count; i++)
                    graphicsMap.Add(keys[i], prefabNames[i]);
            }
            else
            {
                Debug.LogError("WaterGraphicsMapper has inconsistent data!!!");
            }
        }
        else
        {
            Debug.LogError("WaterGraphicsMapper is missing data!!!");
        }
    }

    public static string GetMatchingGraphicsPrefabName(bool[] condition)
    {
        if (instance != null)
        {
            byte index = WaterTileCondition.Convert8BoolsArrayToByte(condition);
            // A byte with no map entry throws KeyNotFoundException instead of returning an empty
            // name.
            return instance.graphicsMap[index];
        }

        return string.Empty;
    }

    void OnDestroy()
    {
        instance = null;
    }
}
