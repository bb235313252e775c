/*
 * Represents one connection end of a part: it holds its snap type, the peer point it is joined to
 * and the path segments that leave it. Each point builds two end graphics, one for its own type
 * and one for the opposite type, and an inversion flag decides which one is visible, so joined
 * ends can be made to look different. The path methods cycle through the current segment and,
 * given a follower's direction, pick the segment that lies beyond the peer's path. Destroying a
 * point reports it to SnapPointManager.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SnapPoint : MonoBehaviour
{
    public SnapType type;
    public SnapPointType snapPointType;

    private bool isInverted = false;

    private Transform mTransform;

    private GameObject highlight;
    private GameObject graphics;
    private GameObject invertedGraphics;
    private SnapPoint connectedSnapPoint;

    public Ixrinix.Path[] paths;
    private int _currentPath;

    private Part ownerPart;

    #region Properties
    public Part Part { get { return ownerPart; } }
    public SnapPoint ConnectedSnapPoint { get { return connectedSnapPoint; } set { connectedSnapPoint = value; } }
    public Transform Transform { get { return mTransform; } }
    /// <summary>
    /// Null when the point has no paths; otherwise the segment at _currentPath.
    /// </summary>
    public Ixrinix.Path CurrentPath { get { return paths.Length > 0 ? paths[_currentPath] : null; } }
    #endregion

    #region Color Methods
    private void Awake()
    {
        if (mTransform == null)
        {
            mTransform = transform;
        }

        _currentPath = 0;
    }
    #endregion

    #region Path Methods
    private int FindIndexOfPath(Ixrinix.Path path)
    {
        // Stays -1 when the path is not in the array.
        int ndx = -1;
        for (int i = 0; i < paths.Length; i++)
        {
            if (paths[i] == path)
            {
                ndx = i;
                break;
            }
        }

        return ndx;
    }

    // Ixrinix.Path is actually a segment of the total path.
    public void SwitchCurrentPath()
    {
        _currentPath += 1;
        // Wraps around, so with three paths an index of 2 moves to 0.
        _currentPath = _currentPath % paths.Length;
    }
    #endregion

    #region Logic Methods
    public void Init(Part owner)
    {
        mTransform = transform;

        ownerPart = owner;
        LoadEndGraphics(false);
    }

    public void InitAsGhost()
    {
        mTransform = transform;

        for (int i = 0; i < mTransform.childCount; i++)
        {
            // Existing children are removed before the ghost graphics are added, so only ghost
            // ends remain.
            Destroy(mTransform.GetChild(i).gameObject);
        }

        LoadEndGraphics(true);
    }

    private void LoadEndGraphics(bool isGhost = false)
    {
        if (isGhost)
        {
            graphics = PartCreator.CreatePartEndGhostGraphic(type);
        }
        else
        {
            graphics = PartCreator.CreatePartEndGraphic(type);
        }

        graphics.transform.parent = mTransform;
        graphics.transform.localRotation = Quaternion.identity;
        graphics.transform.localPosition = Vector3.zero;

        // Hole maps to Peg, and every other type maps to Hole.
        SnapType invertedType = type == SnapType.Hole ? SnapType.Peg : SnapType.Hole;

        if (isGhost)
        {
            invertedGraphics = PartCreator.CreatePartEndGhostGraphic(invertedType);
        }
        else
        {
            invertedGraphics = PartCreator.CreatePartEndGraphic(invertedType);
        }

        invertedGraphics.transform.parent = mTransform;
        invertedGraphics.transform.localRotation = Quaternion.identity;
        invertedGraphics.transform.localPosition = Vector3.zero;

        // A real point starts with only its normal end visible, while a ghost keeps both ends
        // active.
        if (!isGhost)
        {
            invertedGraphics.SetActive(false);
        }
    }

    public void ShowGraphics(bool show)
    {
        if (isInverted)
        {
            invertedGraphics.SetActive(show);
        }
        else
        {
            graphics.SetActive(show);
        }

    }

    public void MatchEndToConnectedPoint()
    {
        // If both ends look the same, for example peg facing peg, this end flips so that a peg
        // meets a hole. connectedSnapPoint must be set before this is called.
        if (GetVisualSnapType() == connectedSnapPoint.GetVisualSnapType())
        {
            Invert(!isInverted);
        }
    }

    public void MatchEndToPoint(SnapPoint snapPoint)
    {
        if (GetVisualSnapType() == snapPoint.GetVisualSnapType())
        {
            Invert(!isInverted);
        }
    }

    public void Invert(bool invert)
    {
        if (invert != isInverted)
        {
            // Records whether either end was showing, so the swap keeps the overall visibility: if
            // both ends are hidden, they stay hidden after inverting.
            bool activated = graphics.activeSelf || invertedGraphics.activeSelf;
            isInverted = invert;
            graphics.SetActive(!isInverted);
            invertedGraphics.SetActive(isInverted);
            ShowGraphics(activated);
        }
    }

    public void Highlight(bool addHighlight)
    {
    }
    #endregion

    #region Info
    public SnapType GetSnapType()
    {
        return type;
    }

    public SnapType GetVisualSnapType()
    {
        if (isInverted)
        {
            // While inverted, reports the opposite of type so that it matches the end that is
            // visible.
            return type == SnapType.Hole ? SnapType.Peg : SnapType.Hole;
        }
        else
        {
            return type;
        }
    }

    public Vector3 Position { get { return mTransform.position; } }

    /// <summary>
    /// The world position projected onto y = 0.
    /// </summary>
    public Vector3 FlatPosition { get { Vector3 flatPos = mTransform.position; flatPos.y = 0; return flatPos; } }

    public Quaternion Rotation { get { return mTransform.rotation; } }

    public Vector3 Up { get { return mTransform.up; } }

    public Vector3 Fwd { get { return mTransform.forward; } }

    public bool IsPartOf(Part part)
    {
        return part == ownerPart;
    }

    public Ixrinix.Path GetTrailingPath(PathingAI leader)
    {
        Ixrinix.Path leaderPath = null;
        // Starts from the peer's current segment, not from this point's own segment.
        Ixrinix.Path myPath = connectedSnapPoint.CurrentPath;
        if (myPath != null)
        {
            SnapPoint leaderDest;
            // Direction times flip gives the travel sign. For example, a direction of 1 and a flip
            // of -1 give -1, which picks the from end of an unreversed path and the to end of a
            // reversed one.
            int followSign = leader.CurrentDir * leader.CurrentFlip;

            if (followSign < 0)
            {
                leaderDest = myPath.isReversed ? myPath.to : myPath.from;
            }
            else
            {
                leaderDest = myPath.isReversed ? myPath.from : myPath.to;
            }

            // The result is the current segment of the point at that end; it is null when the peer
            // has no paths.
            leaderPath = leaderDest.CurrentPath;
        }

        return leaderPath;

    }

    public Ixrinix.Path FindPathWithCurve(BezierCurve curve)
    {
        Ixrinix.Path retPath = null;
        for (int i = 0; i < paths.Length; i++)
        {
            // Returns the first path that uses this curve, or null if none does.
            if (paths[i].curve == curve)
            {
                retPath = paths[i];
                break;
            }
        }

        return retPath;
    }

    private void OnDestroy()
    {
        SnapPointManager.OnDeleteSnapPoint(this);
    }
    #endregion

}
