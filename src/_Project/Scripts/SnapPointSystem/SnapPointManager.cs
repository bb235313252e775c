/*
 * Maintains a single scene-wide registry of snap points: every registered point, the free
 * (unconnected) subset, a two-way map of connected pairs and the graphic object for each pair.
 * RegisterConnection moves two free points into the map, hides their own graphics and spawns one
 * shared connection object. BreakConnection reverses each of those steps and returns both points
 * to the free list. The range and adjacency queries scan only free points. All static calls go
 * through the instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SnapPointManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Every static method except OnDeleteSnapPoint
    /// dereferences it without a check, so calls made before Awake or after destruction throw.
    /// </summary>
    private static SnapPointManager instance = null;

    private List<SnapPoint> freeSnapPoints;
    private List<SnapPoint> allSnapPoints;
    /// <summary>
    /// Each pair is stored under both keys, so the partner can be looked up from either end.
    /// </summary>
    private Dictionary<SnapPoint, SnapPoint> connections;
    /// <summary>
    /// Both points of a pair map to the same connection object.
    /// </summary>
    private Dictionary<SnapPoint, GameObject> connectionGraphics;

    private Transform mTransform;

    private void Awake()
    {
        instance = this;
        mTransform = transform;
        freeSnapPoints = new List<SnapPoint>();
        allSnapPoints = new List<SnapPoint>();
        connections = new Dictionary<SnapPoint, SnapPoint>();
        connectionGraphics = new Dictionary<SnapPoint, GameObject>();
    }

    #region Logic
    /// <summary>
    /// The Contains checks keep both lists free of duplicates. A point that is currently connected
    /// is still added to the free list if passed here.
    /// </summary>
    public static void RegisterSnapPoint(SnapPoint snapPoint)
    {
        if (!instance.freeSnapPoints.Contains(snapPoint))
        {
            instance.freeSnapPoints.Add(snapPoint);
        }

        if (!instance.allSnapPoints.Contains(snapPoint))
        {
            instance.allSnapPoints.Add(snapPoint);
        }
    }

    public static bool RegisterConnection(SnapPoint pointA, SnapPoint pointB)
    {
        // Fails without changing anything if either point is already connected.
        if (!instance.connections.ContainsKey(pointA) && !instance.connections.ContainsKey(pointB))
        {
            instance.connections.Add(pointA, pointB);
            instance.connections.Add(pointB, pointA);

            pointA.ConnectedSnapPoint = pointB;
            pointB.ConnectedSnapPoint = pointA;

            instance.freeSnapPoints.Remove(pointA);
            instance.freeSnapPoints.Remove(pointB);
            // The arguments are swapped. For RegisterConnection(A, B), the graphic sits at A when
            // B is a Peg, and otherwise at B.
            instance.CreateConnectionGraphics(pointB, pointA);
            return true;
        }

        return false;
    }

    private void CreateConnectionGraphics(SnapPoint pointA, SnapPoint pointB)
    {
        pointA.ShowGraphics(false);
        pointB.ShowGraphics(false);

        SnapPoint referencePoint = (pointA.GetSnapType() == SnapType.Peg) ? pointB : pointA;
        // The prefab is loaded from Resources and parented under this manager, so it lives in the
        // manager's hierarchy.
        GameObject connection = (GameObject)Instantiate(Resources.Load("Parts/Connection"));
        connection.transform.parent = mTransform;
        connection.transform.rotation = referencePoint.Rotation;
        connection.transform.position = referencePoint.Position;

        connectionGraphics.Add(pointA, connection);
        connectionGraphics.Add(pointB, connection);
    }

    public static bool BreakConnection(SnapPoint pointA, SnapPoint pointB)
    {
        // All four checks are needed so that only points linked to each other are separated. A
        // point connected elsewhere makes this return false.
        if (instance.connections.ContainsKey(pointA)
            && instance.connections.ContainsKey(pointB)
            && instance.connections[pointA] == pointB
            && instance.connections[pointB] == pointA)
        {
            instance.connections.Remove(pointA);
            instance.connections.Remove(pointB);

            pointA.ConnectedSnapPoint = null;
            pointB.ConnectedSnapPoint = null;

            // Puts both points back into the free list and allSnapPoints.
            RegisterSnapPoint(pointA);
            RegisterSnapPoint(pointB);

            instance.RemoveConnectionGraphics(pointA, pointB);

            pointA.Invert(false);
            pointB.Invert(false);
            return true;
        }

        return false;
    }

    private void RemoveConnectionGraphics(SnapPoint pointA, SnapPoint pointB)
    {
        pointA.ShowGraphics(true);
        pointB.ShowGraphics(true);

        GameObject connection = null;
        // Both keys normally hold the same object, so one Destroy removes the shared graphic.
        if (connectionGraphics.ContainsKey(pointA))
        {
            connection = connectionGraphics[pointA];
            connectionGraphics.Remove(pointA);
        }
        if (connectionGraphics.ContainsKey(pointB))
        {
            connection = connectionGraphics[pointB];
            connectionGraphics.Remove(pointB);
        }

        Destroy(connection);
    }

    /// <summary>
    /// Does nothing for a point that has no connection.
    /// </summary>
    public static void BreakConnectionsTo(SnapPoint snapPoint)
    {
        SnapPoint connectedPoint = GetPointConnectedTo(snapPoint);
        if (connectedPoint != null)
        {
            BreakConnection(snapPoint, connectedPoint);
        }
    }
    #endregion

    #region UI
    /* Checks for the closest free snap point of another part within range. */
    public static SnapPoint GetSnapPointInRangeOf(SnapPoint snapPoint, float range)
    {
        // Comparing squared distances avoids square roots. For range 0.5 the limit becomes 0.25
        // and smallestDist starts at 0.5, so a point 0.4 away (0.16) is accepted. When two points
        // are equally near, the earlier one is kept because the test is strict.
        range *= range;
        float smallestDist = range * 2;
        int index = -1;

        for (int i = 0; i < instance.freeSnapPoints.Count; i++)
        {
            if (!instance.freeSnapPoints[i].IsPartOf(snapPoint.Part))
            {
                Vector3 diff = snapPoint.FlatPosition - instance.freeSnapPoints[i].FlatPosition;
                float dist = diff.sqrMagnitude;
                if (dist < range && dist < smallestDist)
                {
                    smallestDist = dist;
                    index = i;
                }
            }
        }

        if (index >= 0)
        {
            return instance.freeSnapPoints[index];
        }
        else
        {
            return null;
        }
    }



    public static bool AreSnapPointsInRange(SnapPoint point1, SnapPoint point2, float range)
    {
        // A pair exactly at the range limit is not in range.
        return (point1.FlatPosition - point2.FlatPosition).sqrMagnitude < range * range;
    }

    public static SnapPoint GetSnapPointInRangeOf(Vector3 fingerPosition, Part part, float range)
    {
        range *= range;
        float smallestDist = range * 2;
        int index = -1;

        for (int i = 0; i < instance.freeSnapPoints.Count; i++)
        {
            if (!instance.freeSnapPoints[i].IsPartOf(part))
            {
                // fingerPosition is compared with FlatPosition as given, so it must already be in
                // that same flattened space.
                Vector3 diff = fingerPosition - instance.freeSnapPoints[i].FlatPosition;
                float dist = diff.sqrMagnitude;
                if (dist < range && dist < smallestDist)
                {
                    smallestDist = dist;
                    index = i;
                }
            }
        }

        if (index >= 0)
        {
            return instance.freeSnapPoints[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns every free point of another part within range, in list order and unsorted. Returns
    /// an empty array if none qualify.
    /// </summary>
    public static SnapPoint[] GetSnapPointsInRangeOf(SnapPoint snapPoint, float range)
    {
        range *= range;
        List<SnapPoint> snapPoints = new List<SnapPoint>();

        for (int i = 0; i < instance.freeSnapPoints.Count; i++)
        {
            if (!instance.freeSnapPoints[i].IsPartOf(snapPoint.Part))
            {
                if ((snapPoint.FlatPosition - instance.freeSnapPoints[i].FlatPosition).sqrMagnitude < range)
                {
                    snapPoints.Add(instance.freeSnapPoints[i]);
                }
            }
        }

        return snapPoints.ToArray();
    }

    public static bool GetAdjacentSnapPoint(Vector3 gridPosition, out SnapPoint adjacentPoint)
    {
        adjacentPoint = null;

        // This is the squared length of one grid cell. A point qualifies only if it is that far
        // away, measured on the full Position rather than FlatPosition.
        float maxDistance = WorldGrid.Size * WorldGrid.Size;
        int index = -1;

        for (int i = 0; i < instance.freeSnapPoints.Count; i++)
        {
            Vector3 diff = gridPosition - instance.freeSnapPoints[i].Position;

            // Check if it is at the right distance  
            if (Mathf.Approximately(diff.sqrMagnitude, maxDistance))
            {
                // Check if it lies along the snap point's forward direction
                float result = Vector3.Dot(instance.freeSnapPoints[i].Fwd, diff);
                // The first free point that passes both approximate checks is returned, and the
                // scan stops there.
                if (Mathf.Approximately(result, 1))
                {
                    index = i;
                    break;
                }
            }
        }

        if (index >= 0)
        {
            adjacentPoint = instance.freeSnapPoints[index];
            return true;
        }

        return false;
    }

    public static SnapPoint GetPointConnectedTo(SnapPoint snapPoint)
    {
        if (instance.connections.ContainsKey(snapPoint))
        {
            return instance.connections[snapPoint];
        }

        return null;
    }

    public static void RemoveAllHighlights()
    {
        // Walks allSnapPoints rather than the free list, so connected points are cleared too.
        for (int i = 0; i < instance.allSnapPoints.Count; i++)
        {
            instance.allSnapPoints[i].Highlight(false);
        }
    }

    public static void OnDeleteSnapPoint(SnapPoint deletedPoint)
    {
        // This method checks instance, so it does nothing once the manager is gone.
        if (instance != null)
        {
            SnapPoint connectedPoint = GetPointConnectedTo(deletedPoint);
            if (connectedPoint != null)
            {
                // The break must come first. BreakConnection re-registers both points, and the
                // removals below then take the deleted point back out while its partner stays
                // free.
                BreakConnection(deletedPoint, connectedPoint);
            }

            instance.freeSnapPoints.Remove(deletedPoint);
            instance.allSnapPoints.Remove(deletedPoint);
        }
    }

    private void OnDrawGizmos()
    {
        // freeSnapPoints is null until Awake runs, which this guard covers in edit mode.
        if (freeSnapPoints != null)
        {
            Gizmos.color = Color.yellow;
            float meshHeight = 0.2f;
            for (int i = 0; i < freeSnapPoints.Count; i++)
            {
                Gizmos.DrawSphere(freeSnapPoints[i].Position, meshHeight);
            }
        }
    }

    #endregion

    public static bool IsSnapPointManaged(SnapPoint snapPoint)
    {
        return instance.allSnapPoints.Contains(snapPoint);
    }

    private void OnDestroy()
    {
        // With instance cleared, later OnDeleteSnapPoint calls are skipped.
        instance = null;
    }
}
