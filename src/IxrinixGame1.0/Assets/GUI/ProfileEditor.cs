/*
 * Runs the profile editing screen. One scene instance holds the edited profile and the current
 * head, body and face indices, steps them through AvatarAssetsDatabase on button input, and
 * redraws its child AvatarPortrait. EditProfile opens the screen and derives indices from the
 * profile's stored names; SaveProfile turns the indices back into names and stores the profile.
 * Name entry runs as a touch-keyboard coroutine, and each step or save stops it first. Awake must
 * run before EditProfile, since Awake sets the static instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ProfileEditor : MonoBehaviour 
{
	/// <summary>
	/// Static access assumes one editor in the scene; the last Awake to run wins.
	/// </summary>
	private static ProfileEditor instance;
	
	public static ProfileEditor Instance 
	{
		get { return instance; }
	}
	
	public Button trashButton;
	public Button disabledTrashButton;
		
	public Button doneButton;
	
	private int headIndex;
	private int bodyIndex;
	private int faceIndex;
	private bool darkSkin;

	private GameObject mGameObject;
	
	private AvatarPortrait avatarPortrait;
	
	private UserProfile profileToEdit;

	public Coroutine typeRoutine;
	
	void Awake() 
	{
		instance = this;
		mGameObject = gameObject;
		avatarPortrait = GetComponentInChildren<AvatarPortrait>();
	}
	
	void Start() 
	{
		// The editor hides itself after Awake has stored the instance, so EditProfile can show it
		// again later; the settings subscription is removed in OnDestroy.
		mGameObject.SetActive(false);
		
		if (trashButton != null) 
		{
			trashButton.onClick.AddListener(OpenDeleteProfileDialogue);
		}
		HandleToggleDeleteButtonsVisibleEvent(IxrinixSettingsWindow.AreDeleteButtonsEnabled());
		IxrinixSettingsWindow.onToggledDeleteButtonsVisible +=HandleToggleDeleteButtonsVisibleEvent;
	}
	
	public static void EditProfile(UserProfile selectedProfile, bool isFromProfileCreation = true) 
	{
		instance.mGameObject.SetActive(true);

		instance.LoadAvatar(selectedProfile);
		instance.profileToEdit = selectedProfile;
		// Analytics counts only edits of existing profiles, not new ones.
		if (!isFromProfileCreation)
		{
			IxrinixAnalytics.EditProfile();
		}
	}
	
	public void HandleToggleDeleteButtonsVisibleEvent(bool visible)
	{
		Debug.Log("toggled delete buttons " + visible);
		trashButton.gameObject.SetActive(visible);
		disabledTrashButton.gameObject.SetActive(!visible);
	}
		
	/// <summary>
	/// Indices come from the stored names, and a name missing from the lists gives -1. The tone
	/// flag is read from the head name so that body lookups pick the matching variant.
	/// </summary>
	private void LoadAvatar(UserProfile selectedProfile) 
	{
		avatarPortrait.LoadPortrait(selectedProfile);
		headIndex = AvatarAssetsDatabase.GetIndexOfHeadAsset(selectedProfile.headSpriteName);
		darkSkin = selectedProfile.headSpriteName.Contains("DarkSkin");
		bodyIndex = AvatarAssetsDatabase.GetIndexOfBodyAsset(selectedProfile.bodySpriteCollectionName);
		faceIndex = AvatarAssetsDatabase.GetIndexOfFaceAsset(selectedProfile.faceSpriteCollectionName);
	}
		
	public void StepHeads(int direction) 
	{
		StopTypeRoutine();
		headIndex = AvatarAssetsDatabase.GetNextHeadAssetIndex(direction,headIndex);
		avatarPortrait.SetHeadSprite(AvatarAssetsDatabase.GetAvatarPortraitHead(headIndex));
		
		// When the new head changes tone, the body is reloaded at the same index in the other
		// variant, so body and head skin stay matched.
		bool newDarkSkin = AvatarAssetsDatabase.HeadHasDarkSkin(headIndex);
		
		if (newDarkSkin != darkSkin) 
		{
			SwitchBodySkinTone(newDarkSkin);
		}
		
		darkSkin = newDarkSkin;
	}
	
	public void StepFaces(int direction)
	{
		StopTypeRoutine();
		faceIndex = AvatarAssetsDatabase.GetNextFaceAssetIndex(direction,faceIndex);
		avatarPortrait.SetFaceSprites(AvatarAssetsDatabase.GetAvatarFaceSpriteCollection(faceIndex));
	}
	
	public void StepBodies(int direction) 
	{
		StopTypeRoutine();
		bodyIndex = AvatarAssetsDatabase.GetNextBodyAssetIndex(direction,bodyIndex);
		avatarPortrait.SetPortraitBodySprite(AvatarAssetsDatabase.GetAvatarBodySpriteCollection(bodyIndex, darkSkin));
	}
	
	private void SwitchBodySkinTone(bool switchToDarkSkinTone) 
	{
		avatarPortrait.SetPortraitBodySprite(AvatarAssetsDatabase.GetAvatarBodySpriteCollection(bodyIndex, switchToDarkSkinTone));
	}
	
	public void TypeUserName() 
	{
		IxrinixAnalytics.PressedProfileNameButton();
		StopTypeRoutine();
		//always open onscreen keyboard
		typeRoutine = StartCoroutine(TouchScreenTypeRoutine());		
	}
	
	/// <summary>
	/// The pan view is closed here because a stopped coroutine never reaches its own cleanup at the
	/// end.
	/// </summary>
	private void StopTypeRoutine() 
	{
		if (typeRoutine != null) 
		{
			StopCoroutine(typeRoutine);
			ShowEditNamePannedView(false);
			typeRoutine = null;
		}
	}
	
	private void ShowEditNamePannedView(bool isEnabled) 
	{
		trashButton.interactable = !isEnabled;
		doneButton.interactable = !isEnabled;
		disabledTrashButton.interactable = !isEnabled;
		
		LevelMenuCamera.PanToEditName(isEnabled);
	}
	
	/// <summary>
	/// Waits until the keyboard exists and is active, and mirrors its text into the name label each
	/// frame. On cancel it restores the stored name; otherwise it keeps what was typed.
	/// </summary>
	private IEnumerator TouchScreenTypeRoutine() 
	{
		ShowEditNamePannedView(true);
		
		TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open(profileToEdit.userName,TouchScreenKeyboardType.NamePhonePad,false,false);
		
		while (keyboard == null || keyboard.active != true) 
		{
			yield return null;
		}
		
		while (!keyboard.done && !keyboard.wasCanceled) 
		{
			avatarPortrait.userNameText.text = keyboard.text;

			yield return null;
		}
		
		ShowEditNamePannedView(false);
		
		if (keyboard.wasCanceled)
		{
			avatarPortrait.userNameText.text = profileToEdit.userName;
		}
		profileToEdit.userName = avatarPortrait.userNameText.text;
		typeRoutine = null;
	}
	
	/// <summary>
	/// Builds the name from Input.inputString each frame until Return. While the name is empty it
	/// blinks an underscore, toggling every quarter second.
	/// </summary>
	private IEnumerator KeyboardTypeRoutine() 
	{
		avatarPortrait.userNameText.text = string.Empty;
		
		string input = profileToEdit.userName;
		
		float elapsedTime = 0f;
		bool writeUnderscore = true;
		
		while (!Input.GetKeyDown(KeyCode.Return)) 
		{
			if (Input.GetKeyDown(KeyCode.Backspace)) 
			{
				if (input.Length > 0) 
				{
					input = input.Substring(0,input.Length-1);
				}
			} 
			else 
			{
				input += Input.inputString;
			}
			
			if (string.IsNullOrEmpty(input)) 
			{
				if (writeUnderscore) 
				{
					avatarPortrait.userNameText.text = "_";
				} 
				else 
				{
					avatarPortrait.userNameText.text = string.Empty;
				}
				
				if (elapsedTime > 0.25f) 
				{
					elapsedTime = 0f;
					writeUnderscore = !writeUnderscore;
				}
				
				elapsedTime += Time.deltaTime;
			} 
			else 
			{
				avatarPortrait.userNameText.text = input;
			}

			yield return null;
		} 
		
		profileToEdit.userName = avatarPortrait.userNameText.text;
		typeRoutine = null;
	}
	
	public static void SaveProfile(bool setAsActiveProfile) 
	{
		// Typing is stopped first so the label holds its final text. The label text and the names
		// for the current indices are then written into the profile before saving; an index of -1
		// saves an empty name.
		instance.StopTypeRoutine();
		
		instance.profileToEdit.userName = instance.avatarPortrait.userNameText.text;
		
		instance.profileToEdit.headSpriteName = AvatarAssetsDatabase.GetAvatarPortraitHeadName(instance.headIndex);
		instance.profileToEdit.faceSpriteCollectionName = AvatarAssetsDatabase.GetAvatarFaceSpriteCollectionName(instance.faceIndex);
		instance.profileToEdit.bodySpriteCollectionName = AvatarAssetsDatabase.GetAvatarBodySpriteCollectionName(instance.bodyIndex, instance.darkSkin);
		
		UserProfileManager.SaveUserProfile(instance.profileToEdit);
		
		if (setAsActiveProfile) 
		{
			UserProfileManager.ActiveProfile = instance.profileToEdit;
		}
	}

	public void OpenDeleteProfileDialogue()
	{
		DeleteProfileDialogue.Open(profileToEdit);
	}

	void OnDestroy()
	{
		// Unsubscribes from the static settings event so that a destroyed editor is no longer
		// called.
		IxrinixSettingsWindow.onToggledDeleteButtonsVisible -= HandleToggleDeleteButtonsVisibleEvent;
	}
}
