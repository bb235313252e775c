/// <summary>
/// Play camera states, where CameraView tests for Third, and three camera kinds.
/// </summary>
public enum CameraState
{
	World,
	Third,
	First,
	EventView,
	Zero
}

public enum CameraType
{
	BuildModeCamera,
	PlayModeCamera,
	TrainStallCamera
}
