using UnityEngine;

public static class Utilities
{
	/// <summary>
	/// The distance between two points on the ground plane, ignoring height.
	/// </summary>
	public static float DistanceXZ(Vector3 a, Vector3 b)
	{
		a.y = 0;
		b.y = 0;
		return Vector3.Distance(a, b);
	}
}

public static class TransformExtensions
{
	/// <summary>
	/// Finds a child, grandchild, ... with the given name (depth first), or null.
	/// </summary>
	public static Transform GetChildByName(this Transform transform, string name)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = child.GetChildByName(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}

public static class CanvasExtensions
{
	/// <summary>
	/// The anchored position on the canvas (origin at its centre) of a point in the world.
	/// </summary>
	public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPosition, Camera camera = null)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}
		Vector3 screenPoint = camera.WorldToScreenPoint(worldPosition);
		RectTransform canvasRect = canvas.transform as RectTransform;
		Vector2 size = canvasRect != null && canvasRect.sizeDelta.sqrMagnitude > 0 ? canvasRect.sizeDelta : new Vector2(Screen.width, Screen.height);
		return new Vector2((screenPoint.x / Screen.width - 0.5f) * size.x, (screenPoint.y / Screen.height - 0.5f) * size.y);
	}
}
