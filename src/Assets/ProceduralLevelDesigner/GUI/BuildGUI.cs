using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The parts menu at the side of the screen, with its tabs (MenuTab) of CreatePartButtons.
/// </summary>
public class BuildGUI : MonoBehaviour
{
	public GameState shownInGameState = GameState.BuildMode;

	private MenuTab[] tabs;

	void Awake()
	{
		GameEventManager.onSwitchedGameStateEvent += HandleSwitchedGameStateEvent;
	}

	/// <summary>
	/// Each tab lays out the buttons of its category; the first tab is shown.
	/// </summary>
	void Start()
	{
		tabs = GetComponentsInChildren<MenuTab>();
		for (int i = 0; i < tabs.Length; i++)
		{
			tabs[i].owner = this;
			tabs[i].LoadContent(tabs[i].GetComponent<RectTransform>());
		}
		if (tabs.Length > 0)
		{
			tabs[0].Select();
		}
		gameObject.SetActive(GameController.CurrentGameState == shownInGameState);
	}

	void OnDestroy()
	{
		GameEventManager.onSwitchedGameStateEvent -= HandleSwitchedGameStateEvent;
	}

	/// <summary>
	/// The menu is shown in its own game state only.
	/// </summary>
	public void HandleSwitchedGameStateEvent(GameState oldState, GameState newState)
	{
		gameObject.SetActive(newState == shownInGameState);
	}

	/// <summary>
	/// Tabs can be switched while no part is being moved.
	/// </summary>
	public bool AllowInput
	{
		get { return GameController.InteractionLock.IsOpen; }
	}

	public void OnSwitchedTab(MenuTab tab)
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			if (tabs[i] != tab && tabs[i].Selected)
			{
				tabs[i].Deselect();
			}
		}
	}

	/// <summary>
	/// The width on the screen of the build mode's parts menu.
	/// </summary>
	public static float GetMenuPixelWidth()
	{
		return GameController.BuildModePartsMenu.GetComponent<RectTransform>().sizeDelta.x;
	}

	/// <summary>
	/// The width on the screen of the train garage's parts menu.
	/// </summary>
	public static float GetTrainMenuPixelWidth()
	{
		return GameController.TrainStallPartsMenu.GetComponent<RectTransform>().sizeDelta.x;
	}

	/// <summary>
	/// Whether the pointer is over the shown parts menu at the right of the screen, where dropped parts are thrown away.
	/// </summary>
	public static bool PointerIsOverTouchShield(PointerEventData eventData)
	{
		float menuWidth = GameController.InTrainGarageMode ? GetTrainMenuPixelWidth() : GetMenuPixelWidth();
		return eventData.position.x >= Screen.width - menuWidth;
	}
}
