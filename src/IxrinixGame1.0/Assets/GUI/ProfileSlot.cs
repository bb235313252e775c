/*
 * One slot on the profile selection screen, showing either the saved profile for its slotIndex or
 * an empty create option. Both the slot's own button and the empty-slot button lead to
 * OnSelectedProfile, which either opens the editor with a new profile for this slot or makes the
 * stored profile active and goes to level select. The slot reloads from UserProfileManager when a
 * profile in its slot is saved or deleted, through static events added in Start and removed in
 * OnDestroy.
 */
using UnityEngine.UI;
using UnityEngine;

public class ProfileSlot : MonoBehaviour 
{
	public int slotIndex;
	
	private UserProfile userProfile;
	
	private Button selectButton;
	private Button createButton;
	private AvatarPortrait userPortrait;
	
	public Button trashButton;
	public Button deactivatedTrashButton;
	
	public GameObject activeProfile;
	public GameObject emptyProfile;
	
	void Start() 
	{
		// The portrait must exist before LoadUserProfile, which loads the profile into it.
		userPortrait = AvatarPortrait.Create(activeProfile.transform);
		
		LoadUserProfile();
		 
		selectButton = GetComponent<Button>();
		createButton = emptyProfile.GetComponent<Button>();
		
		selectButton.onClick.AddListener(OnSelectedProfile);
		createButton.onClick.AddListener(OnSelectedProfile);
		
		GameEventManager.onSavedProfile += OnSavedProfileEventHandler;
		
		GameEventManager.onDeletedUserProfileEvent += OnDeletedProfileEventHandler;
	}
	
	public void OnSelectedProfile() 
	{
		if (userProfile == null) 
		{
			UserProfile profile = UserProfile.CreateEmptyProfile();
			profile.slotIndex = slotIndex;
			TransitionController.StartProfileEditor(profile);
			IxrinixAnalytics.CreatedProfile();
		} 
		else 
		{
			// Set before GoToLevelSelect, which reads the active profile for its portrait.
			UserProfileManager.ActiveProfile = userProfile;
			TransitionController.GoToLevelSelect();	
		}
	} 
	
	public void EditProfile() 
	{
		TransitionController.StartProfileEditor(userProfile);
		IxrinixAnalytics.EditProfile();
	}
	
	public void DeleteProfile() 
	{
		UserProfileManager.DeleteUserProfile(userProfile);
		LoadUserProfile();
	}
	
	private void LoadUserProfile() 
	{
		userProfile = UserProfileManager.GetUserProfileInSlot(slotIndex);
		
		if (userProfile == null) 
		{
			activeProfile.SetActive(false);
			emptyProfile.SetActive(true);
		} 
		else 
		{
			emptyProfile.SetActive(false);
			activeProfile.SetActive(true);
			userPortrait.LoadPortrait(userProfile);
		}
	}
	
	public void SetTrashButtonActive(bool isActive) 
	{
		trashButton.gameObject.SetActive(isActive);
		deactivatedTrashButton.gameObject.SetActive(!isActive);
	}
	
	public void OnSavedProfileEventHandler(UserProfile profile) {
		if (profile.slotIndex == slotIndex) {
			LoadUserProfile();
		}
	}
	
	public void OnDeletedProfileEventHandler(UserProfile deletedProfile) {
		if (deletedProfile.slotIndex == slotIndex) {
			LoadUserProfile();
		}
	}
	
	public UserProfile GetUserProfile() {
		return userProfile;
	}
	
	void OnDestroy() {
		GameEventManager.onSavedProfile -= OnSavedProfileEventHandler;
		GameEventManager.onDeletedUserProfileEvent -= OnDeletedProfileEventHandler;
	}
}
