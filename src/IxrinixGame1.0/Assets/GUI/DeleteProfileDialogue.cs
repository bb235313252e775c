/*
 * Confirmation dialogue for deleting a user profile: Open records the profile and shows its
 * portrait, and DeleteProfile removes it, announces the deletion and hides the dialogue.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeleteProfileDialogue : MonoBehaviour {
	private static DeleteProfileDialogue instance = null;
	
	public AvatarPortrait avatarPortrait;
	
	public GameObject mGameObject;

	private UserProfile profileToDelete;
	
	void OnEnable()
	{
		// Only the first enabled dialogue becomes the one Open uses.
		if (instance == null) {
			instance = this;
			Debug.Log("DeleteProfileDialogue OnEnable");
		}
	}
	
	public static void Open(UserProfile profileToDelete)
	{
		instance.profileToDelete = profileToDelete;
		instance.avatarPortrait.LoadPortrait(profileToDelete);
	}

	public void DeleteProfile()
	{
		UserProfileManager.DeleteUserProfile(profileToDelete);
		GameEventManager.ThrowDeletedUserProfileEvent(profileToDelete);
		profileToDelete = null;
		mGameObject.SetActive(false);
	}	
}
