/*
 * Wraps a BezierCurve as one traversable path between two SnapPoints, optionally walked backwards.
 * Sampling methods clamp progress to 0..1 and, when isReversed is set, sample the curve at 1 minus
 * that progress. Navigation methods multiply a PathingAI's heading, direction and flip signs by
 * the path's own sign to choose the exit end, then follow that end's connected snap point to the
 * neighbouring path. Awake caches the reversal as plus or minus one, so ReversedInt and
 * ReversedFloat keep the value isReversed had at that time.
 */
using UnityEngine;

namespace Ixrinix
{
    public class Path : MonoBehaviour
    {
        public BezierCurve curve;
        public SnapPoint from;
        public SnapPoint to;
        public bool isReversed = false;

        private float _reversedAsFloat;
        private int _reversedAsInt;

        public  float ReversedFloat { get { return _reversedAsFloat;  } }
        public int ReversedInt { get { return _reversedAsInt; } }

        void Awake()
        {
            _reversedAsInt = isReversed ? -1 : 1;
            _reversedAsFloat = isReversed ? -1.0f : 1.0f;
        }

        public Vector3 GetGeneratedPoint(float elapsedTime)
        {
            elapsedTime = Mathf.Clamp01(elapsedTime);
            // Clamping first keeps out-of-range times on the curve; on a reversed path a time of
            // 0.25 samples the curve at 0.75.
            return curve.GetGeneratedPoint((isReversed) ? 1.0f - elapsedTime : elapsedTime, isReversed);
        }

        public Vector3 GetGeneratedDirection(float elapsedTime)
        {
            elapsedTime = Mathf.Clamp01(elapsedTime);
            return curve.GetGeneratedDirection((isReversed) ? 1.0f - elapsedTime : elapsedTime, isReversed);
        }

        public Vector3 GetDirection(float elapsedTime)
        {
            elapsedTime = Mathf.Clamp01(elapsedTime);
            return curve.GetDirection((isReversed) ? 1.0f - elapsedTime : elapsedTime);
        }

        public float GetVelocity()
        {
            return curve.GetGeneratedVelocity();
        }

        public float GetGeneratedLength()
        {
            return curve.GetGeneratedLength();
        }

        SnapPoint GetExitSnapPoint(float elapsedTime)
        {
            SnapPoint exitSnapPoint = null;

            // Uses progress in walking order: on a reversed path, time 0.3 becomes 0.7, which is
            // past the midpoint, so to is chosen.
            if ((isReversed ? (1.0f - elapsedTime) : elapsedTime) > 0.5f)
            {
                exitSnapPoint = to;
            }
            else
            {
                exitSnapPoint = from;
            }

            return exitSnapPoint;
        }

        SnapPoint GetExitSnapPoint(PathingAI leader)
        {
            // A positive product of the three signs means travel toward to; for example, reversed
            // (-1) times direction -1 times flip 1 gives 1, so to.
            return (_reversedAsInt * leader.CurrentDir * leader.CurrentFlip) > 0 ? to : from;
        }

        public Path GetNextPath(PathingAI leader, bool useReverseHeading = false)
        {
            Path nextPath = null;
            SnapPoint exitSnapPoint;
            int dir = useReverseHeading ? -1 : 1;

            // When the leader or its rearmost follower is on this path, the exit follows their
            // actual heading; otherwise it depends only on the path's sign and, if requested, the
            // inverted heading.
            if (leader.CurrentPath == this || (leader.RearmostFollower != null && leader.RearmostFollower.CurrentPath == this))
            {
                // With useReverseHeading set, dir is -1 and flips the result: an unreversed path
                // with heading 1 and direction 1 would give to, but here gives from.
                exitSnapPoint = ((leader.CurrentHeading * ReversedInt * leader.CurrentDir) * dir) > 0 ? to : from;
            }
            else
            {
                exitSnapPoint = ReversedInt * ((useReverseHeading) ? dir * leader.CurrentHeading : 1) > 0 ? to : from;
            }


            if (exitSnapPoint != null)
            {
                if (exitSnapPoint.ConnectedSnapPoint != null)
                {
                    nextPath = exitSnapPoint.ConnectedSnapPoint.CurrentPath;
                }
            }

            return nextPath;
        }

        public Path GetTrailingConnectedPath(PathingAI leader)
        {
            Path trailingPath = null;

            if (trailingPath == null)
            {
                // The sign test is inverted relative to GetExitSnapPoint(PathingAI), selecting the
                // end behind the leader's travel.
                SnapPoint exitSnapPoint = leader.CurrentDir * leader.CurrentFlip * ReversedInt < 0 ? to : from;


                if ((exitSnapPoint != null))
                {
                    if (exitSnapPoint.ConnectedSnapPoint != null)
                    {
                        trailingPath = exitSnapPoint.GetTrailingPath(leader);
                        if(trailingPath != null) {
                            trailingPath = AdjustPathWithForwardHistory(leader, trailingPath, exitSnapPoint.ConnectedSnapPoint);
                        }
                    }
                }
            }


            return trailingPath;
        }

        private Path AdjustPathWithForwardHistory(PathingAI leader, Path trailingPath, SnapPoint exitSnapPoint) {
            if(leader == null || trailingPath == null || exitSnapPoint == null) {
                Debug.LogWarning("Some input was null, aborting!");
                return null;
            }

            Path result = trailingPath;

            // Applies only when the leader has forward history and heading times flip is positive;
            // otherwise the given trailing path is returned unchanged.
            if(leader.ForwardPathHistory.Count > 0 && leader.CurrentHeading * leader.CurrentFlip > 0) {
                bool equals = false;
                Path equalPath = null;
                foreach(Path p in leader.ForwardPathHistory) {
                    equals = p.to.Part == trailingPath.to.Part;
                    if(equals) {
                        equalPath = p;
                        break;
                    }
                }


                if(equals) {
                    SnapPoint newExitSnapPoint = exitSnapPoint == equalPath.to ? equalPath.from : equalPath.to;
                    Path newTrailingPath = newExitSnapPoint.FindPathWithCurve(equalPath.curve);

                    // If the path found at that end has a different isReversed than the current
                    // trailing path, it retries at the history path's other end; if no path with
                    // that curve is found, the history path itself is used.
                    if(newTrailingPath != null && newTrailingPath.isReversed != trailingPath.isReversed) {
                        newExitSnapPoint = exitSnapPoint == equalPath.to ? equalPath.to : equalPath.from;
                        newTrailingPath = newExitSnapPoint.FindPathWithCurve(equalPath.curve);
                    }


                    if(newTrailingPath != null) {
                        result = newTrailingPath;
                    } else {
                        result = equalPath;
                    }
                }
            }

            return result;
        }

        public float GetRemainingCurveLength(float elapsedTime, PathingAI leader)
        {
            bool movingInPathFrom = leader.CurrentHeading * leader.CurrentDir < 0;
            // Remaining and elapsed lengths always sum to GeneratedLength; with length 10, time
            // 0.3 and heading times direction positive, 7 remains and 3 has elapsed.
            return curve.GeneratedLength * ((movingInPathFrom) ? elapsedTime : 1f - elapsedTime);
        }

        public float GetElapsedCurveLength(float elapsedTime, PathingAI leader)
        {
            bool movingInPathFrom = leader.CurrentHeading * leader.CurrentDir < 0;
            return curve.GeneratedLength * ((movingInPathFrom) ? 1f - elapsedTime : elapsedTime);
        }

    }
}
