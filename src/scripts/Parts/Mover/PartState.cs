/*
 * Saves a part's position, rotation, pointer details and, for snapping movers, its snap points, so
 * that ApplyTo can later write them back onto a part.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PartState
{
	public Vector3 position;
	public Quaternion rotation;
	public bool returnToTrainGarage;
	public SnapPoint currentSnapPoint;
	public SnapPoint matchingSnapPoint;
	public PointerEventData pointerEventData;

	public PartState(Part part, PointerEventData eventData)
	{
		this.position = part.Transform.position;
		this.rotation = part.Transform.rotation;

		// A separate event object keeps only position, dragging and pointer id, so later changes
		// to the caller's event don't alter the saved copy.
		this.pointerEventData = new PointerEventData(EventSystem.current);
		this.pointerEventData.Reset();
		this.pointerEventData.position = eventData.position;
		this.pointerEventData.dragging = eventData.dragging;
		this.pointerEventData.pointerId = eventData.pointerId;

		// For any other mover, both snap point fields stay null.
		if(part.PartMover is SnappingPartMover)
		{
			(part.PartMover as SnappingPartMover).GetCurrentAndMatchingSnapPoint(out currentSnapPoint, out matchingSnapPoint);
		}
	}

	public void ApplyTo(Part part)
	{
		part.Transform.position = this.position;
		part.Transform.rotation = this.rotation;

		if(part.PartMover is SnappingPartMover)
		{
			(part.PartMover as SnappingPartMover).SetCurrentAndMatchingSnapPoint(currentSnapPoint, matchingSnapPoint);
		}

		part.PartMover.pickupState = null;
	}
}
