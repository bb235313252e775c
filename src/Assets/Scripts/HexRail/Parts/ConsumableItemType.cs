/// <summary>
/// Kinds of consumable item; None, the zero value, is any unset field's default.
/// </summary>
public enum ConsumableItemType
{
	None,
	Hay
}
