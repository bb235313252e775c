/*
 * A button stays locked until it gets three clicks within about one second. Then it turns visible
 * and offers to toggle the part database's flag for ignoring item amounts and availability. One
 * more click flips that flag and locks the button again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ItemUnlockCheatButton : MonoBehaviour {

	private Button button;
	private Text text;

	private bool buttonIsLocked = true;
	private int nrofClicks;
	private Coroutine unlockButtonRoutine;

	// Use this for initialization
	void Start () {
		button = gameObject.GetComponent<Button>();
		text = gameObject.GetComponentInChildren<Text>();
		button.onClick.AddListener(OnClick);
	}

	public void OnClick()
	{
		if(buttonIsLocked)
		{
			if(unlockButtonRoutine == null)
			{
				// The first click opens the timing window, and the routine counts it as click one.
				unlockButtonRoutine = StartCoroutine(UnlockButtonRoutine());
			} else {
				nrofClicks++;
			}
		} else {
			bool ignoreItemAmountAndAvailability = PartDatabase.Instance.IgnoreItemAmountAndAvailability;
			PartDatabase.Instance.IgnoreItemAmountAndAvailability = !ignoreItemAmountAndAvailability;
			LockButton();
			Debug.Log("Ignore item amount and availability: " + PartDatabase.Instance.IgnoreItemAmountAndAvailability);
		}
	}

	IEnumerator UnlockButtonRoutine()
	{
		nrofClicks = 1;
		float elapsedTime = 0;
		// The loop ends on the third click or after one second. For example, two clicks in that
		// second leave the button locked.
		while(nrofClicks < 3 && elapsedTime < 1f)
		{
			yield return null;
			elapsedTime += Time.deltaTime;
		}
		if(nrofClicks == 3)
		{
			UnlockButton();
		}
		// Cleared so the next click opens a fresh window.
		unlockButtonRoutine = null;
	}

	private void LockButton()
	{
		// A fully transparent image with empty text makes the button look hidden while it can
		// still be clicked.
		button.image.color = new Color (1,1,1,0);
		text.text = string.Empty;
		buttonIsLocked = true;
	}

	private void UnlockButton()
	{
		button.image.color = Color.white;
		if(PartDatabase.Instance.IgnoreItemAmountAndAvailability)
		{
			text.text = "Turn OFF All Items Unlocked";
		} else {
			text.text = "Set All Items Unlocked";
		}
		buttonIsLocked = false;
	}
}
