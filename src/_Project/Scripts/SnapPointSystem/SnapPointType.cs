/// <summary>
/// Two kinds of snap point, Rail and Road.
/// </summary>
public enum SnapPointType
{
	Rail,
	Road
}
