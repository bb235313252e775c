// Stand-in for the Unity engine (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI): events with
// listeners, pointer events delivered through ExecuteEvents, raycasters, and the UI widgets that hold their
// state (a Button invokes onClick when interactable). Pointer is the stand-in's input module, driven by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>A call set up in an asset: a method of an object, with an optional argument.</summary>
	public class PersistentCall
	{
		public Object target;
		public string method;
		public object argument;

		internal void Invoke(object dynamicArg)
		{
			if (Object.IsNull(target)) return;
			MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(x => x.Name == method).OrderBy(x => x.GetParameters().Length).LastOrDefault(x => x.GetParameters().Length <= 1);
			if (m == null) { GameObject go = target as GameObject; if (go != null) go.SendMessage(method, argument ?? dynamicArg); return; }
			object arg = argument ?? dynamicArg;
			if (m.GetParameters().Length == 1 && arg != null && m.GetParameters()[0].ParameterType == typeof(int)) arg = Convert.ToInt32(arg);
			try { m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
	}

	public abstract class UnityEventBase
	{
		internal readonly List<PersistentCall> persistent = new List<PersistentCall>();
	}

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke()
		{
			foreach (PersistentCall c in persistent.ToList()) c.Invoke(null);
			foreach (UnityAction a in calls.ToList()) a();
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg)
		{
			foreach (PersistentCall c in persistent.ToList()) c.Invoke(arg);
			foreach (UnityAction<T0> a in calls.ToList()) a(arg);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }

	public abstract class AbstractEventData
	{
		/// <summary>
		/// Reset does nothing in this stub, while Unity's AbstractEventData.Reset clears the
		/// event's used flag.
		/// </summary>
		public virtual void Reset() { }
	}

	public class BaseEventData : AbstractEventData
	{
		/// <summary>
		/// The event system argument is ignored in this stub, while Unity's BaseEventData keeps it
		/// to back its selection and input-module properties.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public bool dragging { get; set; }
		public int pointerId { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public BaseRaycaster module;
		public float distance;
		public float index;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
	}

	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		void OnEnable() { current = this; }
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }
	}

	public class PhysicsRaycaster : BaseRaycaster
	{
		public LayerMask eventMask = -1;
		public override Camera eventCamera { get { return GetComponent<Camera>(); } }
		public int finalEventMask { get { return eventCamera == null ? -1 : eventCamera.cullingMask & eventMask; } }
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Camera cam = eventCamera;
			if (cam == null) return;
			foreach (RaycastHit h in Physics.RaycastAll(cam.ScreenPointToRay(eventData.position), cam.farClipPlane - cam.nearClipPlane, finalEventMask))
				resultAppendList.Add(new RaycastResult { gameObject = h.collider.gameObject, module = this, distance = h.distance, worldPosition = h.point, worldNormal = h.normal, index = resultAppendList.Count });
		}
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, e) => h.OnPointerDown((PointerEventData)e); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, e) => h.OnPointerUp((PointerEventData)e); } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, e) => h.OnPointerClick((PointerEventData)e); } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, e) => h.OnBeginDrag((PointerEventData)e); } }
		public static EventFunction<IDragHandler> dragHandler { get { return (h, e) => h.OnDrag((PointerEventData)e); } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, e) => h.OnEndDrag((PointerEventData)e); } }

		static bool Handles<T>(Component c) { return c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled); }

		/// <summary>Calls the function on every enabled handler of T on the target object.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null) return false;
			List<Component> handlers = target.components.Where(Handles<T>).ToList();
			// As in Unity, a handler that throws is logged and the others still run.
			foreach (Component c in handlers)
				try { functor((T)(object)c, eventData); } catch (Exception e) { Engine.LogException(e); }
			return handlers.Count > 0;
		}

		/// <summary>The object itself or its nearest parent that has a handler of T.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
				if (t.gameObject.components.Any(Handles<T>)) return t.gameObject;
			return null;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			if (handler != null) Execute(handler, eventData, functor);
			return handler;
		}
	}

	/// <summary>
	/// The stand-in's input module: fingers (pointer ids) pressed at a screen point (raycast through the scene's raycasters)
	/// or on a named object (UI), moved in steps and released, with Unity's down/up/click/drag events.
	/// </summary>
	public static class Pointer
	{
		static readonly Dictionary<int, PointerEventData> fingers = new Dictionary<int, PointerEventData>();
		public static float DragThreshold = 10;

		public static GameObject RaycastAt(Vector2 position, out RaycastResult hit)
		{
			List<RaycastResult> results = new List<RaycastResult>();
			PointerEventData probe = new PointerEventData(EventSystem.current) { position = position };
			foreach (GameObject go in Engine.Roots.SelectMany(r => r.GetComponentsInChildren<BaseRaycaster>().Select(c => c.gameObject)).Distinct().ToList())
				foreach (BaseRaycaster rc in go.GetComponents<BaseRaycaster>())
					if (rc.isActiveAndEnabled) rc.Raycast(probe, results);
			hit = results.OrderBy(r => r.distance).FirstOrDefault();
			return hit.gameObject;
		}

		public static void Down(Vector2 position, GameObject target = null, int id = 0)
		{
			RaycastResult hit = new RaycastResult();
			if (target == null) target = RaycastAt(position, out hit);
			else hit = new RaycastResult { gameObject = target };
			PointerEventData data = new PointerEventData(EventSystem.current) { pointerId = id, position = position, pressPosition = position, pointerCurrentRaycast = hit, pointerPressRaycast = hit };
			fingers[id] = data;
			Input.AddTouch(id, position, TouchPhase.Began);
			// Unlike Unity's input modules, this stub sends no pointer-enter, pointer-exit or
			// initialize-potential-drag events, either on press or on move.
			GameObject press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			data.pointerPress = press ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
		}

		public static void Move(Vector2 position, int id = 0)
		{
			PointerEventData data;
			if (!fingers.TryGetValue(id, out data)) return;
			data.delta = position - data.position;
			data.position = position;
			Input.AddTouch(id, position, TouchPhase.Moved);
			RaycastResult hit;
			RaycastAt(position, out hit);
			data.pointerCurrentRaycast = hit;
			if (data.pointerDrag == null) return;
			if (!data.dragging && (position - data.pressPosition).magnitude >= DragThreshold)
			{
				data.dragging = true;
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
			}
			if (data.dragging && data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
		}

		public static void Up(int id = 0)
		{
			PointerEventData d;
			if (!fingers.TryGetValue(id, out d)) return;
			fingers.Remove(id);
			d.delta = Vector2.zero;
			Input.AddTouch(id, d.position, TouchPhase.Ended);
			if (d.pointerPress != null) ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
			if (!d.dragging && d.pointerPress != null)
			{
				// The click goes to the click handler above the pressed object, whatever lies
				// under the finger at release, while Unity's modules click only when the release
				// is over the same handler as the press.
				GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(d.pointerPressRaycast.gameObject);
				if (click != null) ExecuteEvents.Execute(click, d, ExecuteEvents.pointerClickHandler);
			}
			if (d.dragging && d.pointerDrag != null) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
			d.dragging = false;
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;
	using UnityEngine.Events;

	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; }
		public virtual bool raycastTarget { get; set; }
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
		protected Graphic() { color = Color.white; raycastTarget = true; }
		/// <summary>
		/// The alpha is set at once and duration and ignoreTimeScale are ignored, while Unity fades
		/// the alpha over the given duration.
		/// </summary>
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
	}

	public class MaskableGraphic : Graphic { }
	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get; set; }
	}
	public class RawImage : MaskableGraphic { public Texture texture { get; set; } }
	public class Text : MaskableGraphic { public virtual string text { get; set; } }

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		bool isInteractable = true;
		public bool interactable { get { return isInteractable; } set { isInteractable = value; } }
		Image img;
		// The editor gives a new selectable the Image on its object as its graphic.
		public Image image { get { return img ?? GetComponent<Image>(); } set { img = value; } }
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent clicked = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Unity's Button also requires the left mouse button and checks parent CanvasGroups,
			// while this stub ignores which button was used.
			if (interactable && isActiveAndEnabled) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		bool on;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public bool isOn { get { return on; } set { if (on != value) { on = value; onValueChanged.Invoke(value); } } }
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && isActiveAndEnabled) isOn = !isOn;
		}
	}

	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		float current;
		public float minValue { get; set; }
		public float maxValue { get; set; }
		/// <summary>
		/// The setter only clamps here, while Unity's Slider also rounds when wholeNumbers is set
		/// and invokes onValueChanged when the value changes.
		/// </summary>
		public virtual float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
		public Slider() { maxValue = 1; }
		// Dragging along the slider's width sets its value (a screen-space canvas: positions are screen points).
		public void OnDrag(PointerEventData eventData)
		{
			RectTransform rect = GetComponent<RectTransform>();
			float left = rect.position.x - rect.sizeDelta.x / 2;
			if (interactable) value = Mathf.Lerp(minValue, maxValue, (eventData.position.x - left) / rect.sizeDelta.x);
		}
		/// <summary>
		/// The body is empty in this stub, while Unity's Slider turns off the drag threshold for
		/// the event, so a drag on a slider starts at once.
		/// </summary>
		public void OnInitializePotentialDrag(PointerEventData eventData) { }
	}
}
