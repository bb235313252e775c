using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The build scene's canvas and its game mode toggle.
/// </summary>
public class GeneralGUI : MonoBehaviour
{
	public Canvas canvas;
	public Toggle gameModeToggle;

	static GeneralGUI instance;

	void Awake()
	{
		instance = this;
		GameEventManager.onSwitchedGameStateEvent += HandleSwitchedGameStateEvent;
	}

	void OnDestroy()
	{
		GameEventManager.onSwitchedGameStateEvent -= HandleSwitchedGameStateEvent;
	}

	// The toggle shows the game mode however it was switched.
	void HandleSwitchedGameStateEvent(GameState oldState, GameState newState)
	{
		gameModeToggle.isOn = newState == GameState.PlayMode;
	}

	public static Canvas Canvas
	{
		get { return instance.canvas; }
	}

	public static Toggle GameModeToggle
	{
		get { return instance.gameModeToggle; }
	}

	public static Transform Transform
	{
		get { return instance.transform; }
	}
}
