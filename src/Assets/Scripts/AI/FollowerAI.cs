using UnityEngine;

/// <summary>
/// The AI of a wagon: it follows its leader's path at a distance.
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

	public Ixrinix.Path UpdateFollower(Ixrinix.Path leaderPath, ref float elapsedTime, ref float distanceBetweenFollowers, int followerIndex)
	{
		throw new System.NotImplementedException("P2");
	}

	public void LeaderPickUp()
	{
		throw new System.NotImplementedException("P1");
	}
}
