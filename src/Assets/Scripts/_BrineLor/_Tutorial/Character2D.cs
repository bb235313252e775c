using UnityEngine;

/// <summary>
/// The tutorial's guide on the screen: animations and a speech bubble.
/// </summary>
public class Character2D : MonoBehaviour
{
	public enum AnimationType
	{
		Happy,
		Suprised,
		Wave
	}

	public Transform speechBubbleContentGroup;

	public void PlayAnimation(AnimationType animationType)
	{
		throw new System.NotImplementedException("P13");
	}

	public void ShowSpeechBubble(string content)
	{
		throw new System.NotImplementedException("P13");
	}

	public void HideSpeechBubble(bool destroyContent)
	{
		throw new System.NotImplementedException("P13");
	}
}
