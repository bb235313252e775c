/*
 * Links a water tile's edge snap points with neighbouring tiles through WaterSnapPointManager, and
 * swaps its graphics prefab to suit which edges are joined. OnDrop snaps to free adjacent points,
 * registers the remaining points as free, then rebuilds this tile's graphics and those of each
 * connected tile. OnErase collects the connected tiles before unsnapping, because the links are
 * gone afterwards, then frees every point and refreshes those neighbours. Loading state reruns the
 * drop sequence, so links and graphics are rebuilt rather than read back.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmartWater : PartComponent
{
    public WaterSnapPoint[] waterSnapPoints;
    public GameObject graphics;

    // Use this for initialization
    public override void Init(Part initializer)
    {
        base.Init(initializer);

        part.MakeSmartWater(this);

        for (int i = 0; i < waterSnapPoints.Length; i++)
        {
            waterSnapPoints[i].Init(this);
        }
    }

    #region SaveAndLoad

    public override void AddStateData(PartStateData partStateData, LevelData levelData)
    {
        base.AddStateData(partStateData, levelData);
    }

    public override void ApplyStateData(PartStateData partStateData, LevelData levelData)
    {
        base.ApplyStateData(partStateData, levelData);

        // AddStateData saves nothing beyond the base data, so connections and graphics are rebuilt
        // here by running the drop sequence again.
        OnDrop();
    }

    #endregion

    #region Logic
    public void SnapToAdjacentPoints()
    {
        WaterSnapPoint snapPoint;
        for (int i = 0; i < waterSnapPoints.Length; i++)
        {
            bool foundAdjacentSnapPoint = WaterSnapPointManager.GetFreeSnapPointInRangeOf(waterSnapPoints[i], out snapPoint);

            if (foundAdjacentSnapPoint)
            {
                WaterSnapPointManager.MakeConnection(waterSnapPoints[i], snapPoint);
            }
        }
    }

    public void RegisterUnsnappedPointsAsFree()
    {
        for (int i = 0; i < waterSnapPoints.Length; i++)
        {
            if (!waterSnapPoints[i].IsSnapped)
            {
                // Only unsnapped points are offered, so tiles placed later can find and snap to
                // them.
                WaterSnapPointManager.RegisterAsFree(waterSnapPoints[i], true);
            }
        }
    }

    public void Unsnap()
    {
        WaterSnapPoint connectedSnapPoint;
        for (int i = 0; i < waterSnapPoints.Length; i++)
        {
            if (waterSnapPoints[i].IsSnapped)
            {
                connectedSnapPoint = waterSnapPoints[i].ConnectedPoint;
                WaterSnapPointManager.BreakConnection(waterSnapPoints[i], connectedSnapPoint);
                // The neighbour's point becomes free again, so another tile can later take this
                // tile's place.
                WaterSnapPointManager.RegisterAsFree(connectedSnapPoint, true);
            }
        }
    }

    public bool[] GetConnectionsMap()
    {
        // Fixed at eight entries, where index i matches snap point i; slots past the last snap
        // point stay false.
        bool[] map = new bool[8];
        for (int i = 0; i < waterSnapPoints.Length; i++)
        {
            // An edge at the world border counts as connected, just like a snapped edge.
            map[i] = waterSnapPoints[i].IsSnapped || waterSnapPoints[i].IsAtWorldEdge;
        }

        return map;
    }

    public List<SmartWater> GetConnectedWater()
    {
        List<SmartWater> connectedWater = new List<SmartWater>();

        SmartWater water;
        for (int i = 0; i < waterSnapPoints.Length; i++)
        {
            if (waterSnapPoints[i].IsSnapped)
            {
                water = waterSnapPoints[i].ConnectedPoint.GetConnectedSmartWaterTile();
                // A neighbour joined through two points is listed only once.
                if (!connectedWater.Contains(water))
                {
                    connectedWater.Add(water);
                }
            }
        }

        return connectedWater;
    }

    public void OnDrop()
    {
        SnapToAdjacentPoints();
        RegisterUnsnappedPointsAsFree();
        // This tile is rebuilt first, then each connected neighbour, whose own connection map now
        // includes the new link.
        UpdateGraphicsToMatchSurrondings();
        UpdateSurroundingGraphics();
    }

    public void OnErase()
    {
        List<SmartWater> connectedWater = GetConnectedWater();
        Unsnap();

        for (int i = 0; i < waterSnapPoints.Length; i++)
        {
            // All points are registered with false, unlike the true used for unsnapped points on
            // drop.
            WaterSnapPointManager.RegisterAsFree(waterSnapPoints[i], false);
        }

        UpdateSurroundingGraphics(connectedWater);
    }

    public void UpdateGraphicsToMatchSurrondings()
    {
        bool[] connectionsMap = GetConnectionsMap();
        string graphics_name = "WaterTiles/" + WaterGraphicsMapper.GetMatchingGraphicsPrefabName(connectionsMap);
        Destroy(graphics);
        // Loads the prefab chosen from the connection map and parents it under the part, keeping
        // the prefab's local placement. The old graphics object is destroyed first.
        graphics = (GameObject)Instantiate(Resources.Load(graphics_name), part.Transform, false);
        // Sits 0.05 units below the part's origin.
        graphics.transform.localPosition = Vector3.up * -0.05f;

    }

    public void UpdateSurroundingGraphics()
    {
        List<SmartWater> connectedWater = GetConnectedWater();
        UpdateSurroundingGraphics(connectedWater);
    }

    public void UpdateSurroundingGraphics(List<SmartWater> surroundingWater)
    {
        for (int i = 0; i < surroundingWater.Count; i++)
        {
            surroundingWater[i].UpdateGraphicsToMatchSurrondings();
        }
    }
    #endregion
}
