/*
 * Fades a panel's alpha from one value to another over a duration when the component starts.
 * Create must be called before Start so its values replace the inspector values.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingBarOverlay : MonoBehaviour {

	public Image fadePanel;

	[Range(0.01f, 1f)]
	public float fromAlpha = 0.01f;
	
	[Range(0.01f, 1f)]
	public float toAlpha = 1f;

	public float duration = 1f;

	public void Create(float fromAlpha, float toAlpha, float duration)
	{
		this.fromAlpha = fromAlpha;
		this.toAlpha = toAlpha;
		this.duration = duration;
	}

	// Use this for initialization
	void Start () {
		fadePanel.canvasRenderer.SetAlpha(this.fromAlpha);
		fadePanel.CrossFadeAlpha(this.toAlpha, duration, false);
	}
}
