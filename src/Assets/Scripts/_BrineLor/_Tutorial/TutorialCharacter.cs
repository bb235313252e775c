/*
 * Keeps a single on-screen guide character whose static methods forward to its Animator and child
 * Character2D. When no instance exists, they do nothing or return null. At Start it destroys
 * itself unless Tutorial reports a tutorial in progress.
 */
using System;
using UnityEngine;

public class TutorialCharacter : MonoBehaviour
{
	static TutorialCharacter instance = null;
	public Animator animator;

	private Character2D character2D;

	#region Init
	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Character2D is fetched only when the guide stays, so the static methods rely on Start having
	/// run.
	/// </summary>
	void Start()
	{
		if (Tutorial.TutorialInProgress)
		{
			character2D = GetComponentInChildren<Character2D>();
			animator.SetBool("Visible", true);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	#endregion

	#region Public static methods
	/// <summary>
	/// Hiding also destroys the guide after one second, and OnDestroy then clears the instance.
	/// </summary>
	public static void Show(bool show)
	{
		if (instance != null)
		{
			instance.animator.SetBool("Visible", show);

			if (!show)
			{
				Destroy(instance.gameObject, 1f);
			}
		}
	}

	public static void ShowSpeechBubble(string content)
	{
		if (instance != null)
		{
			instance.character2D.ShowSpeechBubble(content);
		}
	}

	public static void HideSpeechBubble(bool destroyContent)
	{
		if (instance != null)
		{
			instance.character2D.HideSpeechBubble(destroyContent);
		}
	}

	public static Character2D Character2D
	{
		get
		{
			if (instance == null)
			{
				return null;
			}
			return instance.character2D;
		}
	}

	/// <summary>
	/// Places a temporary "JOY" object where the speech bubble's grandparent projects onto the grid
	/// plane. It starts the special joy effect there and then destroys that object.
	/// </summary>
	public static void ExpressJoy()
	{
		if (instance != null)
		{
			Transform characterBubble3Dparent = Character2D.speechBubbleContentGroup.parent.parent;
			GameObject bodyObject = new GameObject("JOY");

			Vector3 characterBubbleWorldPos = GUIUtility.GUIToScreenPoint(characterBubble3Dparent.position);
			characterBubbleWorldPos = WorldGrid.GetWorldPositionOnGridPlane(Camera.main, characterBubbleWorldPos);
			bodyObject.transform.position = characterBubbleWorldPos;

			JoyEffect.StartJoyEffect(bodyObject.transform, JoyEffect.Type.special);
			Destroy(bodyObject);
		}
	}

	public static Canvas Canvas {
		get {
			if (instance != null) {
				return instance.gameObject.GetComponent<Canvas>();
			} else {
				return null;
			}
		}
	}
	#endregion

	#region Private methods
	private void OnDestroy()
	{
		instance = null;
	}
	#endregion
}
