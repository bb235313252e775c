/// <summary>
/// Whether something is running or stopped: the only two motion states.
/// </summary>
public enum MotionState
{
	running,
	stopped
}
