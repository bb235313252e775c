using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The parts menu at the side of the screen, with its tabs (MenuTab) of CreatePartButtons.
/// </summary>
public class BuildGUI : MonoBehaviour
{
	public GameState shownInGameState = GameState.BuildMode;

	void Awake()
	{
		GameEventManager.onSwitchedGameStateEvent += HandleSwitchedGameStateEvent;
	}

	void Start()
	{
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

	public bool AllowInput
	{
		get { throw new System.NotImplementedException("B4"); }
	}

	public void OnSwitchedTab(MenuTab tab)
	{
		throw new System.NotImplementedException("B4");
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

	public static bool PointerIsOverTouchShield(PointerEventData eventData)
	{
		throw new System.NotImplementedException("B5");
	}
}
