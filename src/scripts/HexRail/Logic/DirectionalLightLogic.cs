/*
 * Swaps the directional light's rotation between its starting rotation and a garage-mode rotation
 * whenever the game state changes.
 */
using UnityEngine;

/// <summary>
/// Directional light logic for the light consistency.
/// </summary>
public class DirectionalLightLogic : MonoBehaviour
{
	public Transform trainGarageLightDirection;

	Transform _transform;
	Quaternion _initialLightDirection;

	void Awake()
	{
		_transform = transform;
		_initialLightDirection = transform.rotation;

		GameEventManager.onSwitchedGameStateEvent += OnSwitchedGameState;
	}

	void OnSwitchedGameState(GameState oldGameState, GameState newGameState)
	{
		// The check for leaving garage mode comes first, so a switch from garage to garage
		// restores the starting rotation.
		if(oldGameState == GameState.TrainGarageMode)
		{
			_transform.rotation = _initialLightDirection;
		}
		else if(newGameState == GameState.TrainGarageMode)
		{
			_transform.rotation = trainGarageLightDirection.rotation;
		}
	}

	void OnDestroy()
	{
		// Unsubscribing stops the static event from calling back into a destroyed light.
		GameEventManager.onSwitchedGameStateEvent -= OnSwitchedGameState;
	}
}
