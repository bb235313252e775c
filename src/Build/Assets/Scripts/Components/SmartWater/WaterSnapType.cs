// The eight neighbours of a water tile; a type and its opposite add up to 7 (see WaterSnapPoint.GetOppositeType).
public enum WaterSnapType
{
	TopLeft,
	Top,
	TopRight,
	Left,
	Right,
	BottomLeft,
	Bottom,
	BottomRight
}
