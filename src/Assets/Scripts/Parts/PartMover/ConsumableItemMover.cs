/*
 * Makes a consumable item draggable in play mode only; pick-up announces its item type, and drop
 * hands every ray hit under the pointer to the item to consume.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ConsumableItemMover : PartMover
{
    public override void Init( Part initializer )
    {
        base.Init( initializer );

        movableInPlayMode = true;
        movableInBuildMode = false;
        movableInTrainGarageMode = false;
    }

    public override void OnPickUp( PointerEventData eventData )
    {
        GameEventManager.ThrowPickedUpConsumableItemEvent( part.ConsumableItem.itemType );
    }

    public override void OnDrop( PointerEventData eventData )
	{
        Ray ray = Camera.main.ScreenPointToRay( eventData.position );
        // Collects every collider hit within 100 units, not only the nearest.
        RaycastHit[] hits = Physics.RaycastAll( ray, 100.0f );

        part.ConsumableItem.Consume( hits );
	}
}
