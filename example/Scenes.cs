// The host's scenes: builds each scene's root objects as Unity would load them from the scene file,
// wired with the fields the scripts read.
using UnityEngine;

public static class Scenes
{
	public static void Build(string name)
	{
		switch (name)
		{
			default:
				Debug.Log("[host] scene " + name + " has no objects yet");
				break;
		}
	}
}
