/*
 * Represents one connection point on a SmartWater tile, holding its snap type, owning tile and the
 * point it is linked to. Two points match when they belong to different tiles and their forward
 * vectors face opposite ways; the link itself is set from outside through ConnectedPoint.
 * IsAtWorldEdge relies on the transform cached by Init, while Forward and Transform fill that
 * cache themselves.
 */
using UnityEngine;

public class WaterSnapPoint : MonoBehaviour
{
	public WaterSnapType snapType;
	SmartWater waterTile;
	Transform mTransform;
	WaterSnapPoint connectedPoint;
	
    public void Init (SmartWater owner)
	{
		waterTile = owner;
		mTransform = transform;
	}
	
	
	
	public bool IsSnapped
	{
		get
		{
			return connectedPoint != null;
		}
	}

	public bool IsAtWorldEdge{
	    get {
	       return !WorldGrid.IsPositionWithinTileBounds(mTransform.position);
	    }
	}
	
	
	public SmartWater GetConnectedSmartWaterTile() {
	    return waterTile;
	}
	
	public Vector3 Forward
	{
		get
		{
			if(mTransform == null)
            {
				mTransform = transform;
            }
            return mTransform.forward;
		}
	}
	
	public Transform Transform
	{
		get
		{
			if(mTransform == null)
            {
			mTransform = transform;
            }
			return mTransform;
		}
	}
	
	public WaterSnapPoint ConnectedPoint
	{
		get
		{
			return connectedPoint;
		}
		set
		{
			connectedPoint = value;
		}
	}
	
	public bool MatchesSnapPoint(WaterSnapPoint other)
	{
		if(other != null && other.waterTile != waterTile)
		{
			// they need to face eachother, use dot product
			float dot = Vector3.Dot(Forward, other.Forward);
			
			
			// Approximately uses a very small tolerance, so both forwards must be unit length and
			// almost exactly opposite; perpendicular points give 0 and fail.
			return Mathf.Approximately(dot, -1.0f);
		}
		
		return false;
	}
	
	public bool IsConnectedTo(WaterSnapPoint other)
	{
		if(other != null)
		{
			return connectedPoint == other && other.ConnectedPoint == this;
		}
		
		return false;
	}
	
	public Vector3 GetDistanceTo(WaterSnapPoint other)
	{
		return this.Transform.position - other.Transform.position;
	}
	
	// inverted types for proper logic operations
	public WaterSnapType GetOppositeType()
	{
		// Mirrors the enum's integer value around 7, so 0 becomes 7 and 2 becomes 5.
		int invertedType = Mathf.Abs((int)snapType - 7);
		return (WaterSnapType) invertedType;
	}

	public static WaterSnapType[] GetWaterSnapTypeValues()
	{
		return (WaterSnapType[])System.Enum.GetValues(typeof(WaterSnapType));
	}
}
