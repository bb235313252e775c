/*
 * Keeps one marker object, loaded from resources and hidden at Awake, which static calls hang
 * above a part and hide again. The static calls act on the most recently woken instance.
 */
using UnityEngine;

public class InvalidPositionMarker : MonoBehaviour {

	private static InvalidPositionMarker instance;

	private GameObject pmGameObject;
	private Transform pmTransform;

	void Awake ()
	{
		instance = this;
		LoadPositionMarker ();
		pmGameObject.SetActive (false);
	}

	private void LoadPositionMarker ()
	{
		pmGameObject = (GameObject)Instantiate (Resources.Load ("GUI/InvalidPositionMarker"));
		pmTransform = pmGameObject.transform;
	}

	/// <summary>
	/// Only moves the marker; it stays hidden until Show(true) is called.
	/// </summary>
	public static void AttachToPart (Part part)
	{
		if (instance != null) {
			// Reloads the marker if it has been destroyed, for instance along with a part it was
			// parented to.
			if (instance.pmGameObject == null) {
				instance.LoadPositionMarker ();
			}
			instance.pmTransform.parent = part.Transform;
			instance.pmTransform.localRotation = Quaternion.identity;
			// In the part's local space, the marker sits five units above its origin at double
			// scale.
			instance.pmTransform.localPosition = Vector3.up * 5f;
			instance.pmTransform.localScale = Vector3.one * 2f;
		}
	}

	public static void Detach ()
	{
		if (instance != null && instance.pmGameObject != null) {
			// Unparenting first means the marker is not destroyed along with the part.
			instance.pmTransform.parent = null;
			instance.pmGameObject.SetActive (false);
		}
	}

	public static void Show (bool show)
	{
		instance.pmGameObject.SetActive (show);
	}

	void OnDestroy ()
	{
		instance = null;
	}
}
