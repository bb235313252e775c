/*
 * Drives a Unity camera through four states: World (panning over a grid), Third (framing a
 * selected CameraView), First (looking from that view, rotated by dragging) and EventView (a fixed
 * pose from an EventCameraView). Pointer handlers and public methods such as SetCameraView,
 * SetEventCameraView, ZoomIn and ZoomOut mostly set target fields and the state. FixedUpdate, in
 * play mode only, notices state changes by comparing _currentCameraState with _lastCameraState,
 * runs OnCameraStateChanged, then moves the transform toward _toPosition and _toRotation for the
 * active state. Panning is kept as _cameraOffset plus _cameraMoveLegacy added onto a base
 * position. Awake must run before Init.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraMover : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    #region Fields
    public CameraView CurrentView {
        get {
            return this._currentView;
        }
    }
    public EventCameraView CurrentEventView
    {
        get
        {
            return this._currentEventView;
        }
    }
    public CameraState CurrentCameraState
    {
        get
        {
            return this._currentCameraState;
        }
    }
    public Transform CameraTransform
    {
        get
        {
            return this._cameraTransform;
        }
    }
    public float OriginalDistanceToWorldGrid {
        get {
            return this._originalDistanceToWorldGrid;
        }
    }
    public bool IsZoomedIn
    {
        get
        {
            // True when zoomed on the world grid, or when an enabled current view is in
            // third-person mode.
            return this.isZoomedIn || (this._currentView != null && this._currentView.IsEnabled && this._currentView.IsThirdPersonMode);
        }
    }

    private Transform _cameraTransform;
    private Camera _camera;
    private CameraView _currentView;
    private EventCameraView _currentEventView;

    /// <summary>
    /// Base camera position while zoomed in World; in Third it is rebuilt every step from the view.
    /// </summary>
    private Vector3 zoomTargetPosition;
    /// <summary>
    /// Targets the camera eases toward in FixedUpdate; several paths snap the transform to them
    /// instead.
    /// </summary>
    private Vector3 _toPosition;
    private Quaternion _toRotation;
    private float _toFieldOfView;

    /// <summary>
    /// Pose and field of view captured in Awake; World positions are built relative to this pose.
    /// </summary>
    private Vector3 _originalPosition;
    private Quaternion _originalRotation;
    private float _originalFieldOfView;
    private float _originalDistanceToWorldGrid;

    /// <summary>
    /// Pose saved by SetEventCameraView and restored by EndCurrentEventCameraView.
    /// </summary>
    private Vector3 positionBeforeEventView;
    private Quaternion rotationBeforeEventView;
    private float fovBeforeEventView;

    /// <summary>
    /// Lerp rates multiplied by Time.deltaTime each FixedUpdate; with a 0.02 s step, position
    /// covers 10% and rotation 4% of the remaining gap per step.
    /// </summary>
    private const float _positionInterpolationSpeed = 5f;
    private const float _rotationInterpolationSpeed = 2f;
    private const float zoomedInFOV = 15f;
    private const float zoomedOutFOV = 25f;

    private bool isZoomedIn = false;
    private bool _isCameraGrabbed = false;
    private bool _isSwappedViewMode = false;
    /// <summary>
    /// Extra shift from the last flick in OnEndDrag; it is added to the target as is, so the lerp
    /// makes the camera glide to it.
    /// </summary>
    private Vector3 _cameraMoveLegacy;
    /// <summary>
    /// Accumulated pan on the grid plane, added to the base position.
    /// </summary>
    private Vector3 _cameraOffset;
    private Vector2 _lastInputPoint;

    /// <summary>
    /// Yaw (x) and pitch (y) in degrees from first-person dragging, relative to the helper's
    /// starting rotation.
    /// </summary>
    private Vector2 _firstPersonRotation = Vector2.zero;

    /// <summary>
    /// A change is handled on the next FixedUpdate, when the two differ; SwitchCurrentCameraState
    /// and Reset keep them in step.
    /// </summary>
    private CameraState _currentCameraState;
    private CameraState _lastCameraState;
    #endregion

    void Awake()
    {
        this._cameraTransform = this.transform;
        this._camera = GetComponent<Camera>();

        // Captured before any movement so later World targets and focus calculations can refer
        // back to the starting view.
        this._originalPosition = this._cameraTransform.position;
        this._originalRotation = this._cameraTransform.rotation;
        this._originalFieldOfView = this._camera.fieldOfView;

        this._toPosition = this._originalPosition;
        this._toRotation = this._originalRotation;
        this._toFieldOfView = this._originalFieldOfView;
    }

    void Start()
    {
        if (AudioListenerReference.Instance.audioListener != null)
        {
            // Cached for PlaceAudioListener, which moves it every play-mode step.
            this._audioListenerTrans = AudioListenerReference.Instance.audioListener.transform;
        }
    }

    public void Init()
    {
        // Stores how far the camera's forward ray travels to reach the grid plane; needs
        // _cameraTransform, so it must follow Awake.
        Ray toGridRay = new Ray(this._cameraTransform.position, this._cameraTransform.forward);
        WorldGrid.GridPlane.Raycast(toGridRay, out this._originalDistanceToWorldGrid);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Tutorial.TutorialInProgress)
        {
            return;
        }

        // Ignored while a pan is active or the click ends a drag, so letting go of a pan does not
        // also zoom.
        if (GameController.InPlayMode && !this._isCameraGrabbed && !eventData.dragging)
        {
            if (this._currentCameraState == CameraState.EventView)
            {
                this.EndCurrentEventCameraView();
            }
            else if (this._currentCameraState == CameraState.World)
            {
                if (this.isZoomedIn)
                {
                    this.ZoomOut(eventData);
                }
                else
                {
                    this.ZoomIn(eventData);
                }
            }
            else
            {
                // Reached from Third and First; the reset is handed to CameraManager.
                CameraManager.ResetPlayCameraView();
            }
        }
    }

    /// <summary>
    /// Pointer that began the drag; OnDrag and OnEndDrag ignore every other pointer, so a second
    /// touch cannot move the camera.
    /// </summary>
    private int dragPointerId = 0;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Tutorial.TutorialInProgress)
        {
            return;
        }

        this.dragPointerId = eventData.pointerId;
        switch (this._currentCameraState)
        {
            case CameraState.World:
            case CameraState.Third:
                // Dragging while a vehicle is framed drops the selection back to World. The zeroed
                // offset below is recomputed on the next FixedUpdate by OnCameraStateChanged from
                // the current focus point, so the camera stays where it is.
                if (this._currentCameraState == CameraState.Third && this._currentView != null && this._currentView.Part.IsVehicle)
                {
                    this.zoomTargetPosition = this._originalPosition;
                    this.UnselectPartInThirdPersonView(false);
                    this._lastInputPoint = eventData.position;
                    this._isCameraGrabbed = true;
                    this._cameraOffset = Vector3.zero;
                    this._cameraMoveLegacy = Vector3.zero;
                    this._toPosition = new Vector3(this._cameraTransform.position.x, this._toPosition.y, this._cameraTransform.position.z);
                }
                else
                {
                    this._lastInputPoint = eventData.position;
                    this._isCameraGrabbed = true;
                    // Folds any pending flick into the offset so the new drag starts from where
                    // the camera was heading, not from before the flick.
                    this._cameraOffset += this._cameraMoveLegacy;
                    this._cameraMoveLegacy = Vector3.zero;
                    // Keeps the target height but takes the current x and z, so the pan starts
                    // from the camera's actual spot rather than an unreached target.
                    this._toPosition = new Vector3(this._cameraTransform.position.x, this._toPosition.y, this._cameraTransform.position.z);
                }
            break;
            case CameraState.First:
                // The drag is only grabbed when the view allows it; otherwise OnDrag and OnEndDrag
                // ignore it.
                if (this._currentView.firstPersonAllowPanning)
                {
                    this._lastInputPoint = eventData.position;
                    this._isCameraGrabbed = true;
                    this._cameraMoveLegacy = Vector3.zero;
                }
            break;
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (this._isCameraGrabbed && eventData.pointerId == this.dragPointerId)
        {
            switch (this._currentCameraState)
            {
                case CameraState.World:
                case CameraState.Third:
                    this._cameraOffset += this.DetermineGridOffsetFromDragInput(eventData);
                    this._lastInputPoint = eventData.position;
                    break;
                case CameraState.First:
                    // 0.25 degrees per pixel, with pitch clamped to ±30. Example: a delta of (40,
                    // -8) adds 10 to yaw and -2 to pitch; the helper gets Euler angles (-2, -10,
                    // 0), with yaw negated.
                    this._firstPersonRotation.x += eventData.delta.x * 0.25f;
                    this._firstPersonRotation.y += eventData.delta.y * 0.25f;
                    this._firstPersonRotation.y = Mathf.Clamp(this._firstPersonRotation.y, -30, 30);
                    this._currentView.FirstPersonHelper.localEulerAngles = new Vector3(this._firstPersonRotation.y, -this._firstPersonRotation.x, 0);
                    break;
            }
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (this._isCameraGrabbed && eventData.pointerId == this.dragPointerId)
        {
            this._isCameraGrabbed = false;
            switch (this._currentCameraState)
            {
                case CameraState.World:
                case CameraState.Third:
                    // Uses only the last frame's pointer delta. A squared length of 2 or less,
                    // e.g. (1, 1), counts as a stop and clears the flick.
                    float dragDelta = eventData.delta.sqrMagnitude;
                    if (dragDelta > 2f)
                    {
                        // The grid offset is scaled by the squared delta clamped to 4, times 2.
                        // Example: a delta of (3, 0) gives 9, clamped to 4, so the offset is
                        // multiplied by 8.
                        this._cameraMoveLegacy += this.DetermineGridOffsetFromDragInput(eventData) * Mathf.Clamp(eventData.delta.sqrMagnitude, 0, 4) * 2;
                    }
                    else
                    {
                        this._cameraMoveLegacy = Vector3.zero;
                    }
                    break;
                case CameraState.First:
                    break;
            }
        }
    }

    /// <summary>
    /// Compares only the z axis of target and transform. Example: target z 10 and current z 9.95
    /// give 0.05, which is not zooming at the 0.1 threshold but is at the high-precision 0.00001
    /// one.
    /// </summary>
    public bool IsZooming(bool highPrecision = false)
    {
        float distZ = this._toPosition.z - this._cameraTransform.position.z;
        distZ = distZ > 0 ? distZ : (distZ * -1);
        if (highPrecision)
        {
            return distZ > 0.00001f;
        }
        else
        {
            return distZ > 0.1f;
        }
    }

    /// <summary>
    /// Projects the previous and current pointer positions onto the grid plane and returns previous
    /// minus current. The camera moves against the pointer, so the grabbed grid spot follows the
    /// finger. Zeroing y keeps the camera height fixed.
    /// </summary>
    private Vector3 DetermineGridOffsetFromDragInput(PointerEventData eventData)
    {
        Vector3 worldPositionRayOnGrid = WorldGrid.GetWorldPositionOnGridPlane(this._camera, this._lastInputPoint);
        Vector3 worldPositionRay2OnGrid = WorldGrid.GetWorldPositionOnGridPlane(this._camera, eventData.position);
        Vector3 offset = this.DetermineOffset(worldPositionRayOnGrid, worldPositionRay2OnGrid);
        offset.y = 0;
        return offset;
    }

    public Ray GetFirstPersonTouchRay( Vector3 screenPosition )
    {
        return this._camera.ScreenPointToRay( screenPosition );
    }

    /// <summary>
    /// Equals from minus to, rebuilt as direction times length. Example: from (3,0,4), to (0,0,0)
    /// gives (0.6,0,0.8) * 5 = (3,0,4).
    /// </summary>
    private Vector3 DetermineOffset(Vector3 from, Vector3 to)
    {
        Vector3 normalizedDirectionBetweenPlayerAndHit = Vector3.Normalize(from - to);
        float distanceBetweenPlayerAndHit = Vector3.Distance(from, to);
        return normalizedDirectionBetweenPlayerAndHit * distanceBetweenPlayerAndHit;
    }

    /// <summary>
    /// Centers the unzoomed World view on newFocusPoint at once, with no easing.
    /// </summary>
    public void AdjustCameraFocusPoint(Vector3 newFocusPoint)
    {
        this.isZoomedIn = false;

        this._toFieldOfView = this._originalFieldOfView;
        // The transform is moved to the original pose first because GetCurrentFocusPointOnGrid
        // reads the live position; this measures the original view's focus point.
        this._cameraTransform.position = this._originalPosition;
        this._cameraTransform.rotation = this._originalRotation;

        Vector3 currentFocusPoint = this.GetCurrentFocusPointOnGrid();

        this._cameraOffset = this.DetermineOffset(newFocusPoint, currentFocusPoint);
        this._cameraMoveLegacy = Vector3.zero;

        this._cameraTransform.position = this._originalPosition + this._cameraOffset + this._cameraMoveLegacy;
        // Matching the targets to the new pose keeps FixedUpdate from easing the camera back.
        this._toPosition = this._cameraTransform.position;
        this._toRotation = this._originalRotation;
    }

    private void FixedUpdate()
    {
        if (GameController.CurrentGameState == GameState.PlayMode)
        {
            if (this._currentCameraState != this._lastCameraState)
            {
                // Must run before the state logic so field of view, offsets and visibility are set
                // for the new state on the same step.
                this.OnCameraStateChanged();
            }

            /*****************/
            /* Special Logic */
            /*****************/
            switch (this._currentCameraState)
            {
                case CameraState.World:
                    this._toRotation = this._originalRotation;

                    if (this.isZoomedIn)
                    {
                        // The target is rebuilt from base plus offsets every step, so pans persist
                        // only through _cameraOffset and _cameraMoveLegacy.
                        this._toPosition = this.zoomTargetPosition + this._cameraOffset + this._cameraMoveLegacy;
                    }
                    else
                    {
                        this._toPosition = this._originalPosition + this._cameraOffset + this._cameraMoveLegacy;
                    }

                    if (this._isCameraGrabbed)
                    {
                        // While grabbed, the camera snaps to the target so it tracks the pointer
                        // without lag.
                        this._cameraTransform.position = this._toPosition;
                    }
                    else
                    {
                        if (this._currentCameraState == CameraState.World)
                        {
                            // Only the eased path is bounded to the grid; corrections go into
                            // _cameraOffset so they persist.
                            this.MakeSureCameraStaysOnWorldGrid();
                        }
                        this._cameraTransform.rotation = Quaternion.Lerp(this._cameraTransform.rotation, this._toRotation, Time.deltaTime * _rotationInterpolationSpeed);
                        this._cameraTransform.position = Vector3.Lerp(this._cameraTransform.position, this._toPosition, Time.deltaTime * _positionInterpolationSpeed);
                    }
                    break;
                case CameraState.Third:
                    this._toRotation = this._originalRotation;
                    // Asks the view for a camera spot along the original viewing direction, so the
                    // angle matches World mode.
                    this.zoomTargetPosition = this._currentView.GetThirdPersonCameraPosition(this._originalRotation * Vector3.forward);
                    this._toPosition = this.zoomTargetPosition;

                    if (this._currentView.thirdPersonAllowPanning)
                    {
                        this._toPosition += this._cameraOffset + this._cameraMoveLegacy;
                    }

                    // Set by ToggleFirstAndThirdPersonView; the first Third step after a swap
                    // snaps the pose and clears the flag. It is cleared only here and in Reset.
                    if (this._isSwappedViewMode)
                    {
                        this._cameraTransform.rotation = this._toRotation;
                        this._cameraTransform.position = this._toPosition;
                        this._isSwappedViewMode = false;
                    }
                    else if (this._isCameraGrabbed && this._currentView.thirdPersonAllowPanning)
                    {
                        this._cameraTransform.position = this._toPosition;
                    }
                    else
                    {
                        this._cameraTransform.rotation = Quaternion.Lerp(this._cameraTransform.rotation, this._toRotation, Time.deltaTime * _rotationInterpolationSpeed);
                        this._cameraTransform.position = Vector3.Lerp(this._cameraTransform.position, this._toPosition, Time.deltaTime * _positionInterpolationSpeed);
                    }
                    break;
                case CameraState.First:
                    this._cameraTransform.position = this._currentView.GetFirstPersonCameraPosition();
                    // Position is fixed to the view each step; rotation slerps toward the
                    // drag-driven helper at 17 × deltaTime.
                    this._cameraTransform.rotation = Quaternion.Slerp(this._cameraTransform.rotation, this._currentView.FirstPersonHelper.rotation, Time.deltaTime * 17f);
                    break;
                case CameraState.EventView:
                    this._cameraTransform.position = this._currentEventView.GetCameraPosition();
                    this._cameraTransform.rotation = this._currentEventView.GetCameraRotation();
                    break;
            }

            this.PlaceAudioListener();

            if (!Tutorial.TutorialInProgress)
            {
                // Skipped during the tutorial so tutorial steps are not undone when the framed
                // part leaves focus.
                this.UnselectPartInThirdPersonViewThatIsNotInFocusButRetainZoom();
            }

            // Recorded last, so OnCameraStateChanged runs once per change.
            this._lastCameraState = this._currentCameraState;
        }
    }

    Transform _audioListenerTrans;
    private void PlaceAudioListener()
    {
        switch (this._currentCameraState)
        {
            case CameraState.World:
            case CameraState.Third:
                // In World and Third the listener sits 5 units above the grid point the camera
                // looks at, not at the camera itself.
                this._audioListenerTrans.position = this.GetCurrentFocusPointOnGrid() + Vector3.up * 5f;
                break;
            case CameraState.First:
                this._audioListenerTrans.position = this._cameraTransform.position + Vector3.up * 2f;
                break;
            case CameraState.EventView:
                this._audioListenerTrans.position = this._cameraTransform.position;
                break;
        }
    }

    private void OnCameraStateChanged()
    {
        if (this._currentCameraState != this._lastCameraState)
        {
            switch (this._currentCameraState)
            {
                case CameraState.World:
                    this._toFieldOfView = this._originalFieldOfView;
                    Vector3 currentFocusPoint = this.GetCurrentFocusPointOnGrid();
                    // The offset from the original view's focus point to the current one;
                    // _originalPosition plus this offset looks at the same grid spot, so entering
                    // World keeps the view centered.
                    Vector3 newFocusPoint = this.GetFocusPointOnGrid(this._originalPosition, this._originalRotation);
                    this._cameraOffset = this.DetermineOffset(currentFocusPoint, newFocusPoint);
                    this._cameraMoveLegacy = Vector3.zero;
                    this.SetVehicleVisible(true);
                    break;
                case CameraState.Third:
                    this._toFieldOfView = this._originalFieldOfView;
                    this._cameraMoveLegacy = Vector3.zero;
                    this._cameraOffset = Vector3.zero;
                    this.SetVehicleVisible(true);
                    break;
                case CameraState.First:
                    this._toFieldOfView = this._currentView.firstPersonFieldOfView;
                    // The camera takes the view's first-person rotation. The helper is aligned to
                    // it and drag angles are reset, so later drags rotate relative to it.
                    this._cameraTransform.rotation = this._currentView.GetFirstPersonRotation();

                    this._firstPersonRotation = Vector2.zero;
                    this._currentView.FirstPersonHelper.rotation = this._cameraTransform.rotation;
                    // The view's part is hidden while the camera sits at its first-person spot,
                    // and shown again on entering World or Third.
                    this.SetVehicleVisible(false);
                    break;
                case CameraState.EventView:
                    this._toFieldOfView = this._currentEventView.FOV;

                    this._cameraTransform.position = this._currentEventView.GetCameraPosition();
                    this._cameraTransform.rotation = this._currentEventView.GetCameraRotation();
                    break;
            }
            // Field of view is applied at once on state change rather than eased.
            this._camera.fieldOfView = this._toFieldOfView;
            // Fog is set for first-person distance only in First.
            FogHandler.Instance.SetFogDistance(this._currentCameraState == CameraState.First);
        }
    }

    public void ZoomIn(PointerEventData eventData)
    {
        Vector3 currentWorldPoint = WorldGrid.GetWorldPositionOnGridPlane(this._camera, eventData.position);
        // Places the zoom target back along the original viewing direction by zoomedInDistance
        // from the grid point under the pointer. Example: forward (0,-0.6,0.8), distance 20, point
        // (10,0,10) gives (10,12,-6). Offsets are cleared so the World target equals this point.
        this.zoomTargetPosition = currentWorldPoint - (this._originalRotation * Vector3.forward * CameraManager.Instance.zoomedInDistance);
        this._toFieldOfView = zoomedInFOV;
        this._cameraOffset = Vector3.zero;
        this._cameraMoveLegacy = Vector3.zero;
        this.isZoomedIn = true;
    }
    public void ZoomIn(Vector3 worldPos)
    {
        // Same as the pointer overload but from a given world point instead of a pointer ray.
        Vector3 currentWorldPoint = this._originalRotation * Vector3.forward * CameraManager.Instance.zoomedInDistance;
        this.zoomTargetPosition = worldPos - currentWorldPoint;
        this._toFieldOfView = zoomedInFOV;
        this._cameraOffset = Vector3.zero;
        this._cameraMoveLegacy = Vector3.zero;
        this.isZoomedIn = true;
    }

    public void ZoomOut(PointerEventData eventData)
    {
        // The offset maps the original view onto the current focus point, so zooming out stays
        // centered on what the zoomed view was showing.
        Vector3 currentFocusPoint = this.GetCurrentFocusPointOnGrid();
        Vector3 newFocusPoint = this.GetFocusPointOnGrid(this._originalPosition, this._originalRotation);
        this._toFieldOfView = zoomedOutFOV;
        this._cameraOffset = this.DetermineOffset(currentFocusPoint, newFocusPoint);
        this._cameraMoveLegacy = Vector3.zero;
        this.isZoomedIn = false;
    }

    private void MakeSureCameraStaysOnWorldGrid()
    {
        // Casts from the target, not the current position, along the current forward, so bounds
        // are checked where the camera is heading.
        Ray toGridRay = new Ray(this._toPosition, this._cameraTransform.forward);
        float entryPoint;
        WorldGrid.GridPlane.Raycast(toGridRay, out entryPoint);
        Vector3 hitPoint = toGridRay.GetPoint(entryPoint);

        if (!WorldGrid.IsPositionWithinBounds(hitPoint))
        {
            // Example: a hit at x = 105 clamped to x = 100 adds (-5, 0, 0) to both offset and
            // target, pulling the view back inside.
            Vector3 point = WorldGrid.GetPositionWithinWorldBounds(hitPoint);
            Vector3 normalizedDirectionBetweenPlayerAndHit = Vector3.Normalize(point - hitPoint);
            float distanceBetweenPlayerAndHit = Vector3.Distance(hitPoint, point);
            Vector3 normalizedWithDist = normalizedDirectionBetweenPlayerAndHit * distanceBetweenPlayerAndHit;
            this._cameraOffset += normalizedWithDist;
            this._toPosition += normalizedWithDist;
        }
    }

    public Vector3 GetCurrentFocusPointOnGrid()
    {
        // Uses the original rotation rather than the current one, so the focus point matches how
        // World targets are built, even while the camera is still rotating.
        Ray toGridRay = new Ray(this._cameraTransform.position, this._originalRotation * Vector3.forward);
        float entryPoint;
        WorldGrid.GridPlane.Raycast(toGridRay, out entryPoint);
        return toGridRay.GetPoint(entryPoint);
    }

    public Vector3 GetFocusPointOnGrid(Vector3 position, Quaternion rotation)
    {
        Ray toGridRay = new Ray(position, rotation * Vector3.forward);
        float entryPoint;
        WorldGrid.GridPlane.Raycast(toGridRay, out entryPoint);
        return toGridRay.GetPoint(entryPoint);
    }

    /// <summary>
    /// Only First and Third swap; other states are left unchanged. The flag makes the Third entry
    /// snap instead of glide.
    /// </summary>
    public void ToggleFirstAndThirdPersonView()
    {
        if (this._currentCameraState == CameraState.First)
        {
            this._isSwappedViewMode = true;
            this.SwitchCurrentCameraState(CameraState.Third);
        }
        else if (this._currentCameraState == CameraState.Third)
        {
            this._isSwappedViewMode = true;
            this.SwitchCurrentCameraState(CameraState.First);
        }
    }

    private void SwitchCurrentCameraState(CameraState newState)
    {
        if (this._currentCameraState != newState)
        {
            // Storing the old state in _lastCameraState lets FixedUpdate detect the change and run
            // OnCameraStateChanged.
            this._lastCameraState = this._currentCameraState;
            this._currentCameraState = newState;

            GameEventManager.ThrowSwitchedPlayCameraStateEvent(this._lastCameraState, newState);
        }
        else
        {
            // Re-entering the same state does not count as a change; it clears the pan instead.
            // For example, switching from one part's view to another while in Third starts
            // unpanned.
            this._cameraMoveLegacy = Vector3.zero;
            this._cameraOffset = Vector3.zero;
        }
    }

    public void SetCameraView(CameraView targetView, bool activateHUD = true)
    {
        // View changes are refused in First and when the target is already current.
        bool blockChange = this._currentCameraState == CameraState.First;
        if (!blockChange && this._currentView != targetView)
        {
            // The event receives the new and old views before any field changes.
            GameEventManager.ThrowSetNewCameraViewEvent(targetView, this._currentView);

            this.isZoomedIn = false;

            if (this._currentView != null)
            {
                this._currentView.DeactivateHUD();
            }
            if (this._currentEventView != null)
            {
                this._currentEventView = null;
            }

            this._currentView = targetView;
            if (this._currentView == null)
            {
                // A null view returns to World; a non-null one enters Third, optionally showing
                // its HUD.
                this.SwitchCurrentCameraState(CameraState.World);
            }
            else
            {
                if (activateHUD)
                {
                    this._currentView.ActivateHUD();
                }

                this.SwitchCurrentCameraState(CameraState.Third);
            }
        }
    }

    public void UnselectPartInThirdPersonViewThatIsNotInFocusButRetainZoom()
    {
        // Called each play-mode step. When a pannable third-person view's part is out of focus,
        // the camera drops to World but keeps the zoom flag.
        if (this._currentCameraState == CameraState.Third && this._currentView.thirdPersonAllowPanning)
        {
            if ( !this._currentView.Part.IsInFocus )
            {
                this.UnselectPartInThirdPersonView(true);
            }
        }
    }

    private void UnselectPartInThirdPersonView(bool retainZoom)
    {
        if (this._currentCameraState == CameraState.Third)
        {
            // Passing null as the new view marks the selection as cleared.
            GameEventManager.ThrowSetNewCameraViewEvent(null, this._currentView);

            // With retainZoom true, World keeps using zoomTargetPosition, which Third kept
            // updating, as its base.
            this.isZoomedIn = retainZoom;

            if (this._currentView != null)
            {
                this._currentView.DeactivateHUD();
            }
            this._currentView = null;
            if (this._currentEventView != null)
            {
                this._currentEventView = null;
            }

            this.SwitchCurrentCameraState(CameraState.World);
        }
    }

    public bool SetEventCameraView(EventCameraView targetEventView)
    {
        bool blockChange = this._currentCameraState == CameraState.First;
        // Accepted only outside First, with a current view that owns the event view. The result
        // tells the caller whether it was accepted.
        if (!blockChange && targetEventView != null && this._currentView != null && this._currentView.HasEventView(targetEventView))
        {
            // The pose is saved before the switch; OnCameraStateChanged snaps the camera to the
            // event pose on the next step.
            this.positionBeforeEventView = this._cameraTransform.position;
            this.rotationBeforeEventView = this._cameraTransform.rotation;
            this.fovBeforeEventView = this._camera.fieldOfView;

            this._currentEventView = targetEventView;
            this._currentView.DeactivateHUD();
            this.SwitchCurrentCameraState(CameraState.EventView);
            return true;
        }
        return false;
    }

    public void EndCurrentEventCameraView()
    {
        if (this._currentEventView != null)
        {
            // The saved pose is restored first, so clearing the view enters World from it; the
            // World change then centers on that pose's focus point.
            this._cameraTransform.position = this.positionBeforeEventView;
            this._cameraTransform.rotation = this.rotationBeforeEventView;
            this._camera.fieldOfView = this.fovBeforeEventView;

            this._currentEventView = null;

            this.SetCameraView(null, true);
        }
    }

    public void DeactivateCamera()
    {
        // Reset runs before disabling, so the camera is in World with targets applied when
        // reactivated.
        this.Reset();
        this.gameObject.SetActive(false);
    }

    public void ActivateCamera()
    {
        // Reactivation starts from the original field of view.
        this._toFieldOfView = this._originalFieldOfView;
        this._camera.fieldOfView = this._toFieldOfView;
        this.gameObject.SetActive(true);
    }

    public void Reset()
    {
        if (this._currentView != null)
        {
            // In First the HUD is removed instantly; in other states the part is only made visible
            // again.
            if (this._currentCameraState == CameraState.First)
            {
                this._currentView.InstantDeactivateHUD();
            }
            this._currentView.Part.SetVisible(true);
            this._currentView = null;
        }

        this._currentEventView = null;
        this._isCameraGrabbed = false;
        this._isSwappedViewMode = false;

        // Both states are set to World, so the next FixedUpdate sees no change and skips
        // OnCameraStateChanged.
        this._currentCameraState = CameraState.World;
        this._lastCameraState = CameraState.World;

        this._toFieldOfView = this._originalFieldOfView;
        this._camera.fieldOfView = this._toFieldOfView;
        // Snaps to the current targets, not to the original pose.
        this._cameraTransform.rotation = this._toRotation;
        this._cameraTransform.position = this._toPosition;
        this._firstPersonRotation = Vector2.zero;
    }

    public void ResetCameraView()
    {
        // An event view is ended so its saved pose is restored; otherwise the view is just
        // cleared.
        if (this._currentEventView != null)
        {
            this.EndCurrentEventCameraView();
        }
        else
        {
            this.SetCameraView(null, true);
        }
    }

    private void SetVehicleVisible(bool isVisible)
    {
        if (this._currentView != null && this._currentView.Part != null)
        {
            this._currentView.Part.SetVisible(isVisible);
        }
    }


    /// <summary>
    /// The part most recently selected from World; it ignores further World clicks until its lock
    /// expires.
    /// </summary>
    private Part lastLockedPart;

    private IEnumerator SetTimeLockOnPart(Part partToBeLockedForInteraction)
    {
        Part partHistory = partToBeLockedForInteraction;
        this.lastLockedPart = partToBeLockedForInteraction;
        // A lock lasts 0.7337 s. A newer lock replaces the field, and an older coroutine only
        // clears it if its own part is still stored. Example: A at 0 s, B at 0.5 s; A's timer sees
        // B and leaves it, and B's clears at about 1.24 s.
        yield return new WaitForSeconds(0.7337f);
        if (this.lastLockedPart == partHistory)
        {
            this.lastLockedPart = null;
        }
    }

    public void OnClickedPartWithCameraView(Part part)
    {
        switch (this._currentCameraState)
        {
            case CameraState.World:
                // A repeat click on the part just selected is ignored while locked, so one tap
                // cannot select a part and then act on it again.
                if (this.lastLockedPart == null || this.lastLockedPart != part)
                {
                    StartCoroutine(this.SetTimeLockOnPart(part));
                    this.SetCameraView(part.CameraView, true);
                }
                break;
            case CameraState.Third:
                // Clicking the framed part again returns to the previous camera; another part
                // switches to its view.
                if (this._currentView == part.CameraView)
                {
                    this.ResetCameraView();
                }
                else
                {
                    this.SetCameraView(part.CameraView, true);
                }
                break;
            // Part clicks are ignored in First.
            case CameraState.First:
                break;
            case CameraState.EventView:
                this.ResetCameraView();
                break;
        }
    }
}
