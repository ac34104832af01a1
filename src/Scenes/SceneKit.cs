/*
 * Builds scene and prefab objects in code, in place of the scene and prefab files: plain and UI objects,
 * an overlay canvas, text, images, buttons, sliders and toggles with their handlers wired, and blank
 * placeholder art.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds Unity objects and UI widgets from code so scene builders can assemble whole hierarchies
/// without scene or prefab files. Obj makes plain objects and UI makes objects that carry a
/// RectTransform. The widget helpers start from UI, add their component, and attach a listener only
/// when one is passed. Canvas builds on Stretch, Button and Input build on Text, and Image takes
/// its sprite from Blank. Trigger and Field wire event entries and private fields after an object
/// exists.
/// </summary>
public static class SceneKit
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the child keeps the local position, rotation and scale it
        // was created with instead of being offset to hold its world pose. A null parent leaves
        // the object at the scene root.
        if (parent != null) go.transform.SetParent(parent, false);
        // When active is false, scripts added to the object later do not get OnEnable until the
        // object is activated.
        go.SetActive(active);
        return go;
    }

    public static GameObject UI(string name, Transform parent, bool active = true)
    {
        // Passing typeof(RectTransform) makes Unity give the object a RectTransform in place of a
        // Transform. The (RectTransform) casts on transform throughout the scene builders depend
        // on this.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A full-screen object: anchored to its parent's edges.</summary>
    public static GameObject Stretch(string name, Transform parent, bool active = true)
    {
        GameObject go = UI(name, parent, active);
        RectTransform rt = (RectTransform)go.transform;
        // Anchors at 0,0 and 1,1 with a zero sizeDelta make the rect exactly match the parent's
        // rect, because sizeDelta is the size added beyond the anchor span.
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        return go;
    }

    public static Canvas Canvas(string name, int sortingOrder = 0, Transform parent = null)
    {
        GameObject go = Stretch(name, parent);
        // A canvas with no parent is a root canvas, so the stretch anchors set by Stretch cannot
        // apply to it.
        if (parent == null)
        {
            // A root canvas's rect is the screen: Unity keeps its anchors at the corner and its size in sizeDelta.
            RectTransform rt = (RectTransform)go.transform;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            // For example, a 1920×1080 screen gives a sizeDelta of (1920, 1080) with both anchors
            // at (0, 0).
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        }
        Canvas canvas = go.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = sortingOrder;
        go.AddComponent<CanvasScaler>().uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        // The canvas needs its GraphicRaycaster, together with the EventSystem, for its buttons,
        // sliders and triggers to receive pointer events.
        go.AddComponent<GraphicRaycaster>();
        return canvas;
    }

    public static EventSystem EventSystem()
    {
        GameObject go = Obj("EventSystem");
        // The input module turns mouse and keyboard input into the events that the EventSystem
        // sends to whatever the raycasters hit.
        go.AddComponent<StandaloneInputModule>();
        return go.AddComponent<EventSystem>();
    }

    public static CanvasGroup Group(GameObject go, float alpha = 1f)
    {
        CanvasGroup group = go.AddComponent<CanvasGroup>();
        group.alpha = alpha;
        // The alpha value sets all three properties. An alpha of 0 hides the object and also stops
        // it from taking clicks or input. Any alpha above 0 makes it visible, interactable and
        // raycast-blocking. The panel builders pass 0 for panels that start hidden.
        group.interactable = group.blocksRaycasts = alpha > 0;
        return group;
    }

    public static Text Text(string name, Transform parent, string text = "", bool translate = false)
    {
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        // The initial text also becomes the TranslationText key. Button labels and other
        // translated texts are therefore created with their key as their text.
        if (translate) t.gameObject.AddComponent<TranslationText>().key = text;
        return t;
    }

    public static Image Image(string name, Transform parent, string sprite = null)
    {
        Image image = UI(name, parent).AddComponent<Image>();
        // With no sprite name, the Image has no sprite and draws as a plain colored rect.
        if (sprite != null) image.sprite = Blank(sprite);
        return image;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick = null, string label = null)
    {
        Button button = UI(name, parent).AddComponent<Button>();
        // One Image serves as the button's visual, its transition target and its raycast surface.
        // Switch, Category and other builders read it back later with GetComponent<Image>.
        button.targetGraphic = button.gameObject.AddComponent<Image>();
        if (onClick != null) button.onClick.AddListener(onClick);
        // The label child is always named "Text" and is translated. LinkButton finds it by that
        // name.
        if (label != null) Text("Text", button.transform, label, true);
        return button;
    }

    public static Slider Slider(string name, Transform parent, float value = 0f, UnityAction<float> onChanged = null)
    {
        Slider slider = UI(name, parent).AddComponent<Slider>();
        // At this point the slider still has its default 0–1 range, so the value is clamped into
        // that range. FrameSlider sets its range and then sets the value again for this reason.
        // The listener is added afterwards, so setting the initial value does not invoke it.
        slider.value = value;
        if (onChanged != null) slider.onValueChanged.AddListener(onChanged);
        return slider;
    }

    public static Toggle Toggle(string name, Transform parent, bool isOn = false, UnityAction<bool> onChanged = null)
    {
        Toggle toggle = UI(name, parent).AddComponent<Toggle>();
        // Setting the state without notifying keeps the initial state from invoking any listener.
        toggle.SetIsOnWithoutNotify(isOn);
        if (onChanged != null) toggle.onValueChanged.AddListener(onChanged);
        return toggle;
    }

    public static Dropdown Dropdown(string name, Transform parent, UnityAction<int> onChanged = null)
    {
        Dropdown dropdown = UI(name, parent).AddComponent<Dropdown>();
        // The caption Text shows the selected option. Callers can find it under the dropdown as
        // "Label".
        dropdown.captionText = Text("Label", dropdown.transform);
        if (onChanged != null) dropdown.onValueChanged.AddListener(onChanged);
        return dropdown;
    }

    public static InputField Input(string name, Transform parent, UnityAction<string> onEndEdit = null)
    {
        InputField field = UI(name, parent).AddComponent<InputField>();
        field.textComponent = Text("Text", field.transform);
        // The placeholder is a second Text under the field, shown while the field is empty. The
        // textComponent shows what the user types.
        field.placeholder = Text("Placeholder", field.transform);
        if (onEndEdit != null) field.onEndEdit.AddListener(onEndEdit);
        return field;
    }

    /// <summary>An EventTrigger entry, as a scene file wires one.</summary>
    public static void Trigger(GameObject go, EventTriggerType type, UnityAction<BaseEventData> action)
    {
        // An existing EventTrigger is reused, so repeated calls on one object add entries to one
        // trigger. For example, Settings puts three entries on the underground area image.
        EventTrigger trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(action);
        trigger.triggers.Add(entry);
    }

    /// <summary>A private serialized field, as the scene file sets it.</summary>
    public static void Field(Object target, string name, object value) =>
        target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>Missing art: a blank sprite with a name.</summary>
    public static Sprite Blank(string name)
    {
        // Each call creates a new 4×4 texture with a full-size rect and a centered pivot. The
        // texture and the sprite share the given name, so the placeholders can be told apart.
        Sprite sprite = Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
