/*
 * Moves the title screen between the profile list, the profile editor and level select by toggling
 * objects and setting animator flags. Awake stores the component in a static field so that the
 * static methods, called from other screens, can reach its scene objects; they throw if no
 * instance has been awakened. Start jumps straight to level select when a profile is already
 * active, and a deleted-profile event brings back the profile list.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransitionController : MonoBehaviour 
{
	public Animator cameraAnimator;
	public Animator overlayGUIAnimator;
	
	public GameObject logo;
	
	public GameObject profilesGroup;
	
	public GameObject profileEditor;
	
	public GameObject dialogActivateDeleteButtonLevels;
	public DeleteWorldDialogue deleteWorldDialogue;
	
	public AvatarPortrait selectedUser;
	
	private static TransitionController instance;
	
	void Awake() 
	{
		instance = this;
	}
	
	void Start()
	{
		GameEventManager.onDeletedUserProfileEvent += HandleDeletedProfileEvent;

		if (UserProfileManager.ActiveProfile != null)
		{
			LevelMenuCamera.PanToLevelsView(true);
			GoToLevelSelect();
		}
	}
	
	public static void StartProfileEditor(UserProfile profileToEdit) 
	{
		instance.logo.SetActive(false);
		
		instance.profilesGroup.SetActive(false);
		ProfileEditor.EditProfile(profileToEdit);
	}
	
	public void StartProfileEditorFromLevelSelect()
	{
		// Reverses the CameraDown flag that GoToLevelSelect sets.
		instance.cameraAnimator.SetBool("CameraDown",false);
		instance.logo.SetActive(false);
		
		instance.profilesGroup.SetActive(false);
		ProfileEditor.EditProfile(UserProfileManager.ActiveProfile, false);
	}
	
	public void OnProfileEditorDone() 
	{
		// With this flag set to true, finishing the editor saves the profile and goes to level
		// select.
		bool cameFromProfileCreation = true;
		
		ProfileEditor.SaveProfile(true);
		profileEditor.SetActive(false);

		if (cameFromProfileCreation) 
		{
			GoToLevelSelect();
		} 
		else 
		{
			profilesGroup.SetActive(true);
			logo.SetActive(true);
		}
	}

	public void HandleDeletedProfileEvent(UserProfile deletedProfile){
		profileEditor.SetActive(false);
		
		profilesGroup.SetActive(true);
		logo.SetActive(true);
	}
	
	public static void GoToLevelSelect() 
	{
		SavedLevelsMenu.LoadLevels();
		// Reads ActiveProfile, so callers must set it before calling.
		instance.selectedUser.LoadPortrait(UserProfileManager.ActiveProfile);
		
		instance.overlayGUIAnimator.SetBool("SavesGuiVisible",true);
		
		instance.cameraAnimator.SetBool("CameraDown",true);
	}
	
	public void EndLevelSelect() 
	{
		instance.logo.SetActive(true);
		
		instance.profilesGroup.SetActive(true);
	}
	
	public static void OpenDialogActivateDeleteButtonLevels()
	{
		instance.dialogActivateDeleteButtonLevels.SetActive(true);
	}
	
	public static void OpenDeleteWorldDialogue(int worldToDelete, RawImage worldIcon)
	{
		instance.deleteWorldDialogue.Open(worldToDelete,worldIcon);
	}

	void OnDestroy() {
		// Drops the static reference and the static event subscription.
		instance = null;

		GameEventManager.onDeletedUserProfileEvent -= HandleDeletedProfileEvent;
	}
}
