/// <summary>
/// Two snap kinds, declared in the order Hole, then Peg.
/// </summary>
public enum SnapType
{
	Hole,
	Peg
}
