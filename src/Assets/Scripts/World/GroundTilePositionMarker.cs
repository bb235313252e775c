/*
 * Creates a placement marker from a prefab in Resources, then moves and shows its child graphics
 * at a given spot, tinting them white when placement is allowed and back to the material's
 * starting colour when not.
 */
using UnityEngine;

/// <summary>
/// Used by parts that don't snap to grid to indicate on which positions they'll be placed when the player releases them.
/// </summary>
public class GroundTilePositionMarker : MonoBehaviour
{
    private Color red;
    /// <summary>
    /// Semi-transparent white shown where the item can be placed.
    /// </summary>
    private Color white = new Color( 1.0f, 1.0f, 1.0f, 0.3f );

    private MeshRenderer meshRenderer;
    private GameObject graphics;
    private Transform mTransform;

    /// <summary>
    /// Starts true because Init stores the material's starting colour as red, so the first
    /// placeable Show switches to white.
    /// </summary>
    private bool isShowingRed = true;

    public static GroundTilePositionMarker Create()
    {
        GameObject markerGO = (GameObject) Instantiate( Resources.Load( "Parts/GroundTilePositionMarker" ) );
        GroundTilePositionMarker marker = markerGO.GetComponent<GroundTilePositionMarker>();
        marker.Init();

        return marker;
    }

    private void Init()
    {
        mTransform = transform;

        graphics = mTransform.GetChild( 0 ).gameObject;

        meshRenderer = GetComponentInChildren<MeshRenderer>();
        red = meshRenderer.material.GetColor( "_Color" );

        graphics.SetActive( false );
    }

    public void Show( Vector3 position, bool itemCanBePlaced )
    {
        graphics.SetActive( true );
        mTransform.position = position;

        if( itemCanBePlaced && isShowingRed )
        {
            SetColor( white );
        }
        else if( !itemCanBePlaced && !isShowingRed )
        {
            SetColor( red );
        }

        // Tracking the shown colour lets repeated Show calls skip material writes.
        isShowingRed = !itemCanBePlaced;
    }

    public void Hide()
    {
        graphics.SetActive( false );
    }

    private void SetColor( Color color )
    {
        meshRenderer.material.SetColor( "_Color", color );
    }
}
