public enum ConsumableItemType
{
	Hay
}
