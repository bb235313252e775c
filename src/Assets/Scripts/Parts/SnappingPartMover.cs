/*
 * Moves a part in build mode by snapping its snap points onto nearby snap points of other parts,
 * falling back to the world grid or the world bounds when no partner is close. While the part is
 * dragged, OnMove scores candidate pairs and highlights the best one, keeping it in
 * currentSnapPoint and matchingSnapPoint. On release, OnDrop rotates and moves the part so that
 * pair faces head-on, then registers the connection. Rotate, Flip and Step reuse the same drop
 * path. Flip replaces the part with a mirrored copy and hands over the snap pair and the rotation
 * and flip counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;




public class SnappingPartMover : PartMover {
    public bool rotateAroundGridReference;
    public bool rotateAroundTransform;

    /// <summary>
    /// The other part's snap point chosen as the target while dragging, or null when no candidate
    /// is in range.
    /// </summary>
    protected SnapPoint currentSnapPoint;
    protected SnapPoint matchingSnapPoint; // my snap point that may connect to current snap point

    /// <summary>
    /// When set, the next TryFlip moves the connection to the part's next snap point through Step
    /// instead of mirroring. Flip sets it, and pickup and Step clear it.
    /// </summary>
    protected bool stepSnapPointOnFlip;
    /// <summary>
    /// Set once a full cycle of rotation clicks is done, so the next Rotate mirrors the part
    /// instead of turning it further.
    /// </summary>
    protected bool flipOnRotate;
    /// <summary>
    /// Counts rotation clicks and wraps to 0 at part.nrofClicksToRotate360. It only advances for
    /// parts with flipAfter360Rotation.
    /// </summary>
    protected int nrofRotations;

    #region
    
    /// <summary>
    /// Initialize the SnappingPartMover
    /// </summary>
    public override void Init(Part initializer) {
        base.Init(initializer);
        // Snapping parts can be moved only while building; in play and garage modes they stay
        // fixed.
        movableInBuildMode = true;
        movableInPlayMode = false;
        movableInTrainGarageMode = false;
    }

    #endregion

    #region data

    public override void ApplyStateData(PartStateData partStateData, LevelData levelData) {
        base.ApplyStateData(partStateData, levelData);

        // After the saved position is restored, any snap point that now sits on a matching partner
        // is reconnected.
        TrySnapAllPoints();
    }

    #endregion


    #region move-events

    /// <summary>
    /// Called when the Part is picked up (mouse down over Part)
    /// </summary>
    public override void OnPickUp(PointerEventData eventData) {
        if (GameController.InBuildMode && part.HasSnapPoints) {
            // Picking up cancels any pending step or flip-on-rotate and detaches every snap point,
            // so the part moves free of its old joints.
            stepSnapPointOnFlip = false;
            flipOnRotate = false;

            for (int i = 0; i < part.snapPoints.Length; i++) {
                SnapPointManager.BreakConnectionsTo(part.snapPoints[i]);
                part.snapPoints[i].Invert(false);
            }
        }
    }

    /// <summary>
    /// Called sporadically when the mouse or touch is moved
    /// </summary>
    public override void OnMove(PointerEventData eventData) {
        if (part.HasSnapPoints) {
            SnapPoint otherSnapPoint;
            // The best pair is recomputed on every move. The return value is not needed because
            // the outputs are null when nothing matches.
            GetBestSnapPointMatch(out matchingSnapPoint, out otherSnapPoint, eventData);

            // The highlight and the ghost change only when the target changes, so further moves
            // over the same partner do no extra work.
            if (otherSnapPoint != currentSnapPoint) {
                if (currentSnapPoint != null) {
                    currentSnapPoint.Highlight(false);

                    if (part.Ghost != null) {
                        part.Ghost.HideGhostTrack();
                    }
                }

                currentSnapPoint = otherSnapPoint;
                if (currentSnapPoint != null) {
                    currentSnapPoint.Highlight(true);
                    if (part.Ghost != null) {
                        // The ghost gets the new target plus the index of this part's snap point
                        // that would connect, or -1 if matchingSnapPoint is not one of them.
                        part.Ghost.SnapGhostTrack(otherSnapPoint, GetIndexOfMatchingSnapPoint());
                    }
                }
            }

            if (part.Ghost != null && part.Ghost.IsShowingGhost()) {
                // hide forbiddenActionVisualizer because we have a ghost to show
                ForbiddenActionVisualizer.Show(false);
            }
        }
    }

    /// <summary>
    /// Called when the Part is released (mouse up)
    /// </summary>
    public override void OnDrop(PointerEventData eventData) {
        // A normal drop respects world bounds; Step and Flip call the private overload with
        // ignoreBounds true.
        OnDrop(eventData, false);
    }

    private void OnDrop(PointerEventData eventData, bool ignoreBounds) {
        if (GameController.InBuildMode) {
            SnapPointManager.RemoveAllHighlights();
        }

        // An invalid ghost placement cancels the drop: the part goes back to its pickup state and
        // no connection is made.
        if (part.Ghost != null && part.Ghost.IsShowingGhost() && !Part.Ghost.IsPositionValid()) {
            part.Ghost.RemoveGhostTrack();
            TryReturnToPickupState();
            return;
        }

        // Snap turns and moves the part onto the chosen target before the connection is recorded.
        if (part.HasSnapPoints && currentSnapPoint != null) {
            // Part has snappoints and is being connected
            Snap(matchingSnapPoint, currentSnapPoint);
            SnapPointManager.RegisterConnection(matchingSnapPoint, currentSnapPoint);
        }

        // A part that was just snapped keeps the position Snap gave it. Without a target, a grid
        // part shifts by the gap between its grid reference and the closest grid point: a
        // reference at (2.3,0,4.8) with closest point (2,0,5) moves the whole part by
        // (-0.3,0,0.2).
        if (part.SnapsToGrid && currentSnapPoint == null) {
            Vector3 pos = WorldGrid.GetClosestGridPosition(part.gridReferenceTransform.position, ignoreBounds, part.gridScale, 0f);

            if (!ignoreBounds) {
                pos = part.CollisionDetector.GetPlacementPositionWithinWorldBounds(pos);
            }

            // move mapObject with same amount as grid object
            Vector3 move = pos - part.gridReferenceTransform.position;
            mTransform.position += move;
        } else if (!part.SnapsToGrid) {
            // Part is unconnected to snappoints, snap to grid or move back inside boundaries
            mTransform.position = WorldGrid.GetPositionWithinBounds(mTransform.position, false);
        }

        // Any other snap point that now lines up with a neighbour is connected too, so one drop
        // can join several joints.
        if (part.HasSnapPoints) {
            TrySnapAllPoints();
        }

        if (part.Ghost != null) {
            part.Ghost.RemoveGhostTrack();
        }

        if (Tutorial.TutorialInProgress) {
            // The tutorial is told whether every snap point of the part ended up connected.
            TutorialEventManager.ThrowPlacedTrackEvent(part.GetNrofSnappedPoints() == part.snapPoints.Length);
        }
    }

    /// <summary>
    /// Follows OnDrop but skips highlights, the ghost and bounds clamping. It uses the grid
    /// position worked out before the rotation instead of the closest grid point.
    /// </summary>
    private void DropAfterRotate(Vector3 gridPos) {
        if (part.HasSnapPoints && currentSnapPoint != null) {
            // Part has snappoints and is being connected
            Snap(matchingSnapPoint, currentSnapPoint);
            SnapPointManager.RegisterConnection(matchingSnapPoint, currentSnapPoint);
        }

        if (part.SnapsToGrid && currentSnapPoint == null) {
            // grid pos
            Vector3 move = gridPos - part.gridReferenceTransform.position;
            mTransform.position += move;
        } else if (!part.SnapsToGrid) {
            // Part is unconnected to snappoints, snap to grid or move back inside boundaries
            mTransform.position = WorldGrid.GetPositionWithinBounds(mTransform.position, false);
        }

        if (part.HasSnapPoints) {
            TrySnapAllPoints();
        }

        if (Tutorial.TutorialInProgress) {
            TutorialEventManager.ThrowPlacedTrackEvent(part.GetNrofSnappedPoints() == part.snapPoints.Length);
        }
    }

    #endregion

    public override void OnMovedCamera(Vector3 deltaPosition) {
        base.OnMovedCamera(deltaPosition);
        // Moving the camera shifts the held part against the world, so the target is chosen again.
        // With no pointer data, the finger-based fallback is skipped.
        OnMove(null);
    }


    #region snapping

    /// <summary>
    /// Turns the part by its rotation steps until the two forward vectors point opposite ways (dot
    /// product -1), then translates it so the snap point positions coincide. The turning stops
    /// after twelve steps with an error logged.
    /// </summary>
    public void Snap(SnapPoint mySnapPoint, SnapPoint otherSnapPoint) {
        // rotate until dot product w fwd equals -1
        float dot = Vector3.Dot(mySnapPoint.Fwd, otherSnapPoint.Fwd);

        int loopCount = 0;
        while (!Mathf.Approximately(dot, -1)) {
            mTransform.Rotate(Vector3.up, part.rotationSteps[rotationStepIndex]);
            rotationStepIndex = GetNextRotationStepIndex(rotationStepIndex);
            dot = Vector3.Dot(mySnapPoint.Fwd, otherSnapPoint.Fwd);

            // security for endless loops
            if (loopCount > 10) {
                Debug.LogError("ENDLESS LOOP WARNING: SnappingPartMover.Snap() " + part.gameObject.name);
                break;
            }
            loopCount++;
        }

        // now move so that points match position
        mTransform.position = otherSnapPoint.Position;

        // Placing the transform on the target and then subtracting my snap point's offset lands my
        // snap point on the target. For example, with the target at (5,0,0) and my point 1 unit
        // ahead along x, the transform ends at (4,0,0).
        Vector3 move = mySnapPoint.Position - mTransform.position;
        mTransform.position -= move;

        mySnapPoint.MatchEndToPoint(otherSnapPoint);
    }

    /// <summary>
    /// Connects each still-free snap point to a partner of the same type within half the snapping
    /// range, but only if it already faces that partner head-on; it never rotates the part.
    /// </summary>
    private void TrySnapAllPoints() {
        for (int i = 0; i < part.snapPoints.Length; i++) {
            if (part.snapPoints[i].ConnectedSnapPoint == null) {
                SnapPoint snap = SnapPointManager.GetSnapPointInRangeOf(part.snapPoints[i], WorldGrid.SnappingRange * 0.5f);
                if (snap != null && snap.snapPointType == part.snapPoints[i].snapPointType) {
                    float dot = Vector3.Dot(part.snapPoints[i].Fwd, snap.Fwd);
                    if (Mathf.Approximately(dot, -1)) {
                        SnapPointManager.RegisterConnection(part.snapPoints[i], snap);
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Collects candidate pairs in two passes. The first looks for partners near each of the part's
    /// snap points. The second runs only if the first found none and pointer data exists, and looks
    /// near the finger. Returns true and fills both outputs from the best-scored pair; otherwise
    /// both stay null.
    /// </summary>
    public bool GetBestSnapPointMatch(out SnapPoint mySnapPoint, out SnapPoint otherSnapPoint, PointerEventData eventData) {
        // Normalised here so CreateMatch can compare it with unit direction vectors.
        dragDirection.Normalize();
        mySnapPoint = null;
        otherSnapPoint = null;

        // build list of all matching snap points
        List<SnapPointMatch> matchList = new List<SnapPointMatch>();

        // PART/SLOT MATCHES
        for (int i = 0; i < part.snapPoints.Length; i++) {
            SnapPoint snap = SnapPointManager.GetSnapPointInRangeOf(part.snapPoints[i], WorldGrid.SnappingRange);
            if (snap != null) {
                // A same-type partner counts only if some rotation step can turn this snap point
                // to face it. Otherwise every snap point of the part that has the partner's type
                // is tested against it.
                if (snap.snapPointType == part.snapPoints[i].snapPointType) {
                    if (CanRotateToSnap(part.snapPoints[i], snap)) {
                        matchList.Add(CreateMatch(snap, i));
                    }
                } else if (HasSnapPointsOfType(snap.snapPointType)) {
                    // convert snappoint and rotate until it matches
                    List<int> otherMatchingSnapPointsIndexes = GetIndexesOfSnapPointsOfType(snap.snapPointType);
                    for(int j = 0; j < otherMatchingSnapPointsIndexes.Count; j++) {
                        if (CanRotateToSnap(part.snapPoints[otherMatchingSnapPointsIndexes[j]], snap)) {
                            matchList.Add(CreateMatch(snap, otherMatchingSnapPointsIndexes[j]));
                        }
                    }
                }
            }
        }

        // FINGER/SLOT MATCHES
        if (matchList.Count == 0 && eventData != null) {
            // The pointer is projected into the world and flattened to y=0, and the search range
            // is widened by a quarter.
            Vector3 fingerPos = Camera.main.ScreenToWorldPoint(eventData.position);
            Vector3 flattenedFingerPos = new Vector3(fingerPos.x, 0, fingerPos.z);

            SnapPoint snap = SnapPointManager.GetSnapPointInRangeOf(flattenedFingerPos, part, WorldGrid.SnappingRange * 1.25f);

            if (snap != null) {
                for(int i = 0; i < part.snapPoints.Length; i++) {
                    if (CanRotateToSnap(part.snapPoints[i], snap) && snap.snapPointType == part.snapPoints[i].snapPointType) {
                        matchList.Add(CreateMatch(snap, i));
                    }
                }
            }
        }

        // if any result found get the best match
        if (matchList.Count > 0) {
            SnapPointMatch match = GetBestMatch(matchList);
            mySnapPoint = part.snapPoints[match.indexOfMatchingSnapPoint];
            otherSnapPoint = match.snapPoint;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Scores a candidate with squared distances from my snap point to the partner and from the
    /// part's centre to the partner. A third score is the squared difference between the drag
    /// direction and the unit direction from the centre to the partner, which ranges 0 to 4 and is
    /// near 0 when dragging straight toward it.
    /// </summary>
    private SnapPointMatch CreateMatch(SnapPoint snapPoint, int indexOfMySnapPoint) {
        Vector3 vectorMatch = snapPoint.FlatPosition - part.snapPoints[indexOfMySnapPoint].FlatPosition;
        Vector3 distanceToMid = snapPoint.FlatPosition - FlatPosition;
        Vector3 vectorBetweenMids = snapPoint.FlatPosition - FlatPosition;
        Vector3 directionVector = dragDirection - vectorBetweenMids.normalized;

        return new SnapPointMatch() {
            snapPoint = snapPoint,
            indexOfMatchingSnapPoint = indexOfMySnapPoint,
            distanceToSnapPoint = vectorMatch.sqrMagnitude,
            distanceToMid = distanceToMid.sqrMagnitude,
            directionMatch = directionVector.sqrMagnitude
        };
    }

    private SnapPointMatch GetBestMatch(List<SnapPointMatch> matchList) {
        SnapPointMatch[] matchArray = matchList.ToArray();

        // Sorts by direction match first, then snap point distance, then centre distance; the
        // lowest comes first. The caller only calls this with a non-empty list.
        Array.Sort(matchArray, (match1, match2) => {
            int res1 = match1.distanceToSnapPoint.CompareTo(match2.distanceToSnapPoint);
            int res2 = match1.distanceToMid.CompareTo(match2.distanceToMid);
            int res3 = match1.directionMatch.CompareTo(match2.directionMatch);
            if (res3 != 0) {
                return res3;
            } else if (res1 != 0) {
                return res1;
            } else {
                return res2;
            }
        });

        return matchArray[0];
    }

    private bool HasSnapPointsOfType(SnapPointType type) {
        for (int i = 0; i < part.snapPoints.Length; i++) {
            if (part.snapPoints[i].snapPointType == type) {
                return true;
            }
        }
        return false;
    }

    private List<int> GetIndexesOfSnapPointsOfType(SnapPointType type) {
        List<int> snapPointIndexes = new List<int>();
        for (int i = 0; i < part.snapPoints.Length; i++) {
            if (part.snapPoints[i].snapPointType == type) {
                snapPointIndexes.Add(i);
            }
        }
        return snapPointIndexes;
    }

    /// <summary>
    /// Tries rotations without keeping them. It steps the transform through the rotation sequence
    /// from a copy of the step index until the summed angle reaches 360, then restores the
    /// rotation. With 90-degree steps it tests 0, 90, 180, 270 and 360 degrees, and
    /// rotationStepIndex is left untouched.
    /// </summary>
    private bool CanRotateToSnap(SnapPoint myPoint, SnapPoint otherPoint) {
        Quaternion rotationBeforeTask = mTransform.rotation;
        int stepIndexBeforeTask = rotationStepIndex;
        float rotateDegrees = 0;

        float dot = Vector3.Dot(myPoint.Fwd, otherPoint.Fwd);
        if (Mathf.Approximately(dot, -1)) {
            return true;
        }

        // 360 degrees later check if we have a match
        while (rotateDegrees < 360) {
            mTransform.Rotate(Vector3.up, part.rotationSteps[stepIndexBeforeTask]);

            dot = Vector3.Dot(myPoint.Fwd, otherPoint.Fwd);
            if (Mathf.Approximately(dot, -1)) {
                // reset rotation
                mTransform.rotation = rotationBeforeTask;
                return true;
            }

            rotateDegrees += part.rotationSteps[stepIndexBeforeTask];
            stepIndexBeforeTask = GetNextRotationStepIndex(stepIndexBeforeTask);
        }

        // reset rotation
        mTransform.rotation = rotationBeforeTask;
        return false;
    }



    public override bool TryRotate() {
        if (part.CanRotate) {
            Rotate();
            return true;
        }

        return false;
    }

    public override bool TryFlip() {
        // Needs at least one connected snap point. Successive calls alternate between mirroring
        // the part and moving its connection to the next snap point.
        if (part.CanFlip && !part.IsInteractionBlocked && part.GetNrofSnappedPoints() >= 1) {
            if (stepSnapPointOnFlip) {
                Step();
            } else {
                Flip(false);
            }
            return true;
        }

        return false;
    }

    // Rotation at grid reference
    private void Rotate() {
        // Once a full click cycle has set flipOnRotate, this call mirrors the part instead of
        // turning it.
        if (flipOnRotate && part.CanFlip && part.flipAfter360Rotation) {
            Flip(true);
        } else {
            isPickedUp = true;
            // The target grid position uses the current step's angle, so it is computed before
            // rotating, and the step index advances only after the drop.
            Vector3 gridRotatedPos = GetRotatedGridPosition();
            mTransform.Rotate(Vector3.up, part.rotationSteps[rotationStepIndex]);
            
            DropAfterRotate(gridRotatedPos);

            isPickedUp = false;

            rotationStepIndex = GetNextRotationStepIndex(rotationStepIndex);

            if (part.flipAfter360Rotation) {
                StepNrofRotations();

                // With nrofClicksToRotate360 of 4, the fourth click wraps the counter to 0 and
                // sets flipOnRotate.
                if (nrofRotations == 0) {
                    flipOnRotate = true;
                }
            }

            if (part.DetectsCollision) {
                // If the new orientation collides or puts a snap point out of bounds, the part
                // rotates again, so blocked orientations are skipped.
                if (part.CollisionDetector.GetNrofCollidingObjects() > 0 || !AreAllSnapPointsWithinBounds()) {
                    Rotate();
                }
            }
        }
    }

    private Vector3 GetRotatedGridPosition() {
        float rotationAmount = part.rotationSteps[rotationStepIndex];

        // Either keeps the grid reference where it is, rotates it around the transform, or rotates
        // it around the grid point closest to the transform, by the current step's angle.
        if (rotateAroundGridReference) {
            return part.gridReferenceTransform.position;
        } else if (rotateAroundTransform) {
            return WorldGrid.GetRotatedGridPoint(part.gridReferenceTransform.position, mTransform.position, rotationAmount);
        } else {
            return WorldGrid.GetRotatedGridPoint(part.gridReferenceTransform.position, WorldGrid.GetClosestGridPosition(mTransform.position, true, 1f, 0f), rotationAmount);
        }
    }

    private bool AreAllSnapPointsWithinBounds() {
        if (part.HasSnapPoints) {
            for (int i = 0; i < part.snapPoints.Length; i++) {
                if (!WorldGrid.IsPositionWithinBounds(part.snapPoints[i].Position)) {
                    return false;
                }
            }
        }
        return true;
    }

    public void StepNrofRotations() {
        nrofRotations += 1;

        if (nrofRotations == part.nrofClicksToRotate360) {
            nrofRotations = 0;
        }
    }

    private void Step() {
        // Moves the connection to the part's next snap point and wraps after the last one; with
        // three snap points and index 2 snapped, it reconnects through index 0. currentSnapPoint
        // is kept, so the same partner is used.
        int indexSnappedPoint = part.GetIndexOfFirstSnappedPoint();

        for (int i = 0; i < part.snapPoints.Length; i++) {
            SnapPointManager.BreakConnectionsTo(part.snapPoints[i]);
        }

        stepSnapPointOnFlip = false;

        int newIndex = indexSnappedPoint + 1;
        newIndex = (newIndex >= part.snapPoints.Length) ? 0 : newIndex;
        matchingSnapPoint = part.snapPoints[newIndex];
        isPickedUp = true;
        OnDrop(null, true);
        isPickedUp = false;

        // If the new placement collides or leaves the bounds, the part is mirrored instead.
        if (part.CollisionDetector.GetNrofCollidingObjects() > 0 || !AreAllSnapPointsWithinBounds()) {
            Flip(false);
        }
    }


    /// <summary>
    /// Creates a mirrored copy and gives it the connected partner and the same-index snap point, so
    /// it drops onto the same joint. It copies the step, flip and rotation counters, then destroys
    /// this part.
    /// </summary>
    private void Flip(bool calledFromRotate) {
        part.DetectCollisions(false);

        part.dontThrowEventOnDestroy = true;

        if (calledFromRotate) {
            flipOnRotate = false;
        } else {
            stepSnapPointOnFlip = true;
        }

        // find matching snappoints
        int indexSnappedPoint = part.GetIndexOfFirstSnappedPoint();
        SnapPoint otherSnapPoint = null;
        // The partner is read before every connection of this part is removed, so the copy can
        // reconnect to it.
        if (indexSnappedPoint >= 0) {
            otherSnapPoint = part.snapPoints[indexSnappedPoint].ConnectedSnapPoint;

            // de-register all connections so flipping does not create bugs
            for (int i = 0; i < part.snapPoints.Length; i++) {
                SnapPointManager.OnDeleteSnapPoint(part.snapPoints[i]);
            }
        }

        Part otherPart = PartCreator.CreateFlipped(part);
        SnappingPartMover otherPlacer = (otherPart.PartMover as SnappingPartMover);
        otherPlacer.isPickedUp = true;
        otherPlacer.currentSnapPoint = otherSnapPoint;
        otherPlacer.matchingSnapPoint = (indexSnappedPoint >= 0) ? otherPart.snapPoints[indexSnappedPoint] : null;
        if (calledFromRotate) {
            otherPlacer.DropAfterRotate(otherPart.gridReferenceTransform.position);
        } else {
            otherPlacer.OnDrop(null, true);
        }
        otherPlacer.isPickedUp = false;

        if (indexSnappedPoint < 0) {
            // copy rotation to make transition smoother
            otherPart.Transform.localRotation = part.Transform.localRotation;
            otherPlacer.rotationStepIndex = rotationStepIndex;
        }

        otherPlacer.stepSnapPointOnFlip = this.stepSnapPointOnFlip;
        otherPlacer.flipOnRotate = this.flipOnRotate;
        otherPlacer.nrofRotations = this.nrofRotations;

        Destroy(this.gameObject);

        // A free copy shows the rotation button. A blocked copy tries the next move in the same
        // chain: it rotates again if the flip came from Rotate, and steps otherwise.
        if (otherPart.CollisionDetector.GetNrofCollidingObjects() == 0 && otherPlacer.AreAllSnapPointsWithinBounds()) {
            RotationButton.Show(otherPart);
        } else {
            if (calledFromRotate) {
                otherPlacer.Rotate();
            } else {
                otherPlacer.Step();
            }
        }
    }

    /// <summary>
    /// Returns -1 when matchingSnapPoint is null or belongs to another part.
    /// </summary>
    private int GetIndexOfMatchingSnapPoint() {
        for (int i = 0; i < part.snapPoints.Length; i++) {
            if (part.snapPoints[i] == matchingSnapPoint) {
                return i;
            }
        }

        return -1;
    }

    public void GetCurrentAndMatchingSnapPoint(out SnapPoint current, out SnapPoint matching) {
        current = currentSnapPoint;
        matching = matchingSnapPoint;
    }

    public void SetCurrentAndMatchingSnapPoint(SnapPoint current, SnapPoint matching) {
        currentSnapPoint = current;
        matchingSnapPoint = matching;
    }
}

/// <summary>
/// Holds one candidate partner, the index of the part's own snap point that would connect to it,
/// and the squared-distance scores GetBestMatch sorts by, where lower is better.
/// </summary>
internal struct SnapPointMatch {
    public SnapPoint snapPoint;
    public int indexOfMatchingSnapPoint;
    public float distanceToSnapPoint;
    public float distanceToMid;
    public float distanceToFinger;
    public float directionMatch;

    public override string ToString() {
        return "SnapPointMatch, dist to snappoint " + distanceToSnapPoint + "; dist to mid " + distanceToMid + "; direction " + directionMatch;
    }
}
