/*
 * Keeps a static registry of snap points not yet joined to another point, grouped by snap type,
 * and links or unlinks pairs of points. Awake must run first: it creates one list per enum value
 * and publishes the instance. RegisterAsFree, MakeConnection and BreakConnection do nothing
 * without that instance. A partner is sought only in the opposite type's list, and MakeConnection
 * removes both points from the free lists before setting their mutual links.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterSnapPointManager : MonoBehaviour
{
    static WaterSnapPointManager instance = null;

    Dictionary<WaterSnapType, List<WaterSnapPoint>> freeWaterSnapPoints; // free meaning not snapped to another Point
    Dictionary<int, int> connections; // ID's of connected point pairs
    
    void Awake()
    {
        freeWaterSnapPoints = new Dictionary<WaterSnapType, List<WaterSnapPoint>>();
        WaterSnapType[] waterSnapTypeValues = WaterSnapPoint.GetWaterSnapTypeValues();

        for (int i = 0; i < waterSnapTypeValues.Length; i++)
        {
            // Every enum value gets a list up front, so indexing by snapType never misses a key.
            freeWaterSnapPoints.Add(waterSnapTypeValues[i], new List<WaterSnapPoint>());
        }

        instance = this;
    }
	
	
	public static void RegisterAsFree(WaterSnapPoint point, bool isFree)
	{
		if(instance != null)
		{
			bool isInDictionary = instance.freeWaterSnapPoints[point.snapType].Contains(point);
			
			if(isFree && !isInDictionary)
			{
				// add it
				instance.freeWaterSnapPoints[point.snapType].Add(point);
			}
			else if(!isFree && isInDictionary)
			{
				// remove it
				instance.freeWaterSnapPoints[point.snapType].Remove(point);
			}
		}
	}
	
	public static bool GetFreeSnapPointInRangeOf(WaterSnapPoint point, out WaterSnapPoint adjacentPoint)
	{
		// look among the free points of the opposite type
		List<WaterSnapPoint> points = instance.freeWaterSnapPoints[point.GetOppositeType()];

		adjacentPoint = null;
		for(int i = 0 ; i < points.Count ; i++)
		{
			Vector3 distanceVector = point.GetDistanceTo(points[i]);
			// Compares squared length to avoid a square root; a limit of 0.1 means points closer
			// than about 0.316 units, and the first such point in list order wins.
			if(distanceVector.sqrMagnitude < 0.1f)
			{
				adjacentPoint = points[i];
				return true;
			}
		}
		
		return false;
	}
	
	public static bool MakeConnection(WaterSnapPoint point1, WaterSnapPoint point2)
	{
		if(instance != null)
		{
			if(point1 != null && point2 != null && point1.MatchesSnapPoint(point2))
			{
				// make the connection
                instance.freeWaterSnapPoints[point1.snapType].Remove(point1);
                instance.freeWaterSnapPoints[point2.snapType].Remove(point2);
				point1.ConnectedPoint = point2;
				point2.ConnectedPoint = point1;

                return true;
			}
		}
		
		return false;
	}
	
	public static void BreakConnection(WaterSnapPoint point1, WaterSnapPoint point2)
	{
		if(instance != null)
		{
			if(point1 != null && point2 != null && point1.IsConnectedTo(point2))
			{
				// break the connection

				point1.ConnectedPoint = null;
				// Only the links are cleared; the free lists are left unchanged here.
				point2.ConnectedPoint = null;
			}
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
}
