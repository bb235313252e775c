/*
 * Builds and drives the level carousel: a container RectTransform holding one LevelIcon per saved
 * level, plus a trailing empty "create" tile. A static instance, set in Awake, lets LevelIcon and
 * other code call the static entry points. Arrow buttons and swipes both move the container with
 * iTween, and every move ends in OnMovedFocus, which updates levelInFocus, the arrows, preview
 * loading and which play button works. isScrolling and isSwiping keep a second move from starting
 * while one is running. Deleting a level shifts later tiles one slot left and renumbers them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class SavedLevelsMenu : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; every static method reads it and needs Awake to have run.
	/// </summary>
	private static SavedLevelsMenu instance = null;

	public Button scrollRightButton;
	public Button scrollLeftButton;

	private UserProfile levelsOwner;
	private RectTransform mRectTransform;
	private GameObject mGameObject;

	private List<LevelIcon> savedLevels;
	private float distBetweenIcons;
	private int levelInFocus;

	private float scrollTime = 0.4f;
	private bool isScrolling;
	private bool isSwiping;
	private Vector3 lastPointerPos;

	void Awake()
	{
		instance = this;
		mGameObject = gameObject;
		mRectTransform = GetComponent<RectTransform>();
	}
	
	public static void LoadLevels()
	{
		// Compares profile references; for the same profile the existing tiles and scroll position
		// are kept.
		if (instance.levelsOwner != UserProfileManager.ActiveProfile)
		{
			instance.levelsOwner = UserProfileManager.ActiveProfile;

			// Reset list to start at left
			instance.mRectTransform.anchoredPosition = Vector3.zero;
			
			// Destroy old screenshots
			instance.UnloadPreviousLoadedLevels();

			// (Re)Instantiate all level previews
			instance.savedLevels = new List<LevelIcon>();
			instance.levelInFocus = 0;

			GameObject iconObject;
			LevelIcon levelIcon;

			float nextPosition = 0.0f;
			int nrOfLevels = UserProfileManager.ActiveProfile.levels.Count;
			// Runs to nrOfLevels inclusive: with 3 levels, indices 0–2 are SavedWorld tiles and 3
			// is the CreateWorld tile, giving 4 entries.
			for (int i = 0; i <= nrOfLevels; i++)
			{
				if (i < nrOfLevels)
				{
					iconObject = (GameObject)Instantiate( Resources.Load("GUI/SavedWorld") );
				}
				else
				{
					// Last level is always empty
					iconObject = (GameObject)Instantiate( Resources.Load("GUI/CreateWorld"));
				}
				
				levelIcon = iconObject.GetComponent<LevelIcon>();
				
				// Each call places the tile at nextPosition and returns the slot after it.
				nextPosition = instance.PositionLevelIcon(iconObject, nextPosition);
				
				levelIcon.isTutorial = UserProfileManager.ActiveProfile.IsTutorial(i);
				levelIcon.isPredefined = UserProfileManager.ActiveProfile.IsPredefinedLevel(i);
				levelIcon.isEmptyLevel = (i == nrOfLevels);
				levelIcon.levelIndex = i;
					
				instance.savedLevels.Add(levelIcon);
			}
			
			// *This has to be done AFTER allocating space for all levels*
			instance.levelInFocus = instance.levelsOwner.positionInLevelMenu;
			// A stored position can be out of range once levels are gone; it is reset to 0 and
			// written back to the profile.
			if (instance.levelInFocus < 0 || instance.levelInFocus >= instance.savedLevels.Count)
			{
				instance.levelInFocus = 0;
				instance.levelsOwner.positionInLevelMenu = 0;
			}
			
			// Scroll the level collection to the correct position
			instance.mRectTransform.localPosition += Vector3.left * instance.distBetweenIcons * instance.levelInFocus;
			
			// Enable/disable appropriate buttons
			instance.SetButtonVisibility();
		}
	}
	
	/// <summary>
	/// Unloads each preview before destroying its tile, then asks Resources to free unused assets.
	/// </summary>
	private void UnloadPreviousLoadedLevels()
	{
		if (savedLevels != null)
		{
			for(int i = 0; i < savedLevels.Count; ++i)
			{
				savedLevels[i].UnloadScreenshot();
				Object.Destroy(savedLevels[i].gameObject);
			}
			savedLevels.Clear();
			
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Passing false to SetParent keeps the prefab's local layout before the x offset.
	/// distBetweenIcons is overwritten by each tile, so the last tile's width sets the spacing;
	/// with width 300, tiles sit at 0, 300, 600.
	/// </summary>
	private float PositionLevelIcon(GameObject iconObject, float xPosition)
	{
		RectTransform rTransform = iconObject.GetComponent<RectTransform>();

		rTransform.SetParent(mRectTransform, false);
		rTransform.localPosition += Vector3.right * xPosition;

		distBetweenIcons = rTransform.sizeDelta.x;

		return (xPosition + distBetweenIcons);
	}
	
	/// <summary>
	/// Stores both focus and selection, so the menu reopens on this tile; choosing the empty tile
	/// is reported as a created world.
	/// </summary>
	public static void OnSelectedLevel(int selectedLevel)
	{
		UserProfileManager.ActiveProfile.positionInLevelMenu = selectedLevel;
		UserProfileManager.ActiveProfile.selectedLevelIndex = selectedLevel;
		
		if (instance.savedLevels[selectedLevel].isEmptyLevel)
		{
			IxrinixAnalytics.CreatedWorld();
		}
		UserProfileManager.SaveUserProfile(UserProfileManager.ActiveProfile, false);
		PartDatabase.Instance.ModifyForUser( UserProfileManager.ActiveProfile );
		
		SceneLoader.LoadSceneAsync("BuildScene");
	}

	public static void OnDeletedLevel(int levelToDelete)
	{
		instance.DeleteLevel(levelToDelete);
	}

	/// <summary>
	/// Acts only if the profile accepts the deletion. At index 0 the tile stays and becomes the
	/// tutorial; otherwise it shrinks away and later tiles shift.
	/// </summary>
	private void DeleteLevel(int levelToDelete)
	{
		if (UserProfileManager.ActiveProfile.DeleteLevel(levelToDelete))
		{
			UserProfileManager.SaveUserProfile(UserProfileManager.ActiveProfile, false);

			if (levelToDelete == 0)
			{
				// Deleting the tutorial, turn it into a new level instead of deleting it
				savedLevels[levelToDelete].TurnIntoTutorial();
				UserProfileManager.ActiveProfile.AddTutorial();
			}
			else 
			{
				savedLevels[levelToDelete].ShrinkAndDelete();
				savedLevels.RemoveAt(levelToDelete);

				// Scroll up higher index levels 1 step to
				// make room for the level that is deleted
				for (int i = levelToDelete; i < savedLevels.Count; i++)
				{
					savedLevels[i].levelIndex = i;
					
					RectTransform rTransform = savedLevels[i].GetComponent<RectTransform>();
					
					Dictionary<string, object> hash = new Dictionary<string, object>();
					hash.Add("position", rTransform.localPosition + Vector3.left * distBetweenIcons);
					hash.Add("time", scrollTime);
					hash.Add("easetype", iTween.EaseType.easeOutCubic);
					hash.Add("islocal", true);
					hash.Add("delay", 0.5f);
					
					iTween.MoveTo(savedLevels[i].gameObject, hash);
				}
				// A direction of 0 keeps the focus index but refreshes arrows, previews and play
				// buttons for the shortened list.
				OnMovedFocus(0);
			}
		}
	}

	/// <summary>
	/// Refused while a scroll animation or another swipe is running; arrows stay non-interactive
	/// until OnMovedFocus.
	/// </summary>
	public static bool TryStartSwipe(Vector3 pointerPosition)
	{
		if(!instance.isScrolling && !instance.isSwiping)
		{
			instance.lastPointerPos = pointerPosition;
			instance.EnableButtonInteractivity(false);
			instance.isSwiping = true;
			return true;
		}

		return false;
	}
	public static void Swipe(Vector3 pointerPosition)
	{
		Vector3 diff = pointerPosition - instance.lastPointerPos;
		// The container follows half the pointer's horizontal movement: a 40-pixel drag moves it
		// 20 units.
		instance.mRectTransform.localPosition += Vector3.right * diff.x * 0.5f;

		instance.lastPointerPos = pointerPosition;
	}
	public static void EndSwipe(Vector3 pointerPosition)
	{
		// xFocusOrigin is the container x that centres the focused tile (focus 2, spacing 300
		// gives -600); a negative deltaX means a drag left, toward the next tile.
		float xFocusOrigin = instance.levelInFocus * instance.distBetweenIcons * -1.0f;
		float deltaX = instance.mRectTransform.localPosition.x - xFocusOrigin;

		int swipeDirection = deltaX < 0 ? 1 : -1;
		bool canSwipeDirection = instance.CanSwipeDirection(swipeDirection);
		// Commits past a sixth of the spacing (50 for 300). A -120 drag then scrolls the remaining
		// 180 further left and moves focus +1.
		if (canSwipeDirection && Mathf.Abs(deltaX) > instance.distBetweenIcons / 6.0f)
		{
			AudioManager.Instance.PlaySFX(Resources.Load<AudioClip>("Sound/SFX/GUI/moveCamera"));

			// If we swiped we should instead keep moving. Move the number of units the other direction.
			float movementDirection = deltaX < 0 ? -1 : 1;
			instance.ScrollDistance(instance.distBetweenIcons - Mathf.Abs(deltaX), movementDirection, swipeDirection);
		}
		else
		{
			if(!canSwipeDirection)
			{
				AudioManager.Instance.PlaySFX(Resources.Load<AudioClip>("Sound/SFX/GUI/error2"));
			}

			// Otherwise snap back by |deltaX| with focus unchanged; the error sound plays only
			// when an edge blocked the move.
			float movementDirection = deltaX < 0 ? 1 : -1;
			instance.ScrollDistance(Mathf.Abs(deltaX), movementDirection, 0);
		}
		instance.isSwiping = false;
	}

	/// <summary>
	/// Blocks moving before the first tile or past the last.
	/// </summary>
	private bool CanSwipeDirection(int focusDirection)
	{
		bool canSwipe = true;

		if (levelInFocus == 0 && focusDirection < 0)
		{
			canSwipe = false;
		}
		else if(levelInFocus == savedLevels.Count - 1 && focusDirection > 0)
		{
			canSwipe = false;
		}

		return canSwipe;
	}
	/// <summary>
	/// Moving the container right (+1) reveals the previous tile, and focus drops by one.
	/// </summary>
	public void ScrollLeft()
	{
		if (levelInFocus > 0)
		{
			Scroll(1.0f, -1);
		}
	}
	
	public void ScrollRight()
	{
		if (levelInFocus < savedLevels.Count - 1)
		{
			Scroll(-1.0f, 1);
		}
	}

	/// <summary>
	/// A full one-slot step; OnMovedFocus runs by name when the tween ends, receiving
	/// focusDirection.
	/// </summary>
	private void Scroll(float movementDirection, int focusDirection)
	{
		isScrolling = true;
		EnableButtonInteractivity(false);
		
		Dictionary<string, object> hash = new Dictionary<string, object>();
		hash.Add("position", mRectTransform.localPosition + Vector3.right * distBetweenIcons * movementDirection);
		hash.Add("time", scrollTime);
		hash.Add("easetype", iTween.EaseType.easeOutCubic);
		hash.Add("islocal", true);
		hash.Add("oncompleteparams", focusDirection);
		hash.Add("oncomplete", "OnMovedFocus");
		hash.Add("oncompletetarget", mGameObject);
		
		iTween.MoveTo(mGameObject, hash);
	}

	private void ScrollDistance(float distanceX, float movementDirection, int focusDirection)
	{
		isScrolling = true;

		// Duration scales with the fraction of a slot, at least 0.25 s: 180 of 300 at 0.4 s gives
		// 0.24, so 0.25 is used.
		float scrollTimeDistance = Mathf.Max(0.25f, (distanceX / distBetweenIcons) * scrollTime);
		
		Dictionary<string, object> hash = new Dictionary<string, object>();
		hash.Add("position", mRectTransform.localPosition + Vector3.right * distanceX * movementDirection);
		hash.Add("time", scrollTimeDistance);
		hash.Add("easetype", iTween.EaseType.easeOutCubic);
		hash.Add("islocal", true);
		hash.Add("oncompleteparams", focusDirection);
		hash.Add("oncomplete", "OnMovedFocus");
		hash.Add("oncompletetarget", mGameObject);
		
		iTween.MoveTo(mGameObject, hash);
	}

	/// <summary>
	/// After the initial load, levelInFocus changes only here. Only the focused tile's play button
	/// stays interactable, and clearing isScrolling lets swipes start again.
	/// </summary>
	private void OnMovedFocus(int direction)
	{
		levelInFocus += direction;
		EnableButtonInteractivity(true);
		SetButtonVisibility();
		
		for(int i = 0; i < savedLevels.Count; ++i)
		{
			savedLevels[i].LoadOrUnloadScreenshot();
			savedLevels[i].SetPlayButtonInteractability(i == levelInFocus);
		}

		isScrolling = false;
	}
	
	/// <summary>
	/// Arrows are hidden at the ends; with only the empty tile, both are hidden.
	/// </summary>
	private void SetButtonVisibility()
	{
		bool showLeftButton = true;
		bool showRightButton = true;

		if (levelInFocus == 0)
		{
			showLeftButton = false;
		}
		if (levelInFocus == savedLevels.Count - 1)
		{
			showRightButton = false;
		}
		
		scrollLeftButton.gameObject.SetActive(showLeftButton);
		scrollRightButton.gameObject.SetActive(showRightButton);
	}
	
	/// <summary>
	/// Changes interactability only; visibility is left to SetButtonVisibility.
	/// </summary>
	private void EnableButtonInteractivity(bool enable)
	{
		scrollRightButton.interactable = enable;
		scrollLeftButton.interactable = enable;
	}
}
