/*
 * Shows a count in a label and in its shadow copy, and hides both when the count is zero or
 * negative.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemCounter : MonoBehaviour {

	public Text counter;
	public Text counterShadow;

	public void SetCounter(int count)
	{
		bool show = count > 0;
		counter.gameObject.SetActive (show);
		counterShadow.gameObject.SetActive (show);
		counter.text = count.ToString ();
		counterShadow.text = count.ToString ();
	}
}
