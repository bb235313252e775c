/*
 * Shows a world-space speech bubble for up to five seconds at a time, during play mode and outside
 * the first camera state, and turns it to face the main camera in play mode. Create instantiates
 * the bubble at a position. Start subscribes to camera state changes and shows the bubble at once
 * unless the camera is in the first state. Showing runs a coroutine that waits a random delay,
 * raises the animator's Show flag, and lowers it when time runs out or a condition fails.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MissionBubble : MonoBehaviour {

	public Animator animator;
	public Transform contentGroup;
	private Transform mTransform;
	/// <summary>
	/// Set when the bubble actually appears; IsTimeToShow reports true once 15 seconds have passed
	/// since then.
	/// </summary>
	private float timeWhenLastShown;
	
	private IEnumerator _showRoutine;
	private bool isShowing;

	public static MissionBubble Create(Vector3 worldPosition)
	{
		GameObject bubblePrefab = (GameObject)Instantiate(Resources.Load("GUI/SpeachBubble"));

		MissionBubble bubble = bubblePrefab.GetComponent<MissionBubble>();
		// Update relies on this cached transform, which only Create sets.
		bubble.mTransform = bubblePrefab.transform;
		bubble.mTransform.position = worldPosition;

		return bubble;
	}

	void Start () 
	{
		GameEventManager.onSwitchedPlayCameraStateEvent += OnSwitchedPlayCameraMode;
		isShowing = false;
		if(CameraManager.PlayCameraMover.CurrentCameraState != CameraState.First)
		{
			Show(true);
		}
	}

	public void SetContent(GameObject content)
	{
		if(content != null)
		{
			content.transform.SetParent(contentGroup, false);
		}
	}

	public void OnSwitchedPlayCameraMode(CameraState oldState, CameraState newState)
	{
		if(newState == CameraState.First)
		{
			Show (false);
		}
	}

	public bool IsTimeToShow()
	{
		if(Time.time - timeWhenLastShown > 15f)
		{
			return true;
		}
		return false;
	}

	public void Show(bool show)
	{
		// Repeated calls with the same value do nothing, so a running routine is not restarted.
		if(show != isShowing)
		{
			if(show)
			{
				// Requests to show are refused in the first camera state or outside play mode, and
				// isShowing stays false.
				if(CameraManager.PlayCameraMover.CurrentCameraState == CameraState.First || !GameController.InPlayMode)
				{
					return;
				}
			}
			isShowing = show;

			if(isShowing)
			{
				StartShowRoutine();
			} else {
				StopShowRoutine();
				animator.SetBool("Show", false);
			}

		}
	}

	private void StartShowRoutine()
	{
		StopShowRoutine();
		_showRoutine = ShowRoutine();
		StartCoroutine(_showRoutine);
	}

	private void StopShowRoutine()
	{
		if(_showRoutine != null)
		{
			StopCoroutine(_showRoutine);
			_showRoutine = null;
		}
	}

	IEnumerator ShowRoutine()
	{
		yield return new WaitForSeconds(Random.Range(0f, 0.6f));
		animator.SetBool("Show", true);

		float elapsedTime = 0;
		timeWhenLastShown = Time.time;
		// The loop also ends at once when the camera switches to the first state or play mode
		// ends.
		while(GameController.InPlayMode && isShowing && elapsedTime < 5f && CameraManager.PlayCameraMover.CurrentCameraState != CameraState.First)
		{
			yield return null;
			elapsedTime += Time.deltaTime;
		}
		// Clears isShowing so that a later Show(true) can start the routine again.
		Show(false);
	}

	public void CloseAndDestroy()
	{
		if(animator.isInitialized)
		{
			animator.SetBool("Show", false);
		}
		// The half-second delay leaves time for the hide animation before the object goes.
		Destroy(gameObject, 0.5f);
	}

	void Update () 
	{
		if(GameController.InPlayMode)
		{
			mTransform.LookAt(Camera.main.transform, Vector3.up);
		}
	}

	void OnDestroy()
	{
		// Unsubscribes so the static event no longer calls into a destroyed bubble.
		GameEventManager.onSwitchedPlayCameraStateEvent -= OnSwitchedPlayCameraMode;
	}
}
