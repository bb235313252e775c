using UnityEngine;

/// <summary>
/// The AI of a wagon: it follows its leader's path at a distance.
/// A wagon's path runs the way the train faces, as the leader's does when it goes forward.
/// </summary>
public class FollowerAI : AI
{
	Ixrinix.Path currentPath;
	float elapsedTime;

	public PathingAI Leader { get; set; }

	public Ixrinix.Path CurrentPath
	{
		get { return currentPath; }
	}

	public float ElapsedTime
	{
		get { return elapsedTime; }
	}

	/// <summary>
	/// Places the wagon behind the one before it (on leaderPath at elapsedTime), at the distance between their
	/// centres, walking back over connected rails. Hands on this wagon's place and rear length to the next wagon;
	/// null where the rails end before the wagon fits.
	/// </summary>
	public Ixrinix.Path UpdateFollower(Ixrinix.Path leaderPath, ref float elapsedTime, ref float distanceBetweenFollowers, int followerIndex)
	{
		// Behind the train is where its front does not face: back along the paths' elapsed time when it faces forward.
		int back = -Leader.CurrentDir * Leader.CurrentFlip;
		float distance = distanceBetweenFollowers + Vehicle.FrontLength;
		Ixrinix.Path path = leaderPath;
		float elapsed = elapsedTime;

		while (true)
		{
			float length = path.GetGeneratedLength();
			float room = (back > 0 ? 1f - elapsed : elapsed) * length;
			if (distance <= room)
			{
				elapsed += back * distance / length;
				break;
			}

			distance -= room;
			SnapPoint exit = back > 0 ? EndOf(path) : StartOf(path);
			SnapPoint entry = exit.ConnectedSnapPoint;
			if (entry == null || entry.CurrentPath == null)
			{
				return null;
			}

			// Into the next rail at its connected end: its path from there when walking forward in time, else the path back to there.
			path = back > 0 ? entry.CurrentPath : EndOf(entry.CurrentPath).FindPathWithCurve(entry.CurrentPath.curve);
			if (path == null)
			{
				return null;
			}
			elapsed = back > 0 ? 0f : 1f;
		}

		if (currentPath != path)
		{
			if (currentPath != null)
			{
				part.CeaseBlock(currentPath.to.Part);
			}
			part.EnforceBlock(path.to.Part);
		}
		currentPath = path;
		this.elapsedTime = elapsed;

		_transform.position = path.GetGeneratedPoint(elapsed);
		_transform.LookAt(_transform.position + path.GetDirection(elapsed) * path.ReversedInt * -back, Vector3.up);

		elapsedTime = elapsed;
		distanceBetweenFollowers = Vehicle.RearLength;
		return path;
	}

	// A path's from and to follow its curve; a reversed path starts at its to.
	static SnapPoint StartOf(Ixrinix.Path path)
	{
		return path.isReversed ? path.to : path.from;
	}

	static SnapPoint EndOf(Ixrinix.Path path)
	{
		return path.isReversed ? path.from : path.to;
	}

	/// <summary>
	/// The leader was picked up: the wagon leaves the rails with it.
	/// </summary>
	public void LeaderPickUp()
	{
		part.CeaseAllBlocks();
		currentPath = null;
	}
}
