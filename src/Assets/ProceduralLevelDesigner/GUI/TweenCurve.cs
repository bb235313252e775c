using UnityEngine;
using System;

/// <summary>
/// A curve over 0..1 through the given keys, linear between them; with no keys it is the line y = t.
/// </summary>
[Serializable]
public class TweenCurve
{
	public float[] times = new float[0];
	public float[] values = new float[0];

	public float Evaluate(float t)
	{
		if (times.Length == 0)
		{
			return t;
		}
		if (t <= times[0])
		{
			return values[0];
		}
		for (int i = 1; i < times.Length; i++)
		{
			if (t <= times[i])
			{
				return Mathf.Lerp(values[i - 1], values[i], (t - times[i - 1]) / (times[i] - times[i - 1]));
			}
		}
		return values[values.Length - 1];
	}
}
