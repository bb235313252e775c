/*
 * Routes pointer clicks on a part to the right handler. Vehicles outside train garage mode that
 * are not reactors forward the click to the first part of their train set; otherwise a non-drag
 * click in play mode goes to the part's reactors first, and the play camera handles it only when
 * no reactor was hit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PartClicker : PartComponent, IPointerClickHandler {

    public override void Init(Part initializer)
    {
        base.Init(initializer);
        // Registering makes IsClickable true for the part.
        part.MakeClickable(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Part targetPart = GetEventTarget();

        // During a tutorial, clicks on parts it does not allow are ignored.
        if (Tutorial.TutorialInProgress && !Tutorial.CanInteractWithPart(targetPart))
        {
            return;
        }

        if (targetPart == part)
        {
            // A click that ends a drag is ignored.
            if (GameController.InPlayMode && !eventData.dragging)
            {
                if (Tutorial.TutorialInProgress)
                {
                    TutorialEventManager.ThrowClickedPartEvent(part);
                }

                bool didHitReactor = false;
                if (part.IsReactor)
                {
                    didHitReactor = part.InformReactorsOfClick(eventData);
                    if (Tutorial.TutorialInProgress && didHitReactor)
                    {
                        TutorialEventManager.ThrowClickedTouchReactorEvent(part);
                    }
                }

                // A hit reactor consumes the click, so the camera does not react.
                if (!didHitReactor)
                {
                    if (part.HasCameraView)
                    {
                        CameraManager.PlayCameraMover.OnClickedPartWithCameraView(part);
                    }
                    else
                    {
                        CameraManager.PlayCameraMover.OnPointerClick(eventData);
                    }
                }
            }
        }
        else
        {
            // Hands the event to the target's GameObject, where its own pointer click handlers
            // process it.
            ExecuteEvents.Execute(targetPart.GameObject, eventData, ExecuteEvents.pointerClickHandler);
        }
    }

    private Part GetEventTarget()
    {
        if (part.IsVehicle && !GameController.InTrainGarageMode &&  !part.IsReactor)
        {
            return TrainSetManager.GetFirstInSetContaining(part);
        }
        return part;
    }
}
