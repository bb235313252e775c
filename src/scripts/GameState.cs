/// <summary>
/// GameController starts in BuildMode, and its toggle switches between PlayMode and BuildMode.
/// </summary>
public enum GameState
{
	PlayMode,
	BuildMode,
	TrainGarageMode,
	FreezeMode
}
