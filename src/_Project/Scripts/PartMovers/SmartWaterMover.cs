/*
 * Moves ground tiles on the world grid in build mode, showing a position marker while the tile is
 * dragged and acting on drop according to the tile type. A water tile that lands inside the grid
 * on a safe spot is placed and linked to its neighbours; otherwise the dragged object is
 * destroyed. A grass tile works as an eraser: dropping it removes the first colliding water tile,
 * and the grass object itself is then destroyed. The marker is created on the first move and
 * destroyed on drop or when the mover is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class SmartWaterMover : PartMover
{
    public GroundType groundType;

    private bool tileCanBePlaced;
    private GroundTilePositionMarker positionMarker;
    private Vector3 gridPosition;

    // Use this for initialization.
    public override void Init(Part initializer)
    {
        base.Init(initializer);

        movableInBuildMode = true;
        movableInPlayMode = false;
        movableInTrainGarageMode = false;

        if (groundType == GroundType.Grass)
        {
            part.MakeGrassTile();
        }
    }

    #region Movement
    public override void OnMove(PointerEventData eventData)
    {
        if (positionMarker == null)
        {
            positionMarker = GroundTilePositionMarker.Create();
        }

        // The position comes from the collision detector's collider group, not from the part
        // transform.
        gridPosition = part.CollisionDetector.partCollidersGroup.position;

        if (WorldGrid.IsPositionWithinTileBounds(gridPosition))
        {
            tileCanBePlaced = part.CollisionDetector.CheckIfCurrentPositionIsSafe();

            if (groundType == GroundType.Grass)
            {
                // Grass shows a valid marker anywhere inside the grid because its drop never
                // checks for a safe spot; water shows whether the spot is free.
                positionMarker.Show(gridPosition, true);
            }
            else
            {
                positionMarker.Show(gridPosition, tileCanBePlaced);
            }
        }
        else
        {
            positionMarker.Hide();
            tileCanBePlaced = false;
        }
    }

    public override void OnMovedCamera(Vector3 deltaPosition)
    {
        base.OnMovedCamera(deltaPosition);
        part.FloorColliders(true);  // Hack to make sure the positionMarker is included in this pass
        // OnMove ignores its event data, so null is passed here just to refresh the marker after
        // the camera moves.
        OnMove(null);
    }

    public override void OnDrop(PointerEventData eventData)
    {
        Destroy(positionMarker.gameObject);
        positionMarker = null;

        if (groundType == GroundType.Water)
        {
            OnDropWater();
        }
        else
        {
            OnDropGrass();
        }
    }

    private void OnDropWater()
    {
        Destroy(part.touchCollider);
        gridPosition = part.CollisionDetector.partCollidersGroup.position;

        if (WorldGrid.IsPositionWithinTileBounds(gridPosition))
        {
            tileCanBePlaced = part.CollisionDetector.CheckIfCurrentPositionIsSafe();
        }
        else
        {
            tileCanBePlaced = false;
        }

        // The part is moved to the collider group's position before the outcome is decided, so a
        // placed tile sits exactly there.
        part.Transform.position = gridPosition;

        if (tileCanBePlaced)
        {
            // Links the tile to its neighbours and rebuilds the surrounding graphics.
            part.SmartWater.OnDrop();
        }
        else
        {
            Destroy(part.GameObject);
        }
    }

    private void OnDropGrass()
    {
        gridPosition = part.CollisionDetector.partCollidersGroup.position;

        if (WorldGrid.IsPositionWithinTileBounds(gridPosition))
        {
            List<Part> parts = part.CollisionDetector.GetCollidingParts();
            {
                for (int i = 0; i < parts.Count; i++)
                {
                    if (parts[i].IsSmartWater)
                    {
                        // OnErase runs before Destroy, so neighbours are unlinked and redrawn
                        // while this tile's snap points still exist.
                        parts[i].SmartWater.OnErase();

                        Destroy(parts[i].GameObject);
                        // Only one water tile is removed per drop.
                        break;
                    }
                }
            }
        }

        // The grass part is destroyed whether or not anything was erased.
        Destroy(part.GameObject);
    }

    void OnDestroy()
    {
        // Removes the marker if the mover is destroyed during a drag, before any drop happens.
        if (positionMarker != null)
        {
            Destroy(positionMarker.gameObject);
        }
    }
    #endregion
}
