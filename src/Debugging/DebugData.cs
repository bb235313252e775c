/*
 * Holds a colored line segment's two endpoints, set through the constructor.
 */
using UnityEngine;

public struct DebugData {
	public Vector3 from;
	public Vector3 to;
	public Color color;

	public DebugData(Vector3 f, Vector3 t, Color c) {
		from = f;
		to = t;
		color = c;
	}
}
