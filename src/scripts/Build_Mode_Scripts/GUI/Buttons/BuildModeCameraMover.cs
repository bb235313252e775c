/*
 * Moves the orthographic build-mode camera over the world grid with one-finger drag scrolling that
 * eases out, two-finger pinch zoom, and edge scrolling at a fixed speed while a held part is
 * dragged near the screen edges. Init must run before Update or any pointer callback, because it
 * creates the pointer dictionary, finds the camera and computes the screen regions and movement
 * bounds. One-finger scrolling and pinch zoom take turns through the shared interaction lock,
 * under separate keys. Every position change is clamped to cameraMovementBounds. Static members
 * reach the single live component through instance, so other scripts can query or drive scrolling
 * without a reference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BuildModeCameraMover : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
	private static BuildModeCameraMover instance;

	private Transform mTransform;
	private GameObject mGameObject;

	private Camera buildModeCamera;

	private Bounds cameraMovementBounds;
	private Bounds screenEdgeLeft;
	private Bounds screenEdgeRight;
	private Bounds screenEdgeLower;
	private Bounds screenEdgeUpper;
    private Bounds screenMiddle;

    /// <summary>
    /// Base edge-scroll speed in world units per second before zoom scaling.
    /// </summary>
    private float baseFixedScrollSpeed = 10;
    private float targetFixedScrollSpeed;
    private float currentFixedScrollSpeed;
    private float fixedScrollTime;
    private bool scrollAtFixedSpeed = false;
    private bool isInScreenEdgeArea = false;
    private Vector3 fixedSpeedScrollDirectionXY;
    private Vector3 fixedSpeedScrollDirectionXZ;
    private PartMover currentHeldPart;

	private const string dragScrollKey = "BuildModeCameraMover_DragScroll";
    private float unitsPerPixel;
    private int pointerId;
    private Vector3 lastDragDelta;

    private float screenWHRatio;

    private const string zoomKey = "BuildModeCameraMover_Zoom";
    private float zoomSpeed = 5;
    private float maxZoom = 20;
    private float minZoom = 5;
    private float defaultZoom = 10;
    /// <summary>
    /// Pointers that went down inside screenMiddle, keyed by pointer id; exactly two of them start
    /// a pinch, and drag callbacks keep the stored events current.
    /// </summary>
    private Dictionary<int, PointerEventData> midScreenPointerEvents;

    private float _originalDistanceToWorldGrid = 100;
    public float OriginalDistanceToWorldGrid => _originalDistanceToWorldGrid;

    private float FixedScrollSpeed
    {
        // Scales speed with zoom: at size 12.5 the factor is (12.5-5)/15 = 0.5, giving 5; at size
        // 20 it is 10; closer zoom stays floored at 5. It then lerps from currentFixedScrollSpeed
        // toward that target by fixedScrollTime, so speed ramps up over the first second spent in
        // an edge band.
        get
        {
            float zoomRange = maxZoom - minZoom;
            float difference = buildModeCamera.orthographicSize - minZoom;
            float zoomFactor = difference / zoomRange;


            targetFixedScrollSpeed = Mathf.Max(baseFixedScrollSpeed * zoomFactor, 5);
            return Mathf.Lerp(currentFixedScrollSpeed, targetFixedScrollSpeed, fixedScrollTime);
        }
    }

	void Awake()
	{
		instance = this;
		mTransform = transform;
		mGameObject = gameObject;
	}

    public void Init()
	{
		buildModeCamera = GetComponent<Camera>();

		SetScreenEdgeBounds();
        SetCameraMovementBounds();

        midScreenPointerEvents = new Dictionary<int, PointerEventData>();

        // World units covered by one screen pixel, e.g. size 10 on a 1000-pixel-high screen gives
        // 0.02; Zoom recomputes it.
        unitsPerPixel = Camera.main.orthographicSize * 2 / Screen.height;

        // Zoom-size change per pixel of pinch distance: spreading the fingers across half the
        // screen height covers the full 5-20 range.
        zoomSpeed = (maxZoom - minZoom) / (Screen.height / 2f);

        Ray ray = new Ray(mTransform.position, mTransform.forward);
        // Stores the camera's distance along its view axis to the grid plane, which
        // AdjustCameraFocusPoint uses later to back away from a focus point.
        WorldGrid.GridPlane.Raycast(ray, out _originalDistanceToWorldGrid);

        if (Tutorial.TutorialInProgress)
        {
            buildModeCamera.orthographicSize = 7;
        }
	}

	void Update()
	{
        if(!Tutorial.TutorialInProgress)
        {
            if (GameController.InBuildMode)
            {
                // fixedScrollTime counts up to 1 second while the held part is in an edge band and
                // drops to 0 as soon as it leaves.
                if (isInScreenEdgeArea)
                {
                    fixedScrollTime += Time.smoothDeltaTime;
                    fixedScrollTime = Mathf.Min(fixedScrollTime, 1);
                }
                else
                {
                    fixedScrollTime = 0;
                }

                if (scrollAtFixedSpeed)
                {
                    Vector3 updatedPosition = cameraMovementBounds.ClosestPoint(mTransform.position + (FixedScrollSpeed * Time.smoothDeltaTime * fixedSpeedScrollDirectionXZ));
                    Vector3 deltaMovement = updatedPosition - mTransform.position;
                    mTransform.position = updatedPosition;
                    // Passes the camera's actual clamped movement to the held part, so the part
                    // can move with the view.
                    currentHeldPart.OnMovedCamera(deltaMovement);
                }
                else if (GameController.InteractionLock.IsLockedBy(zoomKey))
                {
                    // Pinch: each stored event's position minus its delta gives where that finger
                    // was one step earlier, so the change in finger separation drives this frame's
                    // zoom.
                    PointerEventData[] pedArr = new PointerEventData[2];
                    midScreenPointerEvents.Values.CopyTo(pedArr, 0);

                    Vector2 initTouch1Position = pedArr[0].position - pedArr[0].delta;
                    Vector2 initTouch2Position = pedArr[1].position - pedArr[1].delta;

                    float initialDistance = (initTouch1Position - initTouch2Position).magnitude;
                    float currentDistance = (pedArr[0].position - pedArr[1].position).magnitude;
                    float deltaMagnitudeDiff = currentDistance - initialDistance;

                    StartCoroutine(Zoom(deltaMagnitudeDiff));
                }
            }
        }
	}

    public static Vector3 GetPointerMovementDeltaAsUnits(Vector3 pointerDelta)
    {               
        // Converts a screen pointer delta into ground-plane units at the current zoom, mapping
        // screen x to world x and screen y to world z; gives zero when there is no instance or
        // camera.
        if (instance != null && instance.buildModeCamera != null)
        {
            float unitsPerPixel = instance.buildModeCamera.orthographicSize * 2 / Screen.height;
            return new Vector3(pointerDelta.x * unitsPerPixel, 0, pointerDelta.y * unitsPerPixel);
        }
        return Vector3.zero;
    }

    IEnumerator Zoom(float deltaMagnitudeDiff)
    {
        // Applies the zoom at the end of the frame, then clamps the size to 5-20 and rebuilds the
        // movement bounds, because the visible area, and so the allowed range, shrinks or grows
        // with zoom.
        yield return new WaitForEndOfFrame();
        Camera.main.orthographicSize -= zoomSpeed * deltaMagnitudeDiff;
        Camera.main.orthographicSize = Mathf.Min(Camera.main.orthographicSize, maxZoom);
        Camera.main.orthographicSize = Mathf.Max(Camera.main.orthographicSize, minZoom);
        unitsPerPixel = Camera.main.orthographicSize * 2 / Screen.height;
        SetCameraMovementBounds();
        // Pulls the camera back inside the rebuilt bounds, since zooming out can leave it outside.
        mTransform.position = cameraMovementBounds.ClosestPoint(mTransform.position);
    }

    IEnumerator EaseOutDragScroll()
    {
        // The multiplier squares itself each frame (0.95, 0.9025, 0.8145, ...), so the glide slows
        // quickly and stops once a step is tiny or the lock or build mode changes.
        float multiplier = 0.95f;
        Vector3 step = lastDragDelta;

        while(GameController.InteractionLock.IsOpen && GameController.InBuildMode && step.sqrMagnitude > 0.0001f)
        {
            step *= multiplier;
            mTransform.position = cameraMovementBounds.ClosestPoint(mTransform.position + step);
            multiplier *= multiplier;
            yield return null;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Tutorial.TutorialInProgress)
        {
            return;
        }

        if (GameController.InBuildMode && GameController.InteractionLock.IsOpen)
        {
            Vector3 position = new Vector3(eventData.position.x, eventData.position.y, 0);

            // Only presses inside screenMiddle count toward a pinch; presses in the edge bands are
            // ignored here.
            if (screenMiddle.Contains(position))
            {
                midScreenPointerEvents.Add(eventData.pointerId, eventData);
            }

            if (midScreenPointerEvents.Count == 2)
            {
                GameController.InteractionLock.TryLock(zoomKey);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (Tutorial.TutorialInProgress)
        {
            return;
        }

        // Lifting any tracked pinch finger drops it from the dictionary and releases the zoom
        // lock, which ends the pinch.
        if (eventData != null && midScreenPointerEvents != null)
        {
            if (midScreenPointerEvents.ContainsKey(eventData.pointerId))
            {
                midScreenPointerEvents.Remove(eventData.pointerId);

                if (GameController.InteractionLock != null)
                {
                    GameController.InteractionLock.Unlock(zoomKey);
                }
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Tutorial.TutorialInProgress)
        {
            return;
        }

        if (GameController.InBuildMode && GameController.InteractionLock.IsOpen)
        {
            // A finger already in a pinch just refreshes its stored event; otherwise, with fewer
            // than two pinch fingers, this pointer claims drag scrolling and becomes the only one
            // OnDrag and OnEndDrag respond to.
            if (GameController.InteractionLock.IsLockedBy(zoomKey) && midScreenPointerEvents.ContainsKey(eventData.pointerId))
            {
                midScreenPointerEvents[eventData.pointerId] = eventData;
            }
            else if (midScreenPointerEvents.Count < 2)
            {
                GameController.InteractionLock.TryLock(dragScrollKey);

                pointerId = eventData.pointerId;
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Tutorial.TutorialInProgress)
        {
            return;
        }

        if (GameController.InBuildMode)
        {
            if (GameController.InteractionLock.IsLockedBy(dragScrollKey) && eventData.pointerId == pointerId)
            {
                // The camera moves opposite to the finger so the ground follows it; the delta is
                // kept for the ease-out after release.
                lastDragDelta = new Vector3(eventData.delta.x * unitsPerPixel, 0, eventData.delta.y * unitsPerPixel) * -1f;
                mTransform.position = cameraMovementBounds.ClosestPoint(mTransform.position + lastDragDelta);
            }
            else if (GameController.InteractionLock.IsLockedBy(zoomKey) && midScreenPointerEvents.ContainsKey(eventData.pointerId))
            {
                midScreenPointerEvents[eventData.pointerId] = eventData;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (Tutorial.TutorialInProgress)
        {
            return;
        }

        if (GameController.InBuildMode && GameController.InteractionLock.IsLockedBy(dragScrollKey) && eventData.pointerId == pointerId)
        {
            GameController.InteractionLock.Unlock(dragScrollKey);
            // The release frame's delta becomes the ease-out's starting step.
            lastDragDelta = new Vector3(eventData.delta.x * unitsPerPixel, 0, eventData.delta.y * unitsPerPixel) * -1f;
            StartCoroutine(EaseOutDragScroll());
        }
    }

    /// <summary>
    /// True when the pointer is in an edge band and the drag direction is within 90 degrees of that
    /// edge's outward direction. A corner yields a diagonal edge direction such as (1,1)/√2.
    /// </summary>
    public static bool IsDraggingTowardsScreenEdge(PointerEventData eventData, Vector3 screenDragDirection)
	{
		Vector3 position = new Vector3(eventData.position.x, eventData.position.y, 0);

        if (PointerIsInScreenEdgeBox(eventData))
        {
            Vector3 edgeDir = Vector3.zero;

            if (instance.screenEdgeUpper.Contains(position))
            {
                edgeDir.y = 1;
            }
            else if (instance.screenEdgeLower.Contains(position))
            {
                edgeDir.y = -1;
            }

            if (instance.screenEdgeRight.Contains(position))
            {
                edgeDir.x = 1;
            }
            else if (instance.screenEdgeLeft.Contains(position))
            {
                edgeDir.x = -1;
            }

            if (edgeDir == Vector3.zero)
            {
                return false;
            }

            edgeDir.Normalize();

            // For unit vectors, the squared difference is 2 - 2cos(angle), so less than 2 means
            // the angle is under 90 degrees; the caller passes a normalized direction.
            return (edgeDir - screenDragDirection).sqrMagnitude < 2;
        }

        return false;
	}

    /// <summary>
    /// A pointer counts as being at an edge when it is outside screenMiddle but inside one of the
    /// four bands; the area under the menu matches none of them.
    /// </summary>
    private static bool PointerIsInScreenEdgeBox(PointerEventData eventData)
    {
        Vector3 position = new Vector3(eventData.position.x, eventData.position.y, 0);

        if (instance.screenMiddle.Contains(position))
        {
            return false;
        }

        if (instance.screenEdgeUpper.Contains(position))
        {
            return true;
        }

        if (instance.screenEdgeLower.Contains(position))
        {
            return true;
        }

        if (instance.screenEdgeLeft.Contains(position))
        {
            return true;
        }

        if (instance.screenEdgeRight.Contains(position))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called with the held part's movement direction on the ground plane; its x and z are remapped
    /// to screen x and y for the edge test, while the XZ form drives the camera in Update.
    /// </summary>
    public static void ScrollAtFixedSpeed(PartMover currentHeldPart, Vector3 direction, PointerEventData eventData)
    {
        instance.fixedSpeedScrollDirectionXZ = direction.normalized;
        instance.fixedSpeedScrollDirectionXY = new Vector3(direction.x, direction.z, 0).normalized;
        instance.currentHeldPart = currentHeldPart;
        
        instance.isInScreenEdgeArea = PointerIsInScreenEdgeBox(eventData);
        instance.scrollAtFixedSpeed = instance.isInScreenEdgeArea ? IsDraggingTowardsScreenEdge(eventData, instance.fixedSpeedScrollDirectionXY) : false;
    }

    public static float GetCurrentZoomFactor()
    {
        return instance.buildModeCamera.orthographicSize / instance.defaultZoom;
    }

    /// <summary>
    /// Zeroing the current speed makes the next edge scroll ramp up from rest.
    /// </summary>
    public static void StopScrollingAtFixedSpeed()
	{
		instance.scrollAtFixedSpeed = false;
		instance.currentHeldPart = null;
        instance.currentFixedScrollSpeed = 0;
    }

	public static GameObject GameObject
	{
		get { return instance.mGameObject; }
	}

	/// <summary>
	/// Screen-pixel regions that exclude the menu on the right: a band one-tenth of the screen
	/// height thick along each edge, and the inner rectangle inside them. For example, a 1080-pixel
	/// height gives 108-pixel bands.
	/// </summary>
	private void SetScreenEdgeBounds()
	{
		float screenW = Screen.width;
		float screenH = Screen.height;
		float sideW = screenH * 0.1f;

		float menuW = BuildGUI.GetMenuPixelWidth();

		screenEdgeLeft  = new Bounds(new Vector3(sideW/2, screenH/2, 0), new Vector3(sideW, screenH, 0));
		screenEdgeRight = new Bounds(new Vector3(screenW - menuW - sideW/2, screenH/2, 0), new Vector3(sideW, screenH, 0));
		screenEdgeUpper = new Bounds(new Vector3((screenW - menuW) / 2, screenH - sideW/2, 0), new Vector3(screenW - menuW, sideW, 0));
        screenEdgeLower = new Bounds(new Vector3((screenW - menuW)/2, sideW/2, 0), new Vector3(screenW - menuW, sideW, 0));
        screenMiddle    = new Bounds(new Vector3((screenW - menuW) / 2, screenH / 2, 0), new Vector3(screenW - menuW - (sideW*2), screenH - (sideW*2), 0));

		draw = true;
	}

    /// <summary>
    /// Limits where the camera centre may go so the view can reach 5% past the grid: grid size
    /// times 1.1, minus the visible width or height at the build camera's zoom, with the width
    /// widened by the menu's world width and the centre shifted right by half of it. The zero y
    /// size pins the camera's height when clamping.
    /// </summary>
    private void SetCameraMovementBounds()
    {
        float pixelsPerUnit = Screen.height / (Camera.main.orthographicSize * 2);
        float menuWidthUnits = BuildGUI.GetMenuPixelWidth() / pixelsPerUnit;

        Vector3 boundsCentre = new Vector3(WorldGrid.Origin.x + menuWidthUnits/2, mTransform.position.y, WorldGrid.Origin.z);
        screenWHRatio = (float)Screen.width / (float)Screen.height;

        float zoomSize = CameraManager.GetCameraMatchingGameState(GameState.BuildMode).orthographicSize;

        Vector3 boundsSize = new Vector3((WorldGrid.WorldSize * 1.1f) - (zoomSize * 2 * screenWHRatio) + menuWidthUnits, 0, (WorldGrid.WorldSize * 1.1f) - (zoomSize * 2));
        cameraMovementBounds = new Bounds(boundsCentre, boundsSize);
    }

    /// <summary>
    /// The point where the camera's view axis meets the grid plane.
    /// </summary>
    public Vector3 GetFocusPoint()
    {
        Ray ray = new Ray(mTransform.position, mTransform.forward);

        float raycastDist;
        WorldGrid.GridPlane.Raycast(ray, out raycastDist);

        return ray.GetPoint(raycastDist);
    }

    public void AdjustCameraFocusPoint(Vector3 newFocusPoint)
    {
        // Backs away from the focus point along the view axis by the stored grid distance, then
        // clamps.
        Vector3 newCameraPosition = cameraMovementBounds.ClosestPoint(newFocusPoint - mTransform.forward * _originalDistanceToWorldGrid);
        newCameraPosition.y = 100; // Preset
        mTransform.position = newCameraPosition; 
    }

    public void ClearMidscreenPointerEvents()
    {
        midScreenPointerEvents.Clear();
    }

    bool draw = false;
	void OnDrawGizmos()
	{
		if(draw && GameController.InBuildMode)
		{
			Gizmos.color = Color.blue;

			float pixelsPerUnit = Screen.height / (Camera.main.orthographicSize * 2);

			DrawWireCube(screenMiddle, pixelsPerUnit);
			Gizmos.DrawWireCube(cameraMovementBounds.center, cameraMovementBounds.size);
		}
	}

	/// <summary>
	/// Maps a screen-pixel box to the ground: screen y becomes world z, and the size is divided by
	/// pixels per unit.
	/// </summary>
	private void DrawWireCube(Bounds box, float ppu)
	{
		Vector3 centre = Camera.main.ScreenToWorldPoint(box.center) - Vector3.up;
		Vector3 size = new Vector3(box.size.x, 1, box.size.y);

		Gizmos.DrawWireCube(centre, size / ppu);
	}

	void OnDestroy()
	{
		// GetPointerMovementDeltaAsUnits checks instance for null; the other static members read
		// it directly.
		instance = null;
	}
}
