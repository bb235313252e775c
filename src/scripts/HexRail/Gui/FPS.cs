/*
 * Counts frames and, once per second, writes the count to the Text on the same object. The text is
 * written only in builds that define the FPS symbol.
 */
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Frames per second counter for quick checking of performance.
/// </summary>
public class FPS : MonoBehaviour
{
	public UnityEngine.UI.Text label;

	UnityEngine.UI.Text counterText;

	float nextUpdateTime = 0.0F;
	float frameCount = 0;
	    
	void Start()
	{
		counterText = GetComponent<UnityEngine.UI.Text>();

		nextUpdateTime = Time.time + 1;
	}
	    
	void Update()
	{
		frameCount++;

		if (Time.time >= nextUpdateTime)
		{
			SetCounterText(frameCount);
			frameCount = 0;
			// Advancing by exactly one second keeps each count window aligned, even when a frame
			// lands late.
			nextUpdateTime += 1;
		}
	}

	[Conditional("FPS")]
	void SetLabel()
	{
		label.text = "FPS";
	}

	[Conditional("FPS")]
	void SetCounterText(float fps)
	{
		counterText.text = Mathf.CeilToInt(fps).ToString();
	}
}
