/*
 * The guide listens to the game's events from Awake to OnDestroy. Each show first destroys the
 * earlier content and cancels any pending timed hide. The timed variant hides the bubble after the
 * duration but leaves its content, which the next show destroys.
 */
using UnityEngine;

/// <summary>
/// The tutorial's guide on the screen: animations and a speech bubble with the content named by its key
/// (GUI/TutorialBubbles/&lt;key&gt;). The game's Character2D events reach it as well.
/// </summary>
public class Character2D : MonoBehaviour
{
	public enum AnimationType
	{
		Happy,
		Suprised,
		Wave
	}

	public Animator animator;
	public GameObject speechBubble;
	public Transform speechBubbleContentGroup;

	void Awake()
	{
		GameEventManager.onPlayCharacter2DAnimationEvent += PlayAnimation;
		GameEventManager.onCharacter2DShowSpeechBubbleEvent += ShowSpeechBubbleFor;
	}

	void OnDestroy()
	{
		GameEventManager.onPlayCharacter2DAnimationEvent -= PlayAnimation;
		GameEventManager.onCharacter2DShowSpeechBubbleEvent -= ShowSpeechBubbleFor;
	}

	public void PlayAnimation(AnimationType animationType)
	{
		// The animator needs a trigger named exactly as each AnimationType value, with its
		// spelling.
		animator.SetTrigger(animationType.ToString());
	}

	public void ShowSpeechBubble(string content)
	{
		// Without this, an earlier timed hide would close the new bubble too early.
		CancelInvoke("HideSpeechBubbleKeepingContent");
		HideSpeechBubble(true);
		Instantiate(Resources.Load("GUI/TutorialBubbles/" + content), speechBubbleContentGroup, false);
		speechBubble.SetActive(true);
	}

	private void ShowSpeechBubbleFor(string content, float duration)
	{
		ShowSpeechBubble(content);
		Invoke("HideSpeechBubbleKeepingContent", duration);
	}

	private void HideSpeechBubbleKeepingContent()
	{
		HideSpeechBubble(false);
	}

	public void HideSpeechBubble(bool destroyContent)
	{
		speechBubble.SetActive(false);
		if (destroyContent)
		{
			foreach (Transform content in speechBubbleContentGroup)
			{
				Destroy(content.gameObject);
			}
		}
	}
}
