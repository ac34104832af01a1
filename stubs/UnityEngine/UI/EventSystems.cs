// Stand-in for Unity's UnityEngine.EventSystems: event data, handler interfaces, ExecuteEvents, EventSystem,
// EventTrigger and raycasters. Pointer events come from the host's commands (stubs/Player).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system passed in is ignored; selectedObject always reads and sets
		/// EventSystem.current, while Unity uses the system given here.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
		public bool used { get; private set; }
		public void Use() => used = true;
		public GameObject selectedObject { get => EventSystem.current?.currentSelectedGameObject; set => EventSystem.current?.SetSelectedGameObject(value); }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public int clickCount { get; set; } = 1;
		public float clickTime { get; set; }
		public bool dragging { get; set; }
		public int pointerId { get; set; } = -1;
		public Vector2 scrollDelta { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public bool eligibleForClick { get; set; }
		public Camera enterEventCamera => pointerCurrentRaycast.module?.eventCamera;
		/// <summary>
		/// Reuses the camera of the current raycast; Unity takes it from pointerPressRaycast, which
		/// can differ once the pointer has moved off the pressed object.
		/// </summary>
		public Camera pressEventCamera => enterEventCamera;
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;
		public bool isValid => module != null && gameObject != null;
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, e) => h.OnPointerEnter((PointerEventData)e);
		public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, e) => h.OnPointerExit((PointerEventData)e);
		public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, e) => h.OnPointerDown((PointerEventData)e);
		public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, e) => h.OnPointerUp((PointerEventData)e);
		public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, e) => h.OnPointerClick((PointerEventData)e);
		public static EventFunction<IBeginDragHandler> beginDragHandler => (h, e) => h.OnBeginDrag((PointerEventData)e);
		public static EventFunction<IDragHandler> dragHandler => (h, e) => h.OnDrag((PointerEventData)e);
		public static EventFunction<IEndDragHandler> endDragHandler => (h, e) => h.OnEndDrag((PointerEventData)e);
		public static EventFunction<IScrollHandler> scrollHandler => (h, e) => h.OnScroll((PointerEventData)e);
		public static EventFunction<ISelectHandler> selectHandler => (h, e) => h.OnSelect(e);
		public static EventFunction<IDeselectHandler> deselectHandler => (h, e) => h.OnDeselect(e);
		public static EventFunction<ISubmitHandler> submitHandler => (h, e) => h.OnSubmit(e);

		/// <summary>Calls the handler on every active component of the object that implements it.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData data, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
			foreach (T h in handlers)
			{
				try { functor(h, data); } catch (Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}
		/// <summary>Walks up from the object to the first one that handles the event, and runs it there.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData data, EventFunction<T> functor) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			if (handler != null) Execute(handler, data, functor);
			return handler;
		}
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root?.transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
			return null;
		}
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public GameObject firstSelectedGameObject;
		public bool sendNavigationEvents = true;
		protected override void OnEnable() { current = this; }
		protected override void OnDisable() { if (current == this) current = null; }
		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
		public void SetSelectedGameObject(GameObject selected, BaseEventData data)
		{
			// Nothing stops a select or deselect handler from calling this again while it runs;
			// Unity logs an error and ignores such a nested call.
			if (selected == currentSelectedGameObject) return;
			ExecuteEvents.Execute(currentSelectedGameObject, data, ExecuteEvents.deselectHandler);
			currentSelectedGameObject = selected;
			ExecuteEvents.Execute(selected, data, ExecuteEvents.selectHandler);
		}
		/// <summary>The pointer is over UI when a UI element under the mouse blocks raycasts.</summary>
		public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
		/// <summary>
		/// The pointer id is ignored: each call raycasts afresh at Input.mousePosition and any hit
		/// counts, whereas Unity asks the input module about that pointer's last known target.
		/// </summary>
		public bool IsPointerOverGameObject(int pointerId)
		{
			var results = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
			return results.Count > 0;
		}
		public void RaycastAll(PointerEventData data, List<RaycastResult> results)
		{
			results.Clear();
			foreach (BaseRaycaster r in FindObjectsOfType<BaseRaycaster>()) r.Raycast(data, results);
			// Orders hits by canvas sortingOrder, then by depth, both highest first; Unity also
			// compares sorting layers, raycaster priority and distance.
			results.Sort((a, b) => b.sortingOrder != a.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
		}
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }
	}

	/// <summary>
	/// Unlike Unity's, this module reads no input and sends no events.
	/// </summary>
	public class StandaloneInputModule : UIBehaviour { }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

	/// <summary>
	/// Handles fewer events than Unity's EventTrigger: entries for Drop, UpdateSelected, Move,
	/// InitializePotentialDrag, Submit and Cancel are never run.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IScrollHandler, ISelectHandler, IDeselectHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();
		void Run(EventTriggerType id, BaseEventData data) { foreach (Entry e in triggers.ToList()) if (e.eventID == id) e.callback.Invoke(data); }
		public virtual void OnPointerEnter(PointerEventData d) => Run(EventTriggerType.PointerEnter, d);
		public virtual void OnPointerExit(PointerEventData d) => Run(EventTriggerType.PointerExit, d);
		public virtual void OnPointerDown(PointerEventData d) => Run(EventTriggerType.PointerDown, d);
		public virtual void OnPointerUp(PointerEventData d) => Run(EventTriggerType.PointerUp, d);
		public virtual void OnPointerClick(PointerEventData d) => Run(EventTriggerType.PointerClick, d);
		public virtual void OnDrag(PointerEventData d) => Run(EventTriggerType.Drag, d);
		public virtual void OnBeginDrag(PointerEventData d) => Run(EventTriggerType.BeginDrag, d);
		public virtual void OnEndDrag(PointerEventData d) => Run(EventTriggerType.EndDrag, d);
		public virtual void OnScroll(PointerEventData d) => Run(EventTriggerType.Scroll, d);
		public virtual void OnSelect(BaseEventData d) => Run(EventTriggerType.Select, d);
		public virtual void OnDeselect(BaseEventData d) => Run(EventTriggerType.Deselect, d);
	}
}
