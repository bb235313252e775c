using UnityEngine;

/// <summary>
/// The gift that appears when the joy meter levels up, with the part it unlocks.
/// </summary>
public class Gift : MonoBehaviour
{
	public static void GiveGift(Sprite giftSprite, int amount, PartData partData, bool isNew)
	{
		throw new System.NotImplementedException("P12");
	}
}
