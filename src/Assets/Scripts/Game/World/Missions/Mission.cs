/*
 * Base component for missions. It holds the target part, the bubble and the completion state, and
 * gives permissive defaults that subclasses override. Update does nothing until AssignTo sets a
 * target, after which it tracks the target's focus each frame in play mode to show or hide the
 * bubble. Completion goes through OnMissionComplete, and destruction removes the mission from the
 * manager and closes its bubble.
 */
using UnityEngine;


public class Mission : MonoBehaviour {

	protected MissionBubble bubble;
	protected Part missionTarget;
	protected bool isListening; // is listening for mission events;
	protected bool isCompleted;
	private bool lastInFocus;



	//---------------------------------------------------------------------------
	public bool IsCompleted()
	{
		return isCompleted;
	}

	//---------------------------------------------------------------------------
	public virtual bool PreconditionsExist()
	{
		return true;
	}

	//---------------------------------------------------------------------------
	public virtual bool CanBeAssignedTo(Part part)
	{
		return true;
	}

	//---------------------------------------------------------------------------
	public virtual void AssignTo(Part part)
	{
		// Focus is recorded at assignment, so Update first reacts only to a later change.
		missionTarget = part;
		missionTarget.AssignMission (this);
		lastInFocus = missionTarget.IsInFocus;
	}

	//---------------------------------------------------------------------------
	void Update ()
	{
		if (GameController.InPlayMode && !isCompleted && missionTarget != null) {
			// Update visibility of speach bubble
			if (lastInFocus != missionTarget.IsInFocus) {
				if (Part.currentSelectedPart != missionTarget) {
					bubble.Show (missionTarget.IsInFocus);
				}
			} else if (missionTarget.IsInFocus && bubble.IsTimeToShow ()) {
				bubble.Show (true);
			}
			lastInFocus = missionTarget.IsInFocus;
		}
	}

	//---------------------------------------------------------------------------
	public void OnSwitchedPlayCameraMode (CameraState oldState, CameraState newState)
	{
		// Entering first-person camera hides the bubble; other camera states leave it unchanged.
		if (newState == CameraState.First)
			bubble.Show (false);
	}

	//---------------------------------------------------------------------------
	public virtual void ShowMissionBubble(bool show)
	{
	}

	//---------------------------------------------------------------------------
	public void Abort()
	{
		if(missionTarget != null)
			missionTarget.AbortMission ();
	}

	//---------------------------------------------------------------------------
	public void CheckMissionValidity()
	{
		// Completed missions are never aborted here. Otherwise the subclass's CanBeCompleted
		// decides.
		if(!isCompleted && !CanBeCompleted())
			missionTarget.AbortMission();
	}

	//---------------------------------------------------------------------------
	protected virtual bool CanBeCompleted()
	{
		return true;
	}

	//---------------------------------------------------------------------------
	// All missions has to call this method on completion unless they are aborted
	protected void OnMissionComplete()
	{
		// Setting isCompleted also stops Update from handling the bubble and CheckMissionValidity
		// from aborting.
		isCompleted = true;
		GameEventManager.ThrowMissionCompleteEvent (this);
	}
	
	//---------------------------------------------------------------------------
	public virtual void OnDestroy()
	{
		MissionManager.RemoveFromCurrentMissions (this);
		if (bubble != null)
			bubble.CloseAndDestroy ();
	}

}
