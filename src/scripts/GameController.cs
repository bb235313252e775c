using UnityEngine;

/// <summary>
/// The build scene's state: build mode, play mode or the train garage, the groups the parts live in,
/// the parts menus, and the lock that keeps two interactions (dragging a part, zooming) from running at once.
/// </summary>
public class GameController : MonoBehaviour
{
	public Transform partsGroup;
	public Transform vehiclesGroup;
	public BuildGUI buildModePartsMenu;
	public BuildGUI trainStallPartsMenu;

	static GameController instance;
	static GameState currentGameState = GameState.BuildMode;
	static InteractionLock interactionLock = new InteractionLock();

	void Awake()
	{
		instance = this;
		currentGameState = GameState.BuildMode;
		interactionLock = new InteractionLock();
	}

	/// <summary>
	/// The tutorial world starts with a train ride: in play mode.
	/// </summary>
	void Start()
	{
		if (Tutorial.TutorialInProgress)
		{
			GeneralGUI.GameModeToggle.isOn = true;
			GeneralGUI.GameModeToggle.interactable = false;
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	//---- Getters ----

	public static GameState CurrentGameState
	{
		get { return currentGameState; }
	}

	public static bool InBuildMode
	{
		get { return currentGameState == GameState.BuildMode; }
	}

	public static bool InPlayMode
	{
		get { return currentGameState == GameState.PlayMode; }
	}

	public static bool InTrainGarageMode
	{
		get { return currentGameState == GameState.TrainGarageMode; }
	}

	public static InteractionLock InteractionLock
	{
		get { return interactionLock; }
	}

	public static Transform PartsGroup
	{
		get { return instance.partsGroup; }
	}

	public static Transform VehiclesGroup
	{
		get { return instance.vehiclesGroup; }
	}

	public static BuildGUI BuildModePartsMenu
	{
		get { return instance.buildModePartsMenu; }
	}

	public static BuildGUI TrainStallPartsMenu
	{
		get { return instance.trainStallPartsMenu; }
	}

	//---- Responsibilities ----

	public static void SwitchGameState(GameState newGameState)
	{
		GameState oldGameState = currentGameState;
		if (oldGameState != newGameState)
		{
			TutorialEventManager.ThrowWillSwitchGameStateEvent(oldGameState, newGameState);
			currentGameState = newGameState;
			GameEventManager.ThrowSwitchedGameStateEvent(oldGameState, newGameState);
			TutorialEventManager.ThrowSwitchedGameStateEvent(oldGameState, newGameState);
		}
	}

	/// <summary>
	/// The game mode toggle: on is play mode, off is build mode.
	/// </summary>
	public void OnToggledGameMode(bool isPlayMode)
	{
		SwitchGameState(isPlayMode ? GameState.PlayMode : GameState.BuildMode);
	}
}

/// <summary>
/// Held by one interaction at a time, named by its key.
/// </summary>
public class InteractionLock
{
	string lockKey;

	public bool IsOpen
	{
		get { return lockKey == null; }
	}

	public bool IsLockedBy(string key)
	{
		return lockKey == key;
	}

	public bool TryLock(string key)
	{
		if (lockKey == null || lockKey == key)
		{
			lockKey = key;
			return true;
		}
		return false;
	}

	public void Unlock(string key)
	{
		if (lockKey == key)
		{
			lockKey = null;
		}
	}
}
