using UnityEngine;

public class JoyEffect : MonoBehaviour {

	public enum Type
	{
		regular,
		special
	}

	public static void StartJoyEffect(Transform target, Type joyType)
	{
		// An animation with 2-3 stars for regular objects and 5-8 stars for special objects
		JoyEffectController joyEffectController = Instantiate<JoyEffectController>(Resources.Load<JoyEffectController>("JoyEffect"));
		joyEffectController.Init(target, joyType, joyType == Type.regular ? Random.Range(2,4) : Random.Range(5,9));
	}
}
