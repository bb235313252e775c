/*
 * Moves the level-menu camera between the profiles, levels and name-editing views by setting
 * Animator bools. The static methods reach the component through the instance that Awake stores,
 * which OnDestroy clears.
 */
using UnityEngine;

public class LevelMenuCamera : MonoBehaviour
{
	private static LevelMenuCamera instance;

	private Animator animator;
	private Transform mTransform;

	public Vector3 upPosition = new Vector3(0.0f, 1.2f, -12.33f);
	public Vector3 downPosition = new Vector3(0.0f, 0.0f, -12.33f);
	
	void Awake()
	{
		instance = this;
		
		animator = gameObject.GetComponent<Animator>();
		mTransform = transform;
	}

	public static void PanToLevelsView(bool instant)
	{
		if (instant)
		{
			// An instant move places the camera directly; the bool is still set so the animator
			// ends in the matching state.
			instance.mTransform.position = instance.downPosition;
		}
		instance.animator.SetBool("CameraDown", true);
	}
	
	public static void PanToProfilesView()
	{
		instance.animator.SetBool("CameraDown", false);
	}

	public static void PanToEditName(bool isPanToEditName)
	{
		instance.animator.SetBool("EditName", isPanToEditName);
	}
	
	void OnDestroy()
	{
		instance = null;
	}
}
