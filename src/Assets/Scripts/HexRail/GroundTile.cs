using UnityEngine;
using System;

[Serializable]
public class GroundTileData
{
	public GroundType groundType;
}

/// <summary>
/// One tile of the world's ground, created by WorldGrid.CreateGroundTiles.
/// </summary>
public class GroundTile : MonoBehaviour
{
	public int tileId;

	GroundTileData data;

	public static GroundTileData CreateDefaultData()
	{
		return new GroundTileData();
	}

	public void Init(GroundTileData tileData)
	{
		data = new GroundTileData();
		data.groundType = tileData.groundType;
	}

	public GroundTileData GetData()
	{
		return data ?? CreateDefaultData();
	}
}
