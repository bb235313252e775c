/*
 * One selectable tile in the horizontally scrolling level menu, built by SavedLevelsMenu, which
 * sets its flags and levelIndex right after Instantiate. Start wires the play and delete buttons
 * and, for saved user levels only, follows the delete-buttons setting through a static event. The
 * preview texture is loaded only while the tile's world x lies inside ±unloadLimit, and is
 * released when it leaves; the menu rechecks this after every focus change. Drags are handed to
 * the menu's static swipe methods, and the delete animations end in iTween callbacks called by
 * method name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;


public class LevelIcon : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[HideInInspector]
	public bool isEmptyLevel;
	[HideInInspector]
	public bool isTutorial; // if tutorial, don't have trashButton or conversely disabledTrashButton
	[HideInInspector]
	public bool isPredefined;
	[HideInInspector]
	public int levelIndex;

	
	[HideInInspector]
	public string screenshotFileName = string.Empty;
	/// <summary>
	/// Set by every loader once it assigns a texture, so loaders don't load twice and
	/// UnloadScreenshot has something to release.
	/// </summary>
	private bool hasLoadedScreenshot;
	
	public RawImage worldScreenShot;
	public Button playButton;
	public Button trashButton;
	public Button disabledTrashButton;

	public GameObject tutorialSign;
	/// <summary>
	/// Half-width, in world units, of the band around x = 0 where a preview stays loaded; a tile at
	/// x = 2.5 loads, one at x = 3.5 unloads.
	/// </summary>
	private float unloadLimit = 3.0f;

	private Transform mTransform;
	private RectTransform mRectTransform;

	private bool swipeStarted;
	private int swipeFinger;

	private bool isListeningToTrashSettingsEvent;
	/// <summary>
	/// Marks a file preview that fell back to a Resources placeholder, so UnloadScreenshot releases
	/// it through Resources instead of destroying it.
	/// </summary>
	private bool isUsingEmergencyScreenshot = false;

	void Start()
	{
		mTransform = transform;

		playButton.onClick.AddListener(OnPlayLevel);
		
		// Tutorial and predefined tiles never subscribe to the settings event, so OnDestroy has
		// nothing to remove for them.
		if (isTutorial || isPredefined)
		{
			Destroy(trashButton.gameObject);
			Destroy(disabledTrashButton.gameObject);
		}
		else if (!isEmptyLevel)
		{
			// The empty tile's levelIndex equals the levels count, so it must not reach this
			// indexer; the else-if keeps it out.
			screenshotFileName = UserProfile.BuildPreviewFileName(UserProfileManager.ActiveProfile.levels[levelIndex]);
			
			// Apply the current setting first, then subscribe for later toggles; the flag makes
			// TurnIntoTutorial and OnDestroy unsubscribe at most once.
			HandleToggledTrashSettingsEvent(IxrinixSettingsWindow.AreDeleteButtonsEnabled());
			IxrinixSettingsWindow.onToggledDeleteButtonsVisible += HandleToggledTrashSettingsEvent;
			isListeningToTrashSettingsEvent = true;
			
			trashButton.onClick.AddListener(OnClickedTrashButton);
			disabledTrashButton.onClick.AddListener(OnClickedDisabledTrashButton);
		}

		if (tutorialSign != null)
		{
			tutorialSign.SetActive(isTutorial);
		}

		// Unity runs Start after Instantiate returns, so the flags set by LoadLevels are already
		// in place here.
		LoadOrUnloadScreenshot();
	}

	public void TurnIntoTutorial()
	{
		isTutorial = true;

		if (isListeningToTrashSettingsEvent)
		{
			IxrinixSettingsWindow.onToggledDeleteButtonsVisible -= HandleToggledTrashSettingsEvent;
			isListeningToTrashSettingsEvent = false;
		}
		Destroy( trashButton.gameObject );
		Destroy( disabledTrashButton.gameObject );
		// Clearing the flag lets LoadTutorialScreenshot replace the texture that is showing.
		hasLoadedScreenshot = false;
		LoadTutorialScreenshot();

		// Punch-scale the child "Group" for 0.5 s, then iTween calls AppearSign on this object by
		// name, passing 5.
		Dictionary<string, object> hash = new Dictionary<string, object>();
		hash.Add("amount", new Vector3(0.2f, 0.3f, 0.2f));
		hash.Add("time", 0.5f);
		hash.Add("oncompleteparams", 5);
		hash.Add("oncomplete", "AppearSign");
		hash.Add("oncompletetarget", gameObject);

		GameObject contentObject = transform.GetChildByName("Group").gameObject;
		iTween.PunchScale(contentObject, hash);
	}

	/// <summary>
	/// iTween completion callback; the argument is ignored. The sign grows from zero scale with an
	/// overshoot.
	/// </summary>
	public void AppearSign(int useless)
	{
		tutorialSign.SetActive(true);
		
		Dictionary<string, object> hash = new Dictionary<string, object>();
		hash.Add("scale", Vector3.zero);
		hash.Add("time", 0.5f);
		hash.Add("easetype", iTween.EaseType.easeOutBack);
		
		iTween.ScaleFrom(tutorialSign, hash);
	}

	/// <summary>
	/// true shows the working trash button; false shows the disabled one, whose click opens the
	/// dialog for enabling deletion.
	/// </summary>
	public void HandleToggledTrashSettingsEvent(bool visible)
	{
		trashButton.gameObject.SetActive(visible);
		disabledTrashButton.gameObject.SetActive(!visible);
	}

	public void OnPlayLevel()
	{
		SavedLevelsMenu.OnSelectedLevel(levelIndex);
	}

	public void OnClickedTrashButton()
	{
		TransitionController.OpenDeleteWorldDialogue(levelIndex, worldScreenShot);
	}

	public void OnClickedDisabledTrashButton()
	{
		TransitionController.OpenDialogActivateDeleteButtonLevels();
	}

	/// <summary>
	/// A drag becomes a swipe only if the menu accepts it; the pointer id is kept so other fingers'
	/// drags are ignored.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (SavedLevelsMenu.TryStartSwipe(eventData.position))
		{
			swipeStarted = true;
			swipeFinger = eventData.pointerId;
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (swipeStarted && eventData.pointerId == swipeFinger)
		{
			SavedLevelsMenu.Swipe(eventData.position);
		}
	}
	public void OnEndDrag(PointerEventData eventData)
	{
		if (swipeStarted && eventData.pointerId == swipeFinger)
		{
			SavedLevelsMenu.EndSwipe(eventData.position);
		}
	}

	public void SetPlayButtonInteractability(bool isInteractable)
	{
		playButton.interactable = isInteractable;
	}

	/// <summary>
	/// Comparisons are strict, so a tile at exactly ±unloadLimit neither loads nor unloads. Empty
	/// tiles never load a preview.
	/// </summary>
	public void LoadOrUnloadScreenshot()
	{
		if (!isEmptyLevel)
		{
			float xPos = mTransform.position.x;
			if (!hasLoadedScreenshot)
			{
				if (xPos > -unloadLimit && xPos < unloadLimit)
				{
					LoadScreenshot();
				}
			}
			else
			{
				if (xPos < -unloadLimit || xPos > unloadLimit)
				{
					UnloadScreenshot();
				}
			}
		}
	}

	/// <summary>
	/// Resets the placeholder flag before choosing a source by tile type.
	/// </summary>
	private void LoadScreenshot()
	{
		isUsingEmergencyScreenshot = false;
		
		if (isEmptyLevel)
		{
			return;
		}
		else if (isTutorial)
		{
			LoadTutorialScreenshot();
		}
		else if (isPredefined)
		{
			LoadPredefinedScreenShot();
		}
		else
		{
			LoadScreenshotFromFile();
		}
	}
	private void LoadScreenshotFromFile()
	{
		if(!hasLoadedScreenshot)
		{
			Texture2D texture = WonderIO.LoadImage(screenshotFileName, string.Empty);
			// On a null result the placeholder is used instead, which also marks
			// isUsingEmergencyScreenshot.
			if (texture != null)
			{
				worldScreenShot.texture = texture;
				texture = null;
				hasLoadedScreenshot = true;
			}
			else
			{
				LoadEmergencyPlaceHolderScreenshot();
			}
		}
	}

	/// <summary>
	/// Shrinks "Group" to zero over 0.5 s, then OnShrinkComplete destroys the whole tile.
	/// </summary>
	public void ShrinkAndDelete()
	{
		GameObject contentObject = transform.GetChildByName("Group").gameObject;

		Dictionary<string, object> hash = new Dictionary<string, object>();
		hash.Add("scale", Vector3.zero);
		hash.Add("time", 0.5f);
		hash.Add("easetype", iTween.EaseType.easeInBack);
		hash.Add("oncompleteparams", 5);
		hash.Add("oncomplete", "OnShrinkComplete");
		hash.Add("oncompletetarget", gameObject);

		iTween.ScaleTo(contentObject, hash);
	}

	public void OnShrinkComplete(int useless)
	{
		Destroy(gameObject);
	}

	private void LoadTutorialScreenshot()
	{
		if (!hasLoadedScreenshot)
		{
			hasLoadedScreenshot = true;
			
			worldScreenShot.texture = Resources.Load<Texture2D>("Levels/TutorialPreview");
		}
	}

	private void LoadPredefinedScreenShot()
	{
		if (!hasLoadedScreenshot)
		{
			hasLoadedScreenshot = true;

			string name = UserProfileManager.ActiveProfile.GetPredefinedLevelName(levelIndex);

			// Path is "Levels/" + the predefined level's name + "Preview".
			worldScreenShot.texture = Resources.Load<Texture2D>("Levels/" + name + "Preview");
		}
	}

	private void LoadEmergencyPlaceHolderScreenshot()
	{
		if (!hasLoadedScreenshot)
		{
			hasLoadedScreenshot = true;
			isUsingEmergencyScreenshot = true;

			worldScreenShot.texture = Resources.Load<Texture2D>("Levels/EmergencyPreview");
		}
	}

	public void UnloadScreenshot()
	{
		if (!isEmptyLevel && hasLoadedScreenshot)
		{
			// File previews were created at runtime and are destroyed; Resources textures are
			// unloaded as assets instead.
			if (!isTutorial && !isPredefined && !isUsingEmergencyScreenshot)
			{
				Object.Destroy(worldScreenShot.texture);
			}
			else
			{
				Resources.UnloadAsset(worldScreenShot.texture);
			}
			worldScreenShot.texture = null;
			hasLoadedScreenshot = false;
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Removes the static event handler so it no longer points at a destroyed tile, then drops the
	/// texture reference.
	/// </summary>
	void OnDestroy()
	{
		if (isListeningToTrashSettingsEvent)
		{
			IxrinixSettingsWindow.onToggledDeleteButtonsVisible -= HandleToggledTrashSettingsEvent;
		}

		if (worldScreenShot != null)
		{
			worldScreenShot.texture = null;
		}
		Resources.UnloadUnusedAssets();
	}
}
