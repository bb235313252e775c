/*
 * Holds one grid as a static instance set in Awake, and most static helpers read that instance.
 * Awake derives flat bounds, the grid plane, the tile count per side and the eight neighbour
 * offsets from worldSize, groundTileSize and the object's position. CreateGroundTiles lays tiles
 * out row by row along z, numbering them z*side+x. GetGroundTileAt uses the same order to turn a
 * position back into an array index, and GetGroundDataMap and InitGround save and restore per-tile
 * data in it. Positions are snapped, clamped or rotated only in x and z, with y taken from the
 * origin.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// WorldGrid is the world coordinate space utility class. Here we're 
/// able to obtain any grid space in the world and talk to the tile 
/// system. Static methods handle the various world positioning 
/// helpers, ground tile placement, and grid transformations.
/// </summary>
public class WorldGrid : MonoBehaviour
{
	public float groundTileSize;
	public GroundTile[] groundTiles;
	public float gridSize;
	public float worldSize;
	public Vector3 gridOrigin;

	int worldSizeInTiles;
	Bounds worldBounds;
	/// <summary>
	/// All three bounds have zero height, so Contains is true only for points whose y equals the
	/// origin's y.
	/// </summary>
	Bounds placementBounds;
	Bounds groundTileBounds;
	Plane gridPlane;

	Vector3[] surroundingTileOffsets;
	GroundType[] tileTypeMap;
	static WorldGrid instance;

	Dictionary<SnapPoint, GameObject> highlightAreas;

	void Awake()
	{
		instance = this;

		gridOrigin = transform.position;

		worldBounds = new Bounds(gridOrigin, new Vector3(worldSize, 0, worldSize));
		// Placement bounds are 99 percent of the world size. Tile bounds are half a tile smaller
		// in total width, a quarter tile in from each edge.
		placementBounds = new Bounds(gridOrigin, new Vector3(worldSize * 0.99f, 0, worldSize * 0.99f));
		groundTileBounds = new Bounds(gridOrigin, new Vector3(worldSize - groundTileSize / 2, 0, worldSize - groundTileSize / 2));
		gridPlane = new Plane(Vector3.up, instance.gridOrigin);
		// Example: worldSize 100 and groundTileSize 10 give 10 tiles per side.
		worldSizeInTiles = Mathf.RoundToInt(worldSize / groundTileSize);

		// The neighbour order runs along the +z row from left to right, then the -x and +x tiles,
		// then the -z row. GetSurroundingTiles returns its eight tiles in that same order.
		surroundingTileOffsets = 
			new Vector3[]{
			new Vector3(-1, 0, 1) * groundTileSize, new Vector3(0, 0, 1) * groundTileSize, new Vector3(1, 0, 1) * groundTileSize,
			new Vector3(-1, 0, 0) * groundTileSize,									new Vector3(1, 0, 0) * groundTileSize,
			new Vector3(-1, 0, -1) * groundTileSize, new Vector3(0, 0, -1) * groundTileSize, new Vector3(1, 0, -1) * groundTileSize
		};
	}

	public static Vector3 Origin
	{
		get { return instance.gridOrigin; }
	}

	public static float SnappingRange
	{
		get { return instance.gridSize; }
	}

	public static float SqrSnappingRange
	{
		get { return SnappingRange * SnappingRange; }
	}

	public static Plane GridPlane
	{
		get { return instance.gridPlane; }
	}

	public void CreateGroundTiles(GameObject tile, Transform parent)
	{
		List<GroundTile> spawnedTiles = new List<GroundTile>();

		Vector3 spawnPosition = GetPositionOfFirstGroundTile();
		float refPositionX = spawnPosition.x;
		// square grid only at the moment
		int gridSide = Mathf.RoundToInt(worldSize / groundTileSize);
		// The step between tiles is groundTileSize divided by gridSize, so it equals the tile size
		// only when gridSize is 1.
		float tileOffset = groundTileSize / gridSize;

		int idCounter = 0;

		for (int z = 0; z < gridSide; z++)
		{
			for (int x = 0; x < gridSide; x++)
			{
				GameObject tileObject = Instantiate(tile, spawnPosition, Quaternion.identity);
				tileObject.transform.parent = parent;

				GroundTile groundTile = tileObject.GetComponent<GroundTile>();
				groundTile.tileId = idCounter;

				spawnedTiles.Add(groundTile);

				spawnPosition += Vector3.right * tileOffset;

				++idCounter;
			}

			spawnPosition += Vector3.forward * tileOffset;
			spawnPosition.x = refPositionX;
		}

		groundTiles = spawnedTiles.ToArray();
	}

	Vector3 GetPositionOfFirstGroundTile()
	{
		// Example: origin 0, worldSize 100, gridSize 1 and tile size 10 put the first centre at
		// -45. The tiles then run -45, -35 and so on up to 45, ten per row.
		float groundX = gridOrigin.x - (worldSize / 2 * gridSize) + (groundTileSize / 2);
		float groundZ = gridOrigin.z - (worldSize / 2 * gridSize) + (groundTileSize / 2);
		return new Vector3(groundX, -0.05f, groundZ);
	}

	public static GroundTileData[] GetGroundDataMap()
	{
		if (instance != null)
		{
			GroundTileData[] groundDataMap = new GroundTileData[instance.groundTiles.Length];

			for (int i = 0; i < instance.groundTiles.Length; ++i)
			{
				groundDataMap[i] = instance.groundTiles[i].GetData();
			}

			return groundDataMap;
		}
	
		return null;
	}

	public static void InitGround(GroundTileData[] groundDataMap)
	{
		if (instance != null && instance.groundTiles != null)
		{
			// Saved data is used only when its length matches the spawned tile count. Otherwise
			// every tile gets one shared default.
			if (groundDataMap != null && groundDataMap.Length == instance.groundTiles.Length)
			{
				for (int i = 0; i < instance.groundTiles.Length; ++i)
				{
					instance.groundTiles[i].Init(groundDataMap[i]);
				}
			}
			else
			{
				GroundTileData defaultData = GroundTile.CreateDefaultData();

				for (int i = 0; i < instance.groundTiles.Length; ++i)
				{
					instance.groundTiles[i].Init(defaultData);
				}
			}
		}
	}

	public static GroundTile GetGroundTileAt(Vector3 position)
	{
		if (instance != null)
		{
			// origin of grid is at array element 0,0 world position waaaay at the bottom left.
			float posX = position.x - (instance.worldBounds.min.x + instance.groundTileSize / 2);
			// Example: worldBounds.min.x -50 and tile size 10 make x = 12 give posX 57, which
			// rounds to column 6, centred at 15.
			float posZ = position.z - (instance.worldBounds.min.z + instance.groundTileSize / 2);

			int tileX = Mathf.RoundToInt(posX / instance.groundTileSize);
			int tileZ = Mathf.RoundToInt(posZ / instance.groundTileSize);

			// Clamping means a position outside the map returns the nearest edge tile rather than
			// null.
			tileX = Mathf.Clamp(tileX, 0, instance.worldSizeInTiles - 1);
			tileZ = Mathf.Clamp(tileZ, 0, instance.worldSizeInTiles - 1);

			int arrIndex = tileZ * instance.worldSizeInTiles + tileX;

			if (arrIndex >= 0 && arrIndex < instance.groundTiles.Length)
			{
				return instance.groundTiles[arrIndex];
			}
		}
	
		return null;
	}

	public static GroundTile[] GetSurroundingTiles(Vector3 centerTilePosition)
	{
		GroundTile[] outTiles = new GroundTile[8];

		for (int i = 0; i < 8; ++i)
		{
			Vector3 groundTilePosition = centerTilePosition + instance.surroundingTileOffsets[i]; 

			// The bounds check keeps off-map neighbours null, because GetGroundTileAt alone would
			// clamp them onto an edge tile.
			if (IsPositionWithinBounds(groundTilePosition))
			{
				outTiles[i] = WorldGrid.GetGroundTileAt(groundTilePosition);
			}
			else
			{
				outTiles[i] = null;
			}
		}

		return outTiles;
	}

	public static Vector3 GetClosestGridPosition(Vector3 position, bool ignoreBounds, float gridSizeScale = 1, float offsetFromOrigin = 0)
	{
		Vector3 outPosition = Vector3.zero;

		if (instance != null)
		{
			// round to closest unit
			float roundedX = Mathf.Round((position.x - instance.gridOrigin.x) / (instance.gridSize * gridSizeScale));
			float roundedZ = Mathf.Round((position.z - instance.gridOrigin.z) / (instance.gridSize * gridSizeScale));

			// Example: origin 0, gridSize 1 and scale 2 snap x = 3.4 to round(1.7) * 2 = 4. The
			// result's y is always the origin's y.
			outPosition = instance.gridOrigin + new Vector3(roundedX * instance.gridSize * gridSizeScale, 0, roundedZ * instance.gridSize * gridSizeScale);

			// The offset is added after snapping and before clamping, to both x and z.
			outPosition += new Vector3(offsetFromOrigin, 0, offsetFromOrigin);

			if (!ignoreBounds)
			{
				outPosition = GetPositionWithinBounds(outPosition);
			}
		}

		return outPosition;
	}

	public static Vector3 GetRotatedGridPoint(Vector3 gridPosition, Vector3 centerPosition, float rotationStep)
	{
		Vector3 newPosition = gridPosition - centerPosition;

		// Example: rotating (1,0,0) about a zero centre by 90 degrees around Y gives (0,0,-1).
		newPosition = Quaternion.AngleAxis(rotationStep, Vector3.up) * newPosition;

		return centerPosition + newPosition;
	}

	public static Vector3 GetPositionWithinBounds(Vector3 position, bool isForced = false)
	{
		// Because worldBounds has zero height, any y other than the origin's counts as outside, so
		// clamping runs for it. Only x and z are clamped, and y is kept.
		if (isForced || !instance.worldBounds.Contains(position))
		{
			Vector3 max = instance.worldBounds.max;
			Vector3 min = instance.worldBounds.min;

			if (position.x < min.x)
			{
				position.x = min.x;
			}
			else if (position.x > max.x)
			{
				position.x = max.x;
			}
		
			if (position.z < min.z)
			{
				position.z = min.z;
			}
			else if (position.z > max.z)
			{
				position.z = max.z;
			}
		}

		return position;
	}

	public static Vector3 GetPositionWithinWorldBounds(Vector3 position)
	{
		return instance.worldBounds.ClosestPoint(position);
	}

	public static Vector3 GetPositionWithinPlacementBounds(Vector3 position)
	{
		return instance.placementBounds.ClosestPoint(position);
	}

	public static Vector3 GetPositionWithinTileBounds(Vector3 position)
	{
		return instance.groundTileBounds.ClosestPoint(position);
	}

	public static Vector3 GetWorldPositionOnGridPlane(Camera camera, Vector3 screenPosition)
	{
		Ray ray = camera.ScreenPointToRay(screenPosition);

		float enter;
		// Plane.Raycast's result is ignored. A ray parallel to the plane gives enter 0, which
		// returns the ray origin, and a ray pointing away gives a negative enter, which returns a
		// point behind the camera.
		instance.gridPlane.Raycast(ray, out enter);

		return ray.GetPoint(enter);
	}

	public static bool IsPositionWithinBounds(Vector3 position)
	{
		Vector3 cleanPosition = position;
		// Flattening y to the origin is needed for the zero-height bounds to contain the point.
		cleanPosition.y = instance.gridOrigin.y;

		return instance.worldBounds.Contains(cleanPosition);
	}

	public static bool IsPositionWithinTileBounds(Vector3 position)
	{
		Vector3 cleanPosition = position;
		cleanPosition.y = instance.gridOrigin.y;

		return instance.groundTileBounds.Contains(cleanPosition);
	}

	public static Vector3 ConvertToEvenGridUnits(Vector3 vector)
	{
		// Returns whole grid steps, e.g. gridSize 0.5 turns x 1.3 into 3 and z -0.7 into -1.
		// Mathf.Round sends exact halves to the even integer.
		float roundedX = Mathf.Round((vector.x / instance.gridSize));
		float roundedY = Mathf.Round((vector.z / instance.gridSize));

		return new Vector3(roundedX, 0, roundedY);
	}

	public static float Size
	{
		get 
		{ 
			// This property returns 0 when no grid exists, whereas most other static helpers use
			// the instance without checking.
			if (instance == null)
			{
				return 0;
			}

			return instance.gridSize; 
		}
	}

	public static float WorldSize
	{
		get { return instance.worldSize; }
	}

	void OnDestroy()
	{
		// Clearing the static reference makes the null-checking helpers return null or defaults
		// after the grid is destroyed.
		instance = null;
	}
}
