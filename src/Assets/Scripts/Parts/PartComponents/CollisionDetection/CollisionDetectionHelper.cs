/*
 * Finds what a part's box colliders overlap and keeps the part inside the world grid's bounds.
 * Init gathers the boxes under the colliders group plus any extra ones and makes them triggers.
 * When an owner part is given, Init also registers them with ReferenceManager. Overlap queries
 * rebuild each box's four horizontal corners, cast rays between them, then filter the hits by
 * part, layer mask and the part mover's ignore rule. Bounds helpers push the same corners through
 * WorldGrid and sum the xz correction needed. FloorCollidersGroup moves the group to ground height
 * and onto the grid, and the stored original local position lets callers undo that.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionDetectionHelper : PartComponent
{
	/// <summary>
	/// Bit mask of layers whose objects are skipped by both overlap queries.
	/// </summary>
	public LayerMask ignoredLayers;
	public Transform partCollidersGroup;
	public BoxCollider[] additionalCollisionColliders;

	public bool keepTrackOfLastSafePosition;
	public float floorCollidersOffset;
	
	/// <summary>
	/// Holds the colliders group's child boxes first, then additionalCollisionColliders; it is
	/// filled once in Init and walked by every query and bounds helper.
	/// </summary>
	private BoxCollider[] boxes;
	private List<Collider> triggeredColliders;
	private Vector3 lastSafePosition;
	/// <summary>
	/// Local position of the colliders group, captured in Init before FloorCollidersGroup can move
	/// it; restoring it undoes any flooring.
	/// </summary>
	private Vector3 collidersOrgLocalPos;
	/// <summary>
	/// Set by CheckIfCurrentPositionIsSafe and not cleared anywhere in this class, so once it is
	/// true GetLastSafePosition keeps returning the stored position.
	/// </summary>
	private bool safePositionFound;

	/// <summary>
	/// Owner may be null, as for a ghost copy. Then no trigger forwarders are added, nothing is
	/// registered and the part field stays null, which makes the overlap queries accept any hit
	/// that is not ignored.
	/// </summary>
	public override void Init( Part owner )
	{
		part = owner;

		if( partCollidersGroup == null )
			Debug.Log( part.GameObject.name + " has no part colliders group!!!!!" );
		
		BoxCollider[] defaultBoxes = partCollidersGroup.GetComponentsInChildren<BoxCollider>();

		// The array size is the sum of both sources; for example, 3 child boxes and 2 extra boxes
		// give 5 slots, with the extras starting at index 3.
		boxes = new BoxCollider[defaultBoxes.Length + additionalCollisionColliders.Length] ;

		if( defaultBoxes.Length > 0 )
			defaultBoxes.CopyTo( boxes, 0 );

		if( additionalCollisionColliders.Length > 0 )
			additionalCollisionColliders.CopyTo( boxes, defaultBoxes.Length );

		collidersOrgLocalPos = partCollidersGroup.localPosition;

		keepTrackOfLastSafePosition = true;

		for( int i = 0; i < boxes.Length; i++ )
		{
			// Trigger boxes report overlaps without pushing other bodies.
			boxes[i].isTrigger = true;

			if( keepTrackOfLastSafePosition && owner != null )
			{
				boxes[i].gameObject.AddComponent<TriggerEventForwarder>().ForwardEventsTo( this );
			}
		}

		triggeredColliders = new List<Collider>();

		if( owner != null )
		{
			// Only a real owner is told about this detector and has its boxes registered, so
			// ReferenceManager can map hits on them back to the part.
			part.MakeCollisionDetector( this );

			RegisterColliders();
		}
	}

	public Vector3 GetCollidersGroupOriginalPosition()
	{
		return collidersOrgLocalPos;
	}

    /// <summary>
    /// Maps each box to the owning part in ReferenceManager; Init calls this once for an owned
    /// part.
    /// </summary>
    public void RegisterColliders()
	{
        for( int i = 0; i < boxes.Length; i++ )
        {
            ReferenceManager.RegisterCollisionCollider( part, boxes[i] );
        }
    }

    /// <summary>
    /// Collects the distinct GameObjects overlapping any box. A hit with a Part yields that part's
    /// object unless it is this part. A hit without a Part yields the collider's parent and counts
    /// only on the water layer. An inactive colliders group gives an empty list.
    /// </summary>
    public List<GameObject> GetCollidingObjects()
    {
        List<GameObject> collidingObjects = new List<GameObject>();

		if( !partCollidersGroup.gameObject.activeSelf )
			return collidingObjects;

        for( int i = 0; i < boxes.Length; i++ )
        {
			List<Collider> intersectingColliders = GetIntersectingColliders( boxes[i] );

			for( int j = 0; j < intersectingColliders.Count; j++ )
            {
				Part otherPart = ReferenceManager.GetPart( intersectingColliders[j] ); 
				GameObject otherGO = otherPart == null ? intersectingColliders[j].gameObject.transform.parent.gameObject : otherPart.GameObject;

				if( otherPart != null && otherPart == part )
					continue;

				if( otherPart == null && otherGO.layer != Layers.waterLayer )
					continue;

				// The OR leaves the mask unchanged only when the layer bit is already set; for
				// example, mask 0b100 with layer 2 stays 0b100, so layer 2 is ignored.
				bool layerIsIgnored = ignoredLayers == ( ignoredLayers | ( 1 << otherGO.layer ) );

				if( layerIsIgnored )
					continue;

				if( collidingObjects.Contains( otherGO ) )
					continue;

				// With no owner, every remaining object counts; with an owner, it counts only if a
				// part mover exists and does not ignore the other part.
				if( part == null )
				{
					collidingObjects.Add( otherGO );
				}
				else if( part.PartMover != null && !part.PartMover.IgnoreCollisionWith( otherPart ) )
				{
					collidingObjects.Add( otherGO );
				}
            }
        }

        return collidingObjects;
    }

    /// <summary>
    /// Runs the full overlap query, so it costs as much as GetCollidingObjects.
    /// </summary>
    public int GetNrofCollidingObjects()
    {
        return GetCollidingObjects().Count;
    }

    /// <summary>
    /// Uses the same filtering as GetCollidingObjects, but keeps only hits that belong to another
    /// part, so water and other objects without a Part are dropped.
    /// </summary>
    public List<Part> GetCollidingParts()
    {
        List<Part> collidingParts = new List<Part>();

		if( !partCollidersGroup.gameObject.activeSelf )
			return collidingParts;

        for( int i = 0; i < boxes.Length; i++ )
        {
			List<Collider> intersectingColliders = GetIntersectingColliders( boxes[i] );
			for( int j = 0; j < intersectingColliders.Count; j++ )
            {
				Part otherPart = ReferenceManager.GetPart( intersectingColliders[j] );
                if( otherPart == null || otherPart == part )
                    continue;

				bool layerIsIgnored = ignoredLayers == ( ignoredLayers | ( 1 << otherPart.GameObject.layer ) );

                Debug.Log( "intersecting with collider on " + otherPart.name );

				if( layerIsIgnored )
					continue;

                if( collidingParts.Contains( otherPart ) )
                    continue;

				//just to be sure that nothing breaks
				if( part == null )
				{
					collidingParts.Add( otherPart );
				}
				else if( part.PartMover != null && !part.PartMover.IgnoreCollisionWith( otherPart ) )
				{
					collidingParts.Add( otherPart );
				}

            }
        }

        return collidingParts;
    }

    /// <summary>
    /// True when the summed corner corrections of every box leave a near-zero offset, meaning no
    /// corner had to move.
    /// </summary>
    public bool IsWithinWorldBounds()
    {
        Vector3 correctionOffset = Vector3.zero;

        for( int i = 0; i < boxes.Length; i++ )
        {
            // The offset is carried from box to box, so each box is tested already shifted by the
            // corrections that earlier boxes needed.
            correctionOffset = DetermineForceToGridOffset( boxes[i], correctionOffset );
        }
        
		return Mathf.Approximately( correctionOffset.sqrMagnitude, 0.0f );
    }

    /// <summary>
    /// Adds the combined xz correction of all boxes to the given position; y is left unchanged.
    /// </summary>
    public Vector3 GetPlacementPositionWithinWorldBounds( Vector3 position )
    {
        Vector3 correctionOffset = Vector3.zero;

        for( int i = 0; i < boxes.Length; i++ )
        {
            correctionOffset = DetermineForceToGridOffset( boxes[i], correctionOffset );
        }

        return position + correctionOffset;
    }

    /// <summary>
    /// Walks the box's four horizontal corners in order. Each corner starts from the box center
    /// shifted by the offset found so far; WorldGrid is asked for an in-bounds position and the xz
    /// difference is added. For example, if WorldGrid returns x = 0 for a corner at x = -1.5, the
    /// offset gains +1.5 in x and the later corners are tested 1.5 further along x.
    /// </summary>
    private Vector3 DetermineForceToGridOffset( BoxCollider box, Vector3 correctionOffset )
    {
        Vector3 boxOrigin = box.transform.TransformPoint( box.center );
        Quaternion boxRot = box.transform.rotation;

        Vector3 point;
        Vector3 boundsPoint;

        //top left
        point = boxOrigin + correctionOffset;
        point.x -= box.size.x / 2.0f;
        point.z += box.size.z / 2.0f;
        
        // Corners are laid out axis-aligned around the center, then turned by the box's world
        // rotation about that same center.
        point = RotateAroundPivot( point, boxOrigin + correctionOffset, boxRot );
        boundsPoint = WorldGrid.GetPositionWithinWorldBounds( point );

        correctionOffset += new Vector3( boundsPoint.x - point.x, 0.0f, boundsPoint.z - point.z );

        //top right
        point = boxOrigin + correctionOffset;
        point.x += box.size.x / 2.0f;
        point.z += box.size.z / 2.0f;
        
        point = RotateAroundPivot( point, boxOrigin + correctionOffset, boxRot );
        boundsPoint = WorldGrid.GetPositionWithinWorldBounds( point );

        correctionOffset += new Vector3( boundsPoint.x - point.x, 0.0f, boundsPoint.z - point.z );

        //bottom right
        point = boxOrigin + correctionOffset;
        point.x += box.size.x / 2.0f;
        point.z -= box.size.z / 2.0f;
        
        point = RotateAroundPivot( point, boxOrigin + correctionOffset, boxRot );
        boundsPoint = WorldGrid.GetPositionWithinWorldBounds( point );

        correctionOffset += new Vector3( boundsPoint.x - point.x, 0.0f, boundsPoint.z - point.z );

        //bottom left
        point = boxOrigin + correctionOffset;
        point.x -= box.size.x / 2.0f;
        point.z -= box.size.z / 2.0f;
        
        point = RotateAroundPivot( point, boxOrigin + correctionOffset, boxRot );
        boundsPoint = WorldGrid.GetPositionWithinWorldBounds( point );

        correctionOffset += new Vector3( boundsPoint.x - point.x, 0.0f, boundsPoint.z - point.z );

        return correctionOffset;
    }
	
	/// <summary>
	/// Stores the part's current position as safe only when nothing overlaps; a colliding position
	/// leaves the earlier safe position in place.
	/// </summary>
	public bool CheckIfCurrentPositionIsSafe()
	{
		if( GetNrofCollidingObjects() == 0 )
		{
			lastSafePosition = part.Transform.position;
			safePositionFound = true;
			return true;
		}

		return false;
	}

	public bool IsColliding()
	{
		return triggeredColliders.Count > 0;
	}

	/// <summary>
	/// Falls back to the current position until a safe position has been recorded.
	/// </summary>
	public Vector3 GetLastSafePosition()
	{
		Vector3 safePosition = part.Transform.position;

		if( keepTrackOfLastSafePosition && safePositionFound )
		{
			safePosition = lastSafePosition;
		}

		return safePosition;
	}

	public bool SafePositionExists()
	{
		return safePositionFound;
	}

	/// <summary>
	/// Overwrites the stored safe position with the current one but leaves safePositionFound
	/// unchanged.
	/// </summary>
	public void Reset()
	{
		if( triggeredColliders != null )
			triggeredColliders.Clear();

		lastSafePosition = part.Transform.position;
	}
	
	/// <summary>
	/// With floor true, the group is first returned to its original local offset and dropped to
	/// world y = 0. For grid-snapping parts it is then shifted in xz by the distance from the grid
	/// reference to its closest grid position; for example, a reference at x = 3.4 with closest
	/// grid x = 3.0 shifts the group by -0.4. With floor false, only the original offset is
	/// restored.
	/// </summary>
	public void FloorCollidersGroup( bool floor )
	{
		if( floor )
		{
            // Resetting first keeps repeated calls from stacking offsets.
            partCollidersGroup.localPosition = collidersOrgLocalPos;

			Vector3 pos = partCollidersGroup.position;
            pos.y = 0.0f;
            partCollidersGroup.position = pos;

            if( part != null && part.SnapsToGrid )
            {
                Vector3 goodPos = WorldGrid.GetClosestGridPosition( part.gridReferenceTransform.position, false, part.gridScale, floorCollidersOffset );
                Vector3 offset = goodPos - part.gridReferenceTransform.position;
                offset.y = 0.0f;
                partCollidersGroup.position += offset;
            }
		}
		else
		{
            partCollidersGroup.localPosition = collidersOrgLocalPos;
		}
	}

    /// <summary>
    /// Deactivating the group makes both overlap queries return empty lists, since they check its
    /// activeSelf.
    /// </summary>
    public void DetectCollisions( bool detect )
    {
        partCollidersGroup.gameObject.SetActive( detect );
    }

    /// <summary>
    /// Casts rays in both directions along all six pairs of the box's four horizontal corners,
    /// which covers the four edges and both diagonals. Both directions are needed because a ray
    /// does not report a collider that its origin lies inside. A final ray rises from one box
    /// height below the center up to the center. Each collider is listed once.
    /// </summary>
    private List<Collider> GetIntersectingColliders( BoxCollider box )
    {
        Vector3[] corners = new Vector3[4];

        Vector3 boxOrigin = box.transform.TransformPoint( box.center );
        Quaternion boxRot = box.transform.rotation;

        Vector3 corner;

        //top left
        corner = boxOrigin;
        corner.x -= box.size.x / 2.0f;
        corner.z += box.size.z / 2.0f;
        corner = RotateAroundPivot( corner, boxOrigin, boxRot );
        corners[0] = corner;

        //top right
        corner = boxOrigin;
        corner.x += box.size.x / 2.0f;
        corner.z += box.size.z / 2.0f;
        corner = RotateAroundPivot( corner, boxOrigin, boxRot );
        corners[1] = corner;
        
        //bottom right
        corner = boxOrigin;
        corner.x += box.size.x / 2.0f;
        corner.z -= box.size.z / 2.0f;
        corner = RotateAroundPivot( corner, boxOrigin, boxRot );
        corners[2] = corner;
        
        //bottom left
        corner = boxOrigin;
        corner.x -= box.size.x / 2.0f;
        corner.z -= box.size.z / 2.0f;
        corner = RotateAroundPivot( corner, boxOrigin, boxRot );
        corners[3] = corner;

        RaycastHit[] hits;
        List<Collider> hitColliders = new List<Collider>();
        // The mask holds only this box's own layer, so colliders on other layers are never
        // returned here.
        LayerMask mask = 1 << box.gameObject.layer;

        for( int i = 0; i < corners.Length; i++ )
        {
            for( int j = i + 1; j < corners.Length; j++ )
            {
                Vector3 dir = corners[j] - corners[i];
                
                Ray ray1 = new Ray( corners[i], dir );
                hits = Physics.RaycastAll( ray1, dir.magnitude, mask );

                for( int k = 0; k < hits.Length; k++ )
                {
                    if( !hitColliders.Contains( hits[k].collider) )
                        hitColliders.Add( hits[k].collider ); 
                }
				
                dir = corners[i] - corners[j];
                
                ray1 = new Ray( corners[j], dir );
                hits = Physics.RaycastAll( ray1, dir.magnitude, mask );

                for( int k = 0; k < hits.Length; k++ )
                {
                    if( !hitColliders.Contains( hits[k].collider) )
                        hitColliders.Add( hits[k].collider ); 
                }
            }
        }

        Ray ray = new Ray( boxOrigin - ( Vector3.up * box.size.y ), Vector3.up );
        hits = Physics.RaycastAll( ray, box.size.y, mask );

        for( int k = 0; k < hits.Length; k++ )
        {
            if( !hitColliders.Contains( hits[k].collider) )
                hitColliders.Add( hits[k].collider ); 
        }

        return hitColliders;
    }
	
	/// <summary>
	/// Rotates the point's offset from the pivot, then adds the pivot back.
	/// </summary>
	private Vector3 RotateAroundPivot( Vector3 point, Vector3 pivot, Quaternion angle )
    {
		return angle * ( point - pivot ) + pivot;
    }
	
	public void TriggerEnter( Collider enteringCollider )
	{
	}

	public void TriggerExit( Collider exitingCollider )
	{
	}
}
