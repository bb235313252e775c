/// <summary>
/// A ground tile's kind; default tile data, left at zero, holds Grass.
/// </summary>
public enum GroundType
{
	Grass,
	Water
}
