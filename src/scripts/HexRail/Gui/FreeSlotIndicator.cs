/*
 * Wraps the slot-indicator prefab loaded from Resources. Create must be used, because only it
 * caches mTransform, which AnchorTo needs in order to parent and offset the arrow.
 */
using UnityEngine;

/// <summary>
/// Small utility class for the free slot indicator.
/// </summary>
public class FreeSlotIndicator : MonoBehaviour
{
	public Animator animator;

	Transform mTransform;

	public static FreeSlotIndicator Create()
	{
		GameObject arrow = Instantiate(Resources.Load("GUI/CharacterSlotIndicator")) as GameObject;
		FreeSlotIndicator indicator = arrow.GetComponent<FreeSlotIndicator>();
		indicator.mTransform = arrow.transform;

		return indicator;
	}

	public void AnchorTo(Transform parent, float yOffset)
	{
		mTransform.parent = parent;
		mTransform.localPosition = Vector3.up * yOffset;
		mTransform.localRotation = Quaternion.identity;
	}

	public void Show(bool show)
	{
		// Visibility is driven through the animator's "ArrowVisible" flag rather than by enabling
		// or disabling the object.
		animator.SetBool("ArrowVisible", show);
	}
}
