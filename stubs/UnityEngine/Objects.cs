// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, MonoBehaviour and the
// attributes the scripts carry. Objects compare equal to null once destroyed, and a destroyed GameObject's SetActive
// throws MissingReferenceException, as in Unity. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			// This stub keeps the root of any object it is given; Unity applies DontDestroyOnLoad
			// only to root GameObjects or their components and logs a warning for others.
			if (go != null) Engine.persistent.Add(go.transform.root.gameObject);
		}
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.AllSceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T && c != null) return (T)(Object)c;
			return null;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, null, null, instantiateInWorldSpace);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, position, rotation); }
	}

	public class ScriptableObject : Object { }

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }
	public class SelectionBaseAttribute : Attribute { }
	public class PropertyAttribute : Attribute { }
	/// <summary>
	/// The bounds are ignored in this stub; Unity's RangeAttribute keeps them in its min and max
	/// fields.
	/// </summary>
	public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	/// <summary>
	/// The text is ignored in this stub; Unity's TooltipAttribute keeps it in its tooltip field.
	/// </summary>
	public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool isAsset;
		bool active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool rect)
		{
			this.name = name;
			tr = rect ? new RectTransform() : new Transform();
			tr.Attach(this);
			components.Add(tr);
			Engine.AddRoot(this);
		}

		public Transform transform { get { return tr; } }
		public int layer { get; set; }
		/// <summary>
		/// This stub stores any string; Unity throws when the tag is not defined.
		/// </summary>
		public string tag { get; set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !isAsset && !destroyed && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
		internal bool ActiveInAsset { get { return active && (tr.parent == null || tr.parent.gameObject.ActiveInAsset); } }

		public void SetActive(bool value)
		{
			if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (value == active) return;
			bool was = activeInHierarchy;
			if (!value && was) Engine.Deactivate(this);
			active = value;
			if (value && activeInHierarchy) Engine.Activate(this);
		}

		internal void SetActiveSilently(bool value) { active = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) || type == typeof(Transform))
			{
				if (type == typeof(RectTransform) && !(tr is RectTransform)) tr.ReplaceWith(new RectTransform());
				return tr;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Cloner.InitDefaults(c);
			c.Attach(this);
			components.Add(c);
			if (activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in components) if (c is T && !c.destroyed) return (T)(object)c; return default(T); }
		public Component GetComponent(Type t) { foreach (Component c in components) if (t.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>(); return all.Length > 0 ? all[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, found, includeInactive);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !go.active) return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.tr.children.ToArray()) Collect(child.gameObject, found, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/")) return Engine.FindPath(name);
			foreach (GameObject go in Engine.AllSceneObjects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			// This stub gives the primitive a MeshRenderer and a BoxCollider but no MeshFilter and
			// no mesh; Unity also adds a MeshFilter holding the primitive's mesh.
			go.AddComponent<BoxCollider>();
			return go;
		}

		// Calls the named method on every script of the object (iTween's oncomplete).
		public void SendMessage(string methodName, object value = null)
		{
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) Engine.Call(mb, methodName, value);
		}
	}

	/// <summary>
	/// Only Cube is defined in this stub; Unity's PrimitiveType also has Sphere, Capsule, Cylinder,
	/// Plane and Quad.
	/// </summary>
	public enum PrimitiveType { Cube = 3 }
	public enum Space { World = 0, Self = 1 }

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal virtual void Attach(GameObject owner) { go = owner; }
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.tr; } }
		public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled) return;
				isEnabled = value;
				if (this is MonoBehaviour && go != null && go.activeInHierarchy)
					Engine.Call((MonoBehaviour)this, value ? "OnEnable" : "OnDisable", null);
			}
		}
		internal void SetEnabledSilently(bool value) { isEnabled = value; }
		public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
	}

	public partial class Transform : Component, IEnumerable
	{
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal void ReplaceWith(Transform t)
		{
			t.Attach(go); t.lp = lp; t.lr = lr; t.ls = ls; t.parentTr = parentTr;
			t.children.AddRange(children);
			foreach (Transform c in children) c.parentTr = t;
			if (parentTr != null) parentTr.children[parentTr.children.IndexOf(this)] = t;
			go.components[go.components.IndexOf(this)] = t;
			go.tr = t;
		}

		public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public void SetAsLastSibling() { if (parentTr != null) { parentTr.children.Remove(this); parentTr.children.Add(this); } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool wasActive = go.activeInHierarchy;
			if (parentTr != null) parentTr.children.Remove(this); else Engine.RemoveRoot(go);
			parentTr = p;
			if (p != null) p.children.Add(this); else if (!go.isAsset) Engine.AddRoot(go);
			if (p != null && p.go.isAsset != go.isAsset) Engine.SetAsset(go, p.go.isAsset);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
			bool isActive = go.activeInHierarchy;
			if (wasActive && !isActive) Engine.Deactivate(go);
			else if (!wasActive && isActive) Engine.Activate(go);
		}

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value.Normalized(); } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentTr == null ? ls : Vector3.Scale(parentTr.lossyScale, ls); } }

		public Vector3 position
		{
			get { return parentTr == null ? lp : parentTr.TransformPoint(lp); }
			set { lp = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTr == null ? lr : parentTr.rotation * lr; }
			set { lr = (parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value).Normalized(); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value, Vector3.up); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = RotateTo(Vector3.up, value) * rotation; } }

		static Quaternion RotateTo(Vector3 from, Vector3 to)
		{
			Vector3 axis = Vector3.Cross(from, to);
			float angle = (float)Math.Acos(Mathf.Clamp(Vector3.Dot(from.normalized, to.normalized), -1, 1)) * Mathf.Rad2Deg;
			return axis.sqrMagnitude < 1e-10f ? Quaternion.identity : Quaternion.AngleAxis(angle, axis);
		}

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, q = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(q.x / s.x, q.y / s.y, q.z / s.z);
		}
		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = lr * q; else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = lr * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			if ((worldPosition - position).sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
		}
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
	}

	public class RectTransform : Transform
	{
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
		/// <summary>
		/// This stub reads and writes the local position directly; in Unity anchoredPosition is the
		/// pivot's offset from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector2 sizeDelta { get; set; }
		/// <summary>
		/// This stub only changes sizeDelta and anchoredPosition; Unity also moves the anchors to
		/// the given parent edge.
		/// </summary>
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			bool vertical = edge == Edge.Top || edge == Edge.Bottom;
			float sign = edge == Edge.Top || edge == Edge.Right ? -1 : 1;
			float offset = sign * (inset + size * 0.5f);
			if (vertical) { sizeDelta = new Vector2(sizeDelta.x, size); anchoredPosition = new Vector2(anchoredPosition.x, offset); }
			else { sizeDelta = new Vector2(size, sizeDelta.y); anchoredPosition = new Vector2(offset, anchoredPosition.y); }
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// This stub marks a warning only by the "Warning: " prefix on the printed text; Unity logs
		/// the message without a prefix, at warning level.
		/// </summary>
		public static void LogWarning(object message) { Engine.Print("Warning: " + message); }
		public static void LogError(object message) { Engine.Print("Error: " + message); }
		/// <summary>
		/// The context argument is ignored in this stub; Unity uses it to link the message to that
		/// object in the Editor.
		/// </summary>
		public static void LogError(object message, Object context) { LogError(message); }
		/// <summary>
		/// Empty body in this stub, so nothing is drawn; Unity draws the line in the Scene view for
		/// the given duration.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}
}
