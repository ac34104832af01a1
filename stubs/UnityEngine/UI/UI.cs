// Stand-in for Unity's UnityEngine.UI: graphics (no drawing, their state is kept), selectables that raise
// their UnityEvents on the host's pointer events, layout helpers and raycasting over RectTransforms.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local)) return false;
			return rect.rect.Contains(local);
		}
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// Projects at depth zero instead of onto the rect's plane and always returns true;
			// Unity casts a ray onto the plane and returns false on a miss.
			Vector3 world = cam == null ? ScreenToCanvas(rect, screenPoint) : cam.ScreenToWorldPoint(screenPoint);
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = cam == null ? ScreenToCanvas(rect, screenPoint) : cam.ScreenToWorldPoint(screenPoint);
			return true;
		}
		/// <summary>For an overlay canvas the root canvas's world space is the screen, with its origin at the centre.</summary>
		static Vector3 ScreenToCanvas(RectTransform rect, Vector2 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0);
		/// <summary>
		/// Without a camera this shifts the point by half the screen; in Unity a null camera leaves
		/// screen and world coordinates equal.
		/// </summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? new Vector2(worldPoint.x + Screen.width / 2f, worldPoint.y + Screen.height / 2f) : (Vector2)cam.WorldToScreenPoint(worldPoint);
	}
}

namespace UnityEngine.UI
{
	public static class GraphicRegistry
	{
		static readonly Dictionary<Canvas, List<Graphic>> byCanvas = new Dictionary<Canvas, List<Graphic>>();
		/// <summary>
		/// Searches the canvas's children on each call, skipping graphics on the list that
		/// UnregisterGraphicForCanvas fills and RegisterGraphicForCanvas empties; Unity lists only
		/// graphics registered when enabled.
		/// </summary>
		public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas) =>
			canvas.GetComponentsInChildren<Graphic>().Where(g => g.canvas == canvas && g.raycastTarget && !(byCanvas.TryGetValue(canvas, out var ex) && ex.Contains(g))).ToList();
		public static void UnregisterGraphicForCanvas(Canvas c, Graphic graphic) { if (c == null) return; if (!byCanvas.TryGetValue(c, out var l)) byCanvas[c] = l = new List<Graphic>(); l.Add(graphic); }
		public static void RegisterGraphicForCanvas(Canvas c, Graphic graphic) { if (c != null && byCanvas.TryGetValue(c, out var l)) l.Remove(graphic); }
	}

	public class VertexHelper { public void Clear() { } public void AddUIVertexQuad(UIVertex[] verts) { } public int currentVertCount => 0; }
	public struct UIVertex { public Vector3 position; public Color32 color; public Vector4 uv0; }
	public class TextGenerationSettings { public int fontSize; public bool resizeTextForBestFit; public Font font; public Vector2 generationExtents; }
	public class TextGenerator
	{
		public IList<UIVertex> verts { get; } = new List<UIVertex>();
		public int characterCountVisible { get; private set; }
		public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context) { characterCountVisible = str?.Length ?? 0; return true; }
	}

	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		public virtual Color color { get => m_Color; set => m_Color = value; }
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
		/// <summary>
		/// Only the sibling index, so graphics under different parents can tie; Unity's depth is
		/// the draw order across the whole canvas.
		/// </summary>
		public int depth => transform.GetSiblingIndex();
		public virtual void SetAllDirty() { }
		[NonSerialized] UnityAction dirtyVertices;
		public void RegisterDirtyVerticesCallback(UnityAction action) => dirtyVertices += action;
		public void UnregisterDirtyVerticesCallback(UnityAction action) => dirtyVertices -= action;
		public virtual void SetVerticesDirty() => dirtyVertices?.Invoke();
		public virtual void SetLayoutDirty() { }
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
		public float pixelsPerUnit => 1f;
		public Vector2 PixelAdjustPoint(Vector2 p) => p;
		protected virtual void OnPopulateMesh(VertexHelper vh) { }
		protected virtual void OnTransformParentChanged() { }
		protected virtual void OnCanvasHierarchyChanged() { }
		/// <summary>
		/// Checks every filter and CanvasGroup up to the root; Unity stops at a group with
		/// ignoreParentGroups and at a canvas that overrides sorting.
		/// </summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera) =>
			GetComponentsInParent<ICanvasRaycastFilter>().All(f => !(f is Behaviour b && !b.isActiveAndEnabled) && f.IsRaycastLocationValid(sp, eventCamera))
			&& GetComponentsInParent<CanvasGroup>().All(g => g.blocksRaycasts);
	}
	public abstract class MaskableGraphic : Graphic { public bool maskable = true; }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		/// <summary>
		/// Shares the sprite field; in Unity an override sprite is shown while sprite itself stays
		/// unchanged.
		/// </summary>
		public Sprite overrideSprite { get => m_Sprite; set => m_Sprite = value; }
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1f;
		public bool preserveAspect;
		public void SetNativeSize() { if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = m_Sprite.rect.size; }
	}

	public class RawImage : MaskableGraphic { public Texture texture; public Rect uvRect = new Rect(0, 0, 1, 1); }

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get => m_Text; set { if (m_Text == (value ?? "")) return; m_Text = value ?? ""; SetVerticesDirty(); } }
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10, resizeTextMaxSize = 40;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;
		public float lineSpacing = 1f;
		protected bool m_DisableFontTextureRebuiltCallback;
		public TextGenerator cachedTextGenerator { get; } = new TextGenerator();
		public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings { fontSize = fontSize, font = font, generationExtents = extents, resizeTextForBestFit = resizeTextForBestFit };
		/// <summary>
		/// Ignores the font: "Hi" at fontSize 14 gives 28, and preferredHeight counts lines, so
		/// "a\nb" at 14 gives 28 with lineSpacing unused; Unity measures glyphs.
		/// </summary>
		public float preferredWidth => text.Length * fontSize;
		public float preferredHeight => fontSize * (1 + text.Count(c => c == '\n'));
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
		/// <summary>
		/// All states are white, so no tint shows; Unity's default darkens pressed and disabled and
		/// makes disabled half transparent.
		/// </summary>
		public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, selectedColor = Color.white, disabledColor = Color.white, colorMultiplier = 1, fadeDuration = 0.1f };
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public Graphic targetGraphic;
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		public Transition transition = Transition.ColorTint;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
		public virtual bool IsInteractable() => m_Interactable && GetComponentsInParent<CanvasGroup>().All(g => g.interactable);
		public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) EventSystem.current?.SetSelectedGameObject(gameObject, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
		public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
		public Selectable FindSelectableOnDown() => null;
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke(); }
		public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		public ToggleGroup group
		{
			get => m_Group;
			set { m_Group?.UnregisterToggle(this); m_Group = value; if (value != null && isActiveAndEnabled) value.RegisterToggle(this); }
		}
		public bool isOn { get => m_IsOn; set => Set(value, true); }
		public void SetIsOnWithoutNotify(bool value) => Set(value, false);
		void Set(bool value, bool notify)
		{
			if (m_IsOn == value) return;
			if (m_Group != null && !value && !m_Group.allowSwitchOff && m_Group.ActiveToggles().All(t => t == this) && isActiveAndEnabled) return;
			m_IsOn = value;
			if (value && m_Group != null) m_Group.NotifyToggleOn(this, notify);
			// Enables or disables the checkmark; Unity fades its alpha instead and leaves it
			// enabled.
			if (graphic != null) graphic.enabled = value;
			if (notify) onValueChanged.Invoke(m_IsOn);
		}
		protected override void OnEnable() { m_Group?.RegisterToggle(this); }
		protected override void OnDisable() { m_Group?.UnregisterToggle(this); }
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn; }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		readonly List<Toggle> toggles = new List<Toggle>();
		internal void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
		internal void UnregisterToggle(Toggle t) => toggles.Remove(t);
		internal void NotifyToggleOn(Toggle on, bool notify)
		{
			foreach (Toggle t in toggles.ToList()) if (t != on) { if (notify) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
		}
		public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
		public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
		public void SetAllTogglesOff(bool sendCallback = true) { bool was = allowSwitchOff; allowSwitchOff = true; foreach (Toggle t in toggles.ToList()) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); } allowSwitchOff = was; }
	}

	public class Slider : Selectable, IDragHandler
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		[SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
		public bool wholeNumbers;
		public Direction direction;
		public RectTransform fillRect, handleRect;
		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
		public float value { get => wholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
		public float normalizedValue { get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		public void SetValueWithoutNotify(float v) => Set(v, false);
		void Set(float v, bool notify)
		{
			float n = Mathf.Clamp(v, m_MinValue, m_MaxValue);
			if (wholeNumbers) n = Mathf.Round(n);
			if (m_Value == n) return;
			m_Value = n;
			if (notify) onValueChanged.Invoke(n);
		}
		/// <summary>
		/// Dragging leaves the value alone and fillRect and handleRect never move; Unity sets the
		/// value from the pointer's position.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData) { }
	}

	public class Scrollbar : Selectable
	{
		[Serializable] public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged = new ScrollEvent();
		[SerializeField] float m_Value;
		public float size = 0.2f;
		public float value { get => m_Value; set { float v = Mathf.Clamp01(value); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); } }
		public void SetValueWithoutNotify(float v) => m_Value = Mathf.Clamp01(v);
	}

	public class ScrollRect : UIBehaviour, IScrollHandler, IDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true;
		public float scrollSensitivity = 1f;
		public Scrollbar horizontalScrollbar, verticalScrollbar;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		Vector2 normalized = new Vector2(0, 1);
		/// <summary>
		/// Content never moves here; in Unity this position follows content within the viewport,
		/// and setting it moves content.
		/// </summary>
		public Vector2 normalizedPosition { get => normalized; set { normalized = value; onValueChanged.Invoke(value); } }
		public float horizontalNormalizedPosition { get => normalized.x; set => normalizedPosition = new Vector2(value, normalized.y); }
		public float verticalNormalizedPosition { get => normalized.y; set => normalizedPosition = new Vector2(normalized.x, value); }
		public Vector2 velocity { get; set; }
		public void StopMovement() => velocity = Vector2.zero;
		/// <summary>
		/// Steps by a tenth per scroll unit, vertical only, ignoring scrollSensitivity: 0.5 with
		/// scrollDelta.y of 1 gives 0.6; Unity moves content by scrollDelta times scrollSensitivity
		/// in pixels.
		/// </summary>
		public virtual void OnScroll(PointerEventData data) { if (vertical) verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition + data.scrollDelta.y * 0.1f); }
		public virtual void OnDrag(PointerEventData data) { }
	}

	public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public Sprite image;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		public Text captionText, itemText;
		public Image captionImage;
		public RectTransform template;
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		[SerializeField] int m_Value;
		[NonSerialized] public bool expanded;
		public int value { get => m_Value; set => Set(value, true); }
		public void SetValueWithoutNotify(int v) => Set(v, false);
		void Set(int v, bool notify)
		{
			v = options.Count == 0 ? 0 : Mathf.Clamp(v, 0, options.Count - 1);
			if (m_Value == v && Application.isPlaying) { RefreshShownValue(); if (m_Value == v) return; }
			m_Value = v;
			RefreshShownValue();
			if (notify) onValueChanged.Invoke(v);
		}
		public void RefreshShownValue()
		{
			if (captionText != null) captionText.text = options.Count > m_Value ? options[m_Value].text ?? "" : "";
			if (captionImage != null) captionImage.sprite = options.Count > m_Value ? options[m_Value].image : null;
		}
		public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
		public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
		public void AddOptions(List<Sprite> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
		public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
		/// <summary>
		/// Only flips the flag; unlike Unity, no option list is built from template.
		/// </summary>
		public void Show() => expanded = true;
		public void Hide() => expanded = false;
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) expanded = !expanded; }
		public virtual void OnSubmit(BaseEventData eventData) => Show();
		public virtual void OnCancel(BaseEventData eventData) => Hide();
	}

	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public SubmitEvent onSubmit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public Text textComponent;
		public Graphic placeholder;
		public ContentType contentType;
		public LineType lineType;
		public int characterLimit;
		public bool readOnly;
		[SerializeField] string m_Text = "";
		[NonSerialized] bool focused;
		public bool isFocused => focused;
		public string text { get => m_Text; set => Set(value, true); }
		public void SetTextWithoutNotify(string v) => Set(v, false);
		void Set(string v, bool notify)
		{
			v ??= "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (m_Text == v) return;
			m_Text = v;
			if (textComponent != null) textComponent.text = contentType == ContentType.Password ? new string('*', v.Length) : v;
			if (placeholder != null) placeholder.enabled = v.Length == 0;
			if (notify) onValueChanged.Invoke(v);
		}
		/// <summary>
		/// Focus is only a flag: there is no caret or typing, so text changes only through text or
		/// SetTextWithoutNotify.
		/// </summary>
		public void ActivateInputField() { focused = true; Select(); }
		public void DeactivateInputField() { if (!focused) return; focused = false; onEndEdit.Invoke(m_Text); }
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) ActivateInputField(); }
		public override void OnSelect(BaseEventData eventData) => ActivateInputField();
		public virtual void OnSubmit(BaseEventData eventData) { onSubmit.Invoke(m_Text); DeactivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
		public ScaleMode uiScaleMode;
		public ScreenMatchMode screenMatchMode;
		public Vector2 referenceResolution = new Vector2(1920, 1080);
		public float matchWidthOrHeight;
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
	}

	public class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects { None, TwoD, ThreeD, All }
		public bool ignoreReversedGraphics = true;
		public BlockingObjects blockingObjects;
		public override Camera eventCamera
		{
			get
			{
				Canvas c = GetComponent<Canvas>();
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null) return;
			foreach (Graphic g in GraphicRegistry.GetGraphicsForCanvas(canvas))
				if (g.isActiveAndEnabled && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, eventCamera) && g.Raycast(eventData.position, eventCamera))
					resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, module = this, depth = g.depth, sortingOrder = canvas.sortingOrder, screenPosition = eventData.position });
		}
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Both do nothing and layout groups never arrange their children; only ContentSizeFitter
		/// below changes sizes.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
	public abstract class LayoutGroup : UIBehaviour { public RectOffset padding = new RectOffset(); public TextAnchor childAlignment; }
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; public bool childControlWidth, childControlHeight, childForceExpandWidth, childForceExpandHeight; }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize = new Vector2(100, 100), spacing; public int constraintCount; }
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode horizontalFit, verticalFit;
		/// <summary>Unity fits the rect in its layout pass before drawing; here at the end of each frame, to its Text's preferred size.</summary>
		void LateUpdate()
		{
			// Only a Text on this object is measured and MinSize acts as Unconstrained; Unity asks
			// every layout element on the object.
			if (!(GetComponent<Text>() is Text text) || !(transform is RectTransform rt)) return;
			if (horizontalFit == FitMode.PreferredSize) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, text.preferredWidth);
			if (verticalFit == FitMode.PreferredSize) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, text.preferredHeight);
		}
	}
	public class LayoutElement : UIBehaviour { public bool ignoreLayout; public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1; }
	/// <summary>
	/// Neither mask clips or filters raycasts, so hidden children still get pointer events; Unity's
	/// masks reject hits outside their area.
	/// </summary>
	public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
	public class RectMask2D : UIBehaviour { }
	public class Shadow : UIBehaviour { public Color effectColor = new Color(0, 0, 0, 0.5f); public Vector2 effectDistance = new Vector2(1, -1); }
	public class Outline : Shadow { }
}

namespace UnityEngine
{
	[Serializable] public class RectOffset { public int left, right, top, bottom; public RectOffset() { } public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; } }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }
}
