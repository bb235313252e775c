/*
 * Shows a full-image colour fade as a singleton: the first FadeScreen call instantiates a canvas
 * prefab from Resources, whose Start launches the fade, and later calls reuse that instance and
 * restart the coroutine. While a fade runs, further FadeScreen calls are ignored, and the image
 * blocks raycasts until a fade that ends at alpha 0 releases them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Fade : MonoBehaviour
{
	public Image image;

	private float fadeToAlpha;
	private float fadeFromAlpha;
	private float fadeTime;
	private Color fadeColor;
	private System.Action onFadeComplete;
	private bool fading;
	
	static Fade instance = null;
	
	private void Start()
	{
		StartCoroutine(FadeRoutine());
	}
	
	public static void FadeScreen(float fromAlpha, float toAlpha, float time, Color color, System.Action onComplete)
	{
		if (instance==null)
		{
			GameObject fadeCanvas = (GameObject)Instantiate(Resources.Load("BaseComponent2/FadeCanvas"));
			instance = fadeCanvas.GetComponent<Fade>();
			instance.Setup(fromAlpha, toAlpha, time, color, onComplete);
		}
		else if(!instance.fading)
		{
			instance.Setup(fromAlpha, toAlpha, time, color, onComplete);
			instance.StartCoroutine(instance.FadeRoutine());
		}	
	}
	
	private void ScaleToScreenSize()
	{
		Vector3 point = Camera.main.ViewportToWorldPoint(Vector3.one);
		transform.localScale = new Vector3((point.x*2)/10, 1, (point.y*2)/10);
		
		transform.position = new Vector3(0, 0, Camera.main.transform.position.z + 0.5f);
	}
	
	private void Setup(float fromAlpha, float ToAlpha, float time, Color color, System.Action onComplete)
	{
		fadeToAlpha = ToAlpha;
		fadeFromAlpha = fromAlpha;
		fadeTime = time;
		fadeColor = color;
		onFadeComplete = onComplete;
		
		image.color = new Color(color.r, color.g, color.b, fadeFromAlpha);
	}
	
	private IEnumerator FadeRoutine()
	{
		image.raycastTarget = true;
		fading = true;
		
		float elapsedTime = 0;
		
		// A fadeTime of 0 or less skips the loop, leaving the fromAlpha set by Setup, and calls
		// onComplete at once.
		while (elapsedTime < fadeTime)
		{
			float alpha = Mathf.Lerp(fadeFromAlpha, fadeToAlpha, elapsedTime/fadeTime);
			
			image.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, alpha);
			
			yield return null;
			
			elapsedTime += Time.smoothDeltaTime;
		}
		
		if (Mathf.Approximately(fadeToAlpha, 0))
		{
			image.raycastTarget = false;
		}
		
		if (onFadeComplete != null)
		{
			onFadeComplete();
		}
		
		fading = false;
	}
	
	/// <summary>
	/// Clearing the reference lets the next FadeScreen create a fresh canvas.
	/// </summary>
	private void OnDestroy()
	{
		instance = null;
	}
	
}
