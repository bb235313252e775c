/*
 * Shows a translucent copy of a part snapped to another part's snap point and tints it by whether
 * that placement is free. SnapGhostTrack builds or reactivates the copy and aligns one of its snap
 * points against the given one. It then floors the copy's colliders and checks overlaps and snap
 * point bounds before recoloring. The copy keeps only its models, snap points and a collision
 * detector initialized without an owner. HideGhostTrack only deactivates the copy, while
 * RemoveGhostTrack destroys it along with its material copies.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ghost : PartComponent
{
    private GameObject ghostGameObject;
    private Transform ghostTransform;
    private CollisionDetectionHelper ghostCollisionDetector;
    private SnapPoint[] ghostSnapPoints;
    private Renderer[] ghostRenderers;
    private bool isShowingGhost;

    /// <summary>
    /// Alpha 0.3 keeps both tints see-through; yesColor marks a valid spot and noColor a blocked
    /// one.
    /// </summary>
    private Color yesColor = new Color( 1.0f, 1.0f, 1.0f, 0.3f );
    private Color noColor = new Color( 1.0f, 0.0f, 0.1f, 0.3f );

    private bool positionIsValid = true;

	public override void Init( Part initializer )
	{
        base.Init( initializer );
        initializer.MakeGhost( this );
	}

    /// <summary>
    /// Builds the copy on first use, 50 units above the part's flat position; later calls only
    /// reactivate it.
    /// </summary>
    private void CreateGhost()
    {
        if( ghostGameObject == null )
        {
            ghostGameObject = Instantiate( part.GameObject, part.PartMover.FlatPosition + ( Vector3.up * 50.0f ), part.Transform.rotation );
            ghostGameObject.name += "(Ghost)";
            Part ghostPart = ghostGameObject.GetComponent<Part>();

            Destroy( ghostPart.shadow.gameObject );
            Destroy( ghostGameObject.GetComponent<Collider>() );
            Destroy( ghostGameObject.GetComponent<iTween>() );

            // Only the detector on the copy's root survives. Its colliders group is reset to the
            // original part's unfloored offset before Init( null ), so no trigger forwarders or
            // registrations are made for the copy.
            PartComponent[] components = ghostGameObject.GetComponentsInChildren<PartComponent>();
            for( int i = 0; i < components.Length; i++ )
            {
                if( components[i] is CollisionDetectionHelper && components[i].gameObject == ghostGameObject )
                {
                    ghostCollisionDetector = (CollisionDetectionHelper) components[i];
                    ghostCollisionDetector.partCollidersGroup.localPosition = part.CollisionDetector.GetCollidersGroupOriginalPosition();
                    ghostCollisionDetector.Init( null );
                }
                else
                {
                    Destroy( components[i] );
                }
            }

            ghostTransform = ghostGameObject.transform;
            
            // Renderers under the first child's Models object are kept; every other renderer is
            // destroyed below.
            Transform trackShapeTransform = ghostTransform.GetChild( 0 ).GetChildByName( "Models" );
            ghostRenderers = trackShapeTransform.GetComponentsInChildren<Renderer>();

            Renderer[] renderers = ghostGameObject.GetComponentsInChildren<Renderer>();
            for( int i = 0; i < renderers.Length; i++ )
            {
                if( !IsGhostRenderer( renderers[i] ) )
                {
                    Destroy( renderers[i] );
                }
            }

            ghostSnapPoints = ghostPart.snapPoints;
            for( int i = 0; i < ghostSnapPoints.Length; i++ )
            {
                ghostSnapPoints[i].InitAsGhost();
            }
            
            SetGhostMaterial();

            // Destroy takes effect at frame end, so this list may still hold renderers queued
            // above; SetColor and RemoveGhostTrack check each one for null.
            ghostRenderers = ghostGameObject.GetComponentsInChildren<Renderer>();

            // The Part component is removed only after its snap points have been read.
            Destroy( ghostPart );

            ghostCollisionDetector.FloorCollidersGroup( true );

            ghostTransform.parent = GameController.PartsGroup;
        }
        else if( !ghostGameObject.activeSelf )
        {
            ghostGameObject.SetActive( true );
        }
    }

    private bool IsGhostRenderer( Renderer renderer )
    {
        for( int i = 0; i < ghostRenderers.Length; i++ )
        {
            if( ghostRenderers[i] == renderer )
                return true;
        }

        return false;
    }

	/// <summary>
	/// indexOfPointToSnap picks which of the copy's snap points meets otherSnapPoint. The placement
	/// is invalid if any overlapping object is not the original part's own GameObject, or if any
	/// copy snap point is outside the world bounds.
	/// </summary>
	public void SnapGhostTrack( SnapPoint otherSnapPoint, int indexOfPointToSnap )
    {
        CreateGhost();
        isShowingGhost = true;
        
        SnapPoint snapPointToSnap = ghostSnapPoints[indexOfPointToSnap];

        Snap( snapPointToSnap, otherSnapPoint );
        
        //both snap points are aligned in all aspects, now set the ghost to the ground:
		Vector3 ghostColliderOffset = ghostCollisionDetector.partCollidersGroup.position;
		ghostColliderOffset.y = 0.0f;
		ghostCollisionDetector.partCollidersGroup.position = ghostColliderOffset;

        //check if the snapped track is within bounds etc:
        positionIsValid = true;
        List<GameObject> collidingObjects = ghostCollisionDetector.GetCollidingObjects();

        for( int i = 0; i < collidingObjects.Count; i++ )
        {
            if( collidingObjects[i] != part.GameObject )
            {
                positionIsValid = false;
                Debug.Log( collidingObjects[i].name + " WTF!!! >:-(" );
            }
        }
        
        if( positionIsValid )
        {
            for( int i = 0; i < ghostSnapPoints.Length; i++ )
            {
                if( !WorldGrid.IsPositionWithinBounds( ghostSnapPoints[i].Position ) )
                {
                    positionIsValid = false;
                }
            }
        }

        SetColor();
    }

    /// <summary>
    /// Turns the copy so the two forwards end up opposite, then slides it in xz so its snap point
    /// lands on the other one. Facing the same way gives a 180 degree turn, and facing opposite
    /// needs none. Otherwise the copy turns by -90 times cross.y. For example, my forward +x and
    /// the other +z give cross.y = -1, a +90 turn that points mine to -z.
    /// </summary>
    private void Snap( SnapPoint mySnapPoint, SnapPoint otherSnapPoint )
    {
        //align forward vectors:
        float dot = Vector3.Dot( mySnapPoint.Fwd, otherSnapPoint.Fwd );

        if( Mathf.Approximately( dot, 1.0f ) )
        {
            //starting snap is facing the same direction:
            ghostTransform.Rotate( Vector3.up, 180.0f * dot );
        }
        else if( !Mathf.Approximately( dot, -1.0f ) )
        {
            //starting snap is neither facing the same direction nor the opposite direction:
            Vector3 cross = Vector3.Cross( mySnapPoint.Fwd, otherSnapPoint.Fwd );

            if( cross != Vector3.zero )
            {
                ghostTransform.Rotate( Vector3.up, -90.0f * cross.y );
            }
        }
        
        // Height is kept so only xz moves; the second shift removes the remaining gap between this
        // snap point and the other point.
        Vector3 pos = otherSnapPoint.Position;
        pos.y = ghostTransform.position.y;
        ghostTransform.position = pos;

        Vector3 offset = mySnapPoint.Position - ghostTransform.position;
        ghostTransform.position -= new Vector3( offset.x, 0.0f, offset.z );

        mySnapPoint.MatchEndToPoint( otherSnapPoint );
    }

    /// <summary>
    /// Keeps the copy so the next SnapGhostTrack can reuse it.
    /// </summary>
    public void HideGhostTrack()
    {
        if( ghostGameObject != null )
            ghostGameObject.SetActive( false );

        isShowingGhost = false;
    }

    public void RemoveGhostTrack()
    {
        if( ghostGameObject != null )
        {
            // the per-renderer material copies are not destroyed with the ghost
            for( int i = 0; i < ghostRenderers.Length; i++ )
            {
                if( ghostRenderers[i] != null )
                    Destroy( ghostRenderers[i].material );
            }
            Destroy( ghostGameObject );
        }

        ghostGameObject = null;
        ghostTransform = null;
        ghostCollisionDetector = null;
        ghostSnapPoints = null;
        ghostRenderers = null;

        positionIsValid = true;
        isShowingGhost = false;
    }

    /// <summary>
    /// Each renderer gets the shared ghost material here; reading material later in SetColor gives
    /// each renderer its own copy to tint.
    /// </summary>
    public void SetGhostMaterial()
    {
        Material mat = Resources.Load<Material>( "Materials/GhostMaterial" );

        for( int i = 0; i < ghostRenderers.Length; i++ )
        {
            ghostRenderers[i].material = mat;
        }
    }

    /// <summary>
    /// Applies the tint for the latest validity result through the shader's _Color property,
    /// skipping destroyed renderers.
    /// </summary>
    public void SetColor()
    {
        Color color = positionIsValid ? yesColor : noColor;

        for( int i = 0; i < ghostRenderers.Length; i++ )
        {
            if( ghostRenderers[i] != null )
                ghostRenderers[i].material.SetColor( "_Color", color );
        }
    }

    public bool IsPositionValid()
    {
        return positionIsValid;
    }

    public bool IsShowingGhost()
    {
        return isShowingGhost;
    }

    /// <summary>
    /// Ensures the copy is destroyed along with this component.
    /// </summary>
    private void OnDestroy()
    {
        if( ghostGameObject != null )
            RemoveGhostTrack();
    }
}
