/*
 * Sprite asset holding extra face features drawn on an avatar.
 */
using UnityEngine;

public class FaceSpriteCollection : ScriptableObject
{
	public Sprite glasses;
	public Sprite moustache;
	public Sprite freckles;
}
