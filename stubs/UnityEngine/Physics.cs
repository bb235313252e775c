// Stand-in for the Unity engine (UnityEngine): colliders as world-space boxes, raycasts with layer masks,
// trigger and collision messages from overlapping bounds, and the camera's projection on a fixed screen.
// No gravity or wheel simulation: Rigidbody, WheelCollider and HingeJoint hold their values. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return go.GetComponentInParent<Rigidbody>(); } }

		protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }

		/// <summary>The world-space box around the collider's local box.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				Vector3 c = transform.TransformPoint(local.center);
				Vector3 e = Vector3.Scale(local.extents, transform.lossyScale);
				Quaternion r = transform.rotation;
				Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
				Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
					Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(c, ext * 2f);
			}
		}

		internal bool Live { get { return isEnabled && !destroyed && go != null && go.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
		public BoxCollider() { size = Vector3.one; }
		protected override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	public class WheelCollider : Collider
	{
		public float brakeTorque { get; set; }
		public float motorTorque { get; set; }
		public float steerAngle { get; set; }
		/// <summary>
		/// Always true in this stub, unlike Unity, where it reports whether the wheel is touching a
		/// collider.
		/// </summary>
		public bool isGrounded { get { return true; } }
		public void GetWorldPose(out Vector3 pos, out Quaternion quat)
		{
			pos = transform.position;
			quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0);
		}
	}

	public enum ForceMode { Impulse = 1 }

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 centerOfMass { get; set; }
		/// <summary>
		/// Adds the force straight to velocity in this stub, ignoring the mode and with no mass. In
		/// Unity an impulse changes velocity by force divided by mass.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { velocity += force; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
	}

	public struct JointMotor
	{
		public float targetVelocity { get; set; }
	}

	public class Joint : Component { }
	public class HingeJoint : Joint
	{
		public JointMotor motor { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; set; }
		public Vector3 normal { get; set; }
		public Vector3 point { get; set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		static IEnumerable<Collider> Colliders()
		{
			foreach (GameObject go in Engine.AllSceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider && ((Collider)c).Live) yield return (Collider)c;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d;
				Bounds b = c.bounds;
				if (b.Contains(ray.origin)) continue; // as in Unity, a ray does not hit the collider it starts in
				if (b.IntersectRay(ray, out d) && d <= maxDistance)
				{
					Vector3 p = ray.GetPoint(d);
					hits.Add(new RaycastHit { collider = c, distance = d, point = p, normal = Normal(b, p) });
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		static Vector3 Normal(Bounds b, Vector3 p)
		{
			Vector3 d = p - b.center, e = b.extents;
			float nx = Math.Abs(d.x) / Math.Max(e.x, 1e-5f), ny = Math.Abs(d.y) / Math.Max(e.y, 1e-5f), nz = Math.Abs(d.z) / Math.Max(e.z, 1e-5f);
			if (ny >= nx && ny >= nz) return new Vector3(0, Math.Sign(d.y), 0);
			return nx >= nz ? new Vector3(Math.Sign(d.x), 0, 0) : new Vector3(0, 0, Math.Sign(d.z));
		}

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }

		internal static void Forget(Component c)
		{
			if (c is Collider) touching.RemoveWhere(p => p.Key == c || p.Value == c);
		}

		/// <summary>Sends OnTriggerEnter/Exit and OnCollisionEnter where bounds start or stop overlapping and one side has a Rigidbody.</summary>
		internal static void Simulate()
		{
			List<Collider> all = Colliders().Where(c => !(c is WheelCollider)).ToList();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					// As in Unity, colliders of one body don't touch each other, and two without a body don't either.
					if (a.attachedRigidbody == b.attachedRigidbody) continue;
					if (a.bounds.Intersects(b.bounds)) now.Add(new KeyValuePair<Collider, Collider>(a, b));
				}
			foreach (KeyValuePair<Collider, Collider> p in now.Where(p => !touching.Contains(p)).ToList()) Contact(p, true);
			foreach (KeyValuePair<Collider, Collider> p in touching.Where(p => !now.Contains(p)).ToList()) Contact(p, false);
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Contact(KeyValuePair<Collider, Collider> p, bool enter)
		{
			bool trigger = p.Key.isTrigger || p.Value.isTrigger;
			Notify(p.Key, p.Value, trigger, enter);
			Notify(p.Value, p.Key, trigger, enter);
		}

		static void Notify(Collider self, Collider other, bool trigger, bool enter)
		{
			if (Object.IsNull(self) || Object.IsNull(other) || !self.go.activeInHierarchy) return;
			Rigidbody body = self.attachedRigidbody;
			GameObject receiver = body != null ? body.gameObject : self.gameObject;
			foreach (MonoBehaviour mb in receiver.GetComponents<MonoBehaviour>().Concat(receiver == self.gameObject ? new MonoBehaviour[0] : self.gameObject.GetComponents<MonoBehaviour>()))
			{
				if (!mb.enabled) continue;
				// Only trigger enter and exit and collision enter are sent in this stub. Unity
				// also sends OnTriggerStay, OnCollisionStay and OnCollisionExit.
				if (trigger) Engine.Call(mb, enter ? "OnTriggerEnter" : "OnTriggerExit", other);
				else if (enter) Engine.Call(mb, "OnCollisionEnter", new Collision { collider = other });
			}
		}
	}

	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();
		public float fieldOfView { get; set; }
		public float orthographicSize { get; set; }
		public bool orthographic { get; set; }
		public float nearClipPlane { get; set; }
		public float farClipPlane { get; set; }
		/// <summary>
		/// Read-only here and always the screen's ratio, whereas Unity's Camera.aspect can also be
		/// set.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public RenderTexture targetTexture { get; set; }
		public int cullingMask { get; set; }

		public Camera() { fieldOfView = 60; orthographicSize = 5; nearClipPlane = 0.3f; farClipPlane = 1000; cullingMask = -1; }

		/// <summary>The enabled camera tagged MainCamera (the first enabled one if none is tagged).</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in Engine.AllSceneObjects())
					if (go.activeInHierarchy)
						foreach (Camera c in go.GetComponents<Camera>())
							if (c.enabled)
							{
								if (go.tag == "MainCamera") return c;
								if (first == null) first = c;
							}
				// Falls back to the first enabled camera in this stub, whereas Unity returns null
				// when no enabled camera is tagged MainCamera.
				return first;
			}
		}

		/// <summary>
		/// Draws nothing in this stub, unlike Unity, which renders the camera's view.
		/// </summary>
		public void Render() { }

		// Half the view's height and width at a distance in front of the camera.
		Vector2 HalfSize(float distance)
		{
			float h = orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector2 half = HalfSize(p.z);
			float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
			return transform.TransformPointUnscaled(new Vector3(nx * half.x, ny * half.y, p.z));
		}

		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			Vector2 half = HalfSize(local.z);
			if (half.y == 0) return new Vector3(Screen.width / 2f, Screen.height / 2f, local.z);
			return new Vector3((local.x / half.x + 1) * 0.5f * Screen.width, (local.y / half.y + 1) * 0.5f * Screen.height, local.z);
		}

		public Ray ScreenPointToRay(Vector3 pos)
		{
			if (orthographic)
			{
				Vector3 o = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
				return new Ray(o, transform.forward);
			}
			Vector3 far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1));
			return new Ray(transform.position, far - transform.position);
		}
	}

	public partial class Transform
	{
		internal Vector3 TransformPointUnscaled(Vector3 p) { return position + rotation * p; }
	}
}
