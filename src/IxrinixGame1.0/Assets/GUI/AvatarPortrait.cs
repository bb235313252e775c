/*
 * Displays a user's avatar as a portrait prefab with separate image layers for head, body and
 * facial extras, plus a name tag and a medal. Create instantiates the prefab under a parent.
 * LoadPortrait pulls each layer from AvatarAssetsDatabase by the names stored in a profile, and
 * uses the default assets when the profile is null. Only a portrait flagged as an edit button
 * awards the tutorial medal.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarPortrait : MonoBehaviour 
{
	public bool isEditButton;
	public Text userNameText;
	
	public Image headImage;
	public Image bodyImage;
	public Image moustacheImage;
	public Image frecklesImage;
	public Image glassesImage;
	public GameObject medal;
	
	public static AvatarPortrait Create(Transform parent) 
	{
		GameObject avatarPortrait = (GameObject)Instantiate(Resources.Load("GUI/AvatarPortrait"));
		// Passing false keeps the prefab's local layout instead of its world position, so the UI
		// element fits its new parent.
		avatarPortrait.transform.SetParent(parent, false);
		return avatarPortrait.GetComponent<AvatarPortrait>();
	}
		
	public void LoadPortrait(UserProfile userProfile) 
	{
		if (userProfile != null) 
		{
			SetUserNameTag(userProfile.userName);
			
			SetHeadSprite(AvatarAssetsDatabase.GetAvatarPortraitHead(userProfile.headSpriteName));
			
			BodySpriteCollection bsc = AvatarAssetsDatabase.GetAvatarBodySpriteCollection(userProfile.bodySpriteCollectionName);
			SetPortraitBodySprite(bsc);

			FaceSpriteCollection fsc = AvatarAssetsDatabase.GetAvatarFaceSpriteCollection(userProfile.faceSpriteCollectionName);
			SetFaceSprites(fsc);
			
			// The medal shows once the tutorial is done. It is hidden only when the tutorial is
			// not done and no medal has been awarded.
			if (userProfile.HascompletedTutorial)
			{
				medal.SetActive(true);
				if (isEditButton && !userProfile.HasBeenAwardedMedal)
				{
					AwardMedal(userProfile);
				}
			}
			else if (!userProfile.HasBeenAwardedMedal)
			{
				medal.SetActive(false);
			}
		} 
		else 
		{
			LoadDefaultPortrait();
		}
	}
	
	private void LoadDefaultPortrait() 
	{
		SetUserNameTag("John Doe");
		
		SetHeadSprite(AvatarAssetsDatabase.DefaultHeadSprite());
		
		BodySpriteCollection bsc = AvatarAssetsDatabase.DefaultBodySpriteCollection(false);
		SetPortraitBodySprite(bsc);

		FaceSpriteCollection fsc = AvatarAssetsDatabase.DefaultFaceSpriteCollection();
		SetFaceSprites(fsc);
	}
	
	private void AwardMedal(UserProfile profile)
	{
		// Marks the award on the profile first, so later loads skip this branch, then plays the
		// medal animation and the reward sound.
		profile.OnAwardedMedal();
		
		Animator medalAnimator = medal.GetComponent<Animator>();
		
		medalAnimator.SetBool("GetMedalEffect", true);
		
		
		AudioManager.Instance.PlaySFX(Resources.Load<AudioClip>("Sound/SFX/GUI/reward"));
		
	}
	
	public void SetUserNameTag(string name) {
		userNameText.text = name;
	}
	
		
	public void SetHeadSprite(Sprite headSprite) 
	{
		SetSprite(headImage,headSprite);
	}
	
	public void SetPortraitBodySprite(BodySpriteCollection bodySprites)
	{
		SetSprite(bodyImage,bodySprites.avatarPortraitBody);
	}
	
	public void SetFaceSprites(FaceSpriteCollection faceSprites) 
	{
		SetSprite(frecklesImage,faceSprites.freckles);
		SetSprite(glassesImage,faceSprites.glasses);
		SetSprite(moustacheImage,faceSprites.moustache);
	}
	
	/// <summary>
	/// A null sprite hides the layer instead of drawing an empty image. Unused assets are unloaded
	/// after each change, so sprites replaced while browsing can be freed.
	/// </summary>
	private void SetSprite(Image image, Sprite sprite)
	{
		if (sprite != null) 
		{
			image.enabled = true;
			image.sprite = sprite;
		} 
		else 
		{
			image.sprite = null;
			image.enabled = false;
		}
		Resources.UnloadUnusedAssets();
	}
}
