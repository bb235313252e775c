using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gift that appears when the joy meter levels up, with the part it unlocks (or the tutorial's diploma).
/// </summary>
public class Gift : MonoBehaviour
{
	public Image icon;
	public Text amountText;

	private bool isDiploma;

	/// <summary>
	/// Shows the gift, and gives its part to the active profile: unlocked, with the amount added, so the parts
	/// menu offers it.
	/// </summary>
	public static void GiveGift(Sprite giftSprite, int amount, PartData partData, bool isNew)
	{
		Gift gift = ((GameObject)Instantiate(Resources.Load("GUI/Gift"), GeneralGUI.Transform, false)).GetComponent<Gift>();
		gift.icon.sprite = giftSprite;
		gift.amountText.text = amount > 1 ? "x" + amount : string.Empty;
		gift.isDiploma = partData == null;

		UserProfile profile = UserProfileManager.ActiveProfile;
		if (partData != null && profile != null)
		{
			PartDataUserMod userMod = profile.partMods.Find(mod => mod.partPrefabName == partData.partPrefabName);
			if (userMod == null)
			{
				userMod = new PartDataUserMod();
				userMod.partPrefabName = partData.partPrefabName;
				userMod.partCategoryName = partData.partCategory;
				profile.partMods.Add(userMod);
			}
			userMod.amount = Mathf.Max(userMod.amount, partData.amount) + amount;
			userMod.isUnlocked = true;
			userMod.isNew = isNew;
			PartDatabase.Instance.ModifyForUser(profile);
			UserProfileManager.SaveUserProfile(profile, false);
		}

		TutorialEventManager.ThrowGiftAppearEvent();
	}

	/// <summary>
	/// The gift is tapped open.
	/// </summary>
	public void Open()
	{
		TutorialEventManager.ThrowGiftOpenEvent();
		if (isDiploma)
		{
			TutorialEventManager.ThrowReceivedDiplomaEvent();
		}
		Destroy(gameObject);
	}
}
