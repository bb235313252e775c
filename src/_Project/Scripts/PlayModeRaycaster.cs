/*
 * A physics raycaster for the UI event system that reports hits only on parts the player can act
 * on, and otherwise hands the pointer event to the play camera object. Raycast stores the pointer
 * data, then RaycastScene tries three layer masks in turn and keeps the hits of the first mask
 * that hits anything. Each mask's hits are sorted by how near their collider centres are to the
 * pointer's world position, not by ray distance. IsRelevantPartHit then filters those hits. If the
 * result list is still empty afterwards, a single camera result is appended.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayModeRaycaster : PhysicsRaycaster
{
    /// <summary>
    /// Set at the start of each Raycast so that CompareRayCastHits, which the sort calls with only
    /// two hits, can read the pointer position.
    /// </summary>
    private PointerEventData eventDataFromRaycast;

    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        if (eventCamera == null)
            return;

        // Must come before RaycastScene, because the sort comparer reads this field.
        this.eventDataFromRaycast = eventData;
        RaycastHit[] hits = RaycastScene(eventData);
        // Only the first mask that hits anything is filtered here. If every character or cargo hit
        // is irrelevant, the vehicle and remaining layers are not tried and the camera fallback is
        // used.
        if (hits != null && hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; ++i)
            {
                if (IsRelevantPartHit(hits[i]))
                {
                    var result = new RaycastResult
                    {
                        gameObject = hits[i].collider.gameObject,
                        module = this,
                        distance = hits[i].distance,
                        worldPosition = hits[i].point,
                        worldNormal = hits[i].normal,
                        index = resultAppendList.Count,
                    };
                    resultAppendList.Add(result);
                }
            }
        }

        // No parts have been hit, let the camera know about the event
        if (resultAppendList.Count == 0)
        {
            ProvidePlayerCameraWithEventData(eventData, resultAppendList);
        }
    }

    private RaycastHit[] RaycastScene(PointerEventData eventData)
    {
        RaycastHit[] hits;

        // Cast the ray for characters and cargo first
        hits = RaycastUsingMask(eventData, Layers.characterAndCargoMask);
        if (hits.Length == 0)
        {
            // If hits array is empty, cast the ray for all vehicles
            hits = RaycastUsingMask(eventData, Layers.allVehiclesMask);
            if (hits.Length == 0)
            {
                // If hits array is empty, cast the ray for everything else
                hits = RaycastUsingMask(eventData, finalEventMask);
            }
        }

        return hits;
    }

    private RaycastHit[] RaycastUsingMask(PointerEventData eventData, LayerMask mask)
    {

        Ray ray = eventCamera.ScreenPointToRay(eventData.position);
        // Limits the ray to the depth of the view frustum. For example, with near 0.3 and far 1000
        // the ray is 999.7 long.
        float dist = eventCamera.farClipPlane - eventCamera.nearClipPlane;
        RaycastHit[] hits = Physics.RaycastAll(ray, dist, mask);

        // Sort array according to the closest to the touch position
        if (hits.Length > 1)
        {
            // The comparer returns a negative value when hit1's collider centre is nearer the
            // pointer's world point, so the nearest part comes first.
            System.Array.Sort(hits, (RaycastHit r1, RaycastHit r2) => { return CompareRayCastHits(r1, r2); });
        }

        return hits;
    }

    private void ProvidePlayerCameraWithEventData(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        GameObject objectToPopulate = CameraManager.GetPlayCameraObject();

        var result = new RaycastResult
        {
            gameObject = objectToPopulate,
            module = this,
            distance = float.MaxValue,
            worldPosition = eventCamera.ScreenToWorldPoint(eventData.position),
            worldNormal = Vector3.up,
            index = resultAppendList.Count,
        };
        resultAppendList.Add(result);
    }

    private bool IsRelevantPartHit(RaycastHit hit)
    {
        // While the camera is in EventView, no part counts as hit.
        if (CameraManager.PlayCameraMover.CurrentCameraState == CameraState.EventView)
        {
            return false;
        }
        else if (ReferenceManager.IsTouchCollider(hit.collider))
        {
            Part part = ReferenceManager.GetPart(hit.collider);
            if (part != null)
            {
                if (part.IsClickable)
                {
                    return true;
                }
                else if (part.PartMover != null && part.PartMover.MoveableInCurrentGameState())
                {
                    return true;
                }
            }
        }

        return false;
    }

    public int CompareRayCastHits(RaycastHit hit1, RaycastHit hit2)
    {
        // The camera's world height is used as the depth for ScreenToWorldPoint, which treats z as
        // distance from the camera.
        Vector3 screenPos = new Vector3(eventDataFromRaycast.position.x, eventDataFromRaycast.position.y, eventCamera.transform.position.y);
        Vector3 screenPosInWorldSpace = eventCamera.ScreenToWorldPoint(screenPos);
        Vector3 dir1 = screenPosInWorldSpace - hit1.collider.bounds.center;
        Vector3 dir2 = screenPosInWorldSpace - hit2.collider.bounds.center;
        return dir1.sqrMagnitude.CompareTo(dir2.sqrMagnitude);
    }
}
