/// <summary>
/// Lists the platforms; Unknown, being first, is the default value.
/// </summary>
public enum Platform {
	Unknown,
	Android
}
