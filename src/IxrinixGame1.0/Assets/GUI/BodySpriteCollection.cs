/*
 * Sprite asset holding the body parts used to draw an avatar.
 */
using UnityEngine;

public class BodySpriteCollection : ScriptableObject
{
	public Sprite avatarPortraitBody;	
	
	public Sprite torso;
	public Sprite torsoBack;
	
	public Sprite armBack;
	public Sprite armFront;
 	
	public Sprite legs;

}
