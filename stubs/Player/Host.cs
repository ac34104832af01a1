// Stand-in for the Unity player host: runs frames and turns a person's commands (or a test's calls) into
// the input and UI events Unity would deliver.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
	static GameObject hovered;

	/// <summary>Registers the project's scenes and loads scene 0.</summary>
	public static void Start()
	{
		Engine.Init();
		SceneRegistry.RegisterAll();
		SceneManager.LoadNow(Registry.SceneNames[0]);
	}

	public static void Frame(float dt = 1f / 60f) => Engine.Step(dt);
	public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
	/// <summary>Runs frames of simulated time until the condition holds or the time is up.</summary>
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0; t < seconds; t += 1f / 60f)
		{
			if (condition()) return true;
			Frame();
			System.Threading.Thread.Sleep(2);
		}
		return condition();
	}

	/// <summary>An object by its path of names from a scene root, inactive ones included; "name#n" is the n-th (from 0) of that name.</summary>
	public static GameObject Find(string path)
	{
		string[] parts = path.Trim('/').Split('/');
		foreach (Transform root in Named(Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null), parts[0]))
		{
			Transform t = root;
			foreach (string part in parts.Skip(1)) t = t == null ? null : Named(t.Cast<Transform>(), part).FirstOrDefault();
			if (t != null) return t.gameObject;
		}
		throw new ArgumentException("no object at " + path);
	}

	static IEnumerable<Transform> Named(IEnumerable<Transform> ts, string part)
	{
		int i = part.LastIndexOf('#');
		if (i > 0 && int.TryParse(part.Substring(i + 1), out int n)) return ts.Where(t => t.name == part.Substring(0, i)).Skip(n).Take(1);
		return ts.Where(t => t.name == part);
	}

	/// <summary>Whether an active object stands at the path.</summary>
	public static bool Exists(string path)
	{
		try { return Find(path).activeInHierarchy; } catch (ArgumentException) { return false; }
	}

	public static Vector2 ScreenPoint(GameObject go)
	{
		if (go.transform is RectTransform rt)
		{
			Canvas canvas = go.GetComponentInParent<Canvas>()?.rootCanvas;
			Vector3[] c = new Vector3[4];
			rt.GetWorldCorners(c);
			Vector3 mid = (c[0] + c[2]) / 2;
			// a world-space canvas without a camera takes the main camera's events, as its raycaster does
			Camera cam = canvas?.worldCamera ?? (canvas?.renderMode == RenderMode.WorldSpace ? Camera.main : null);
			if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay || cam == null) return RectTransformUtility.WorldToScreenPoint(null, mid);
			return cam.WorldToScreenPoint(mid);
		}
		return Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(go.transform.position) : Vector2.zero;
	}

	static PointerEventData Pointer(GameObject go, PointerEventData.InputButton button) =>
		new PointerEventData(EventSystem.current) { position = ScreenPoint(go), pressPosition = ScreenPoint(go), button = button, pointerPress = go, pointerEnter = go };

	/// <summary>Pointer down, up and click on a UI object, or OnMouseDown/Up/UpAsButton (right: OnMouseOver) on a world object with a collider,
	/// with the mouse button down for one frame in between.</summary>
	public static void Click(string path, bool right = false, Vector2? at = null)
	{
		GameObject go = Find(path);
		KeyCode mouse = right ? KeyCode.Mouse1 : KeyCode.Mouse0;
		// Only a Collider2D marks a world object here, while Unity also sends the OnMouse messages
		// to objects with a 3D Collider.
		bool world = go.GetComponent<Collider2D>() != null && !(go.transform is RectTransform);
		var data = Pointer(go, right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left);
		if (at != null) data.position = data.pressPosition = at.Value;
		Input.mousePosition = data.position;
		Input.Press(mouse);
		Frame();
		// Events go straight to the found object, so an object covered by another still receives
		// them; in Unity the EventSystem's raycast picks the object under the pointer.
		if (world) { if (!right) go.SendMessage("OnMouseDown"); else go.SendMessage("OnMouseOver"); }
		else ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
		Input.Release(mouse);
		Frame();
		if (world) { if (!right) { go.SendMessage("OnMouseUp"); go.SendMessage("OnMouseUpAsButton"); } else go.SendMessage("OnMouseOver"); return; }
		ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
		ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
	}

	/// <summary>Moves the pointer onto an object: exit for the old one, enter (and OnMouseEnter/Over) for the new.</summary>
	public static void Hover(string path)
	{
		GameObject go = path == null ? null : Find(path);
		if (hovered != null && hovered != go)
		{
			ExecuteEvents.ExecuteHierarchy(hovered, Pointer(hovered, 0), ExecuteEvents.pointerExitHandler);
			hovered.SendMessage("OnMouseExit");
		}
		if (go == null) { hovered = null; return; }
		Input.mousePosition = ScreenPoint(go);
		if (hovered != go)
		{
			ExecuteEvents.ExecuteHierarchy(go, Pointer(go, 0), ExecuteEvents.pointerEnterHandler);
			go.SendMessage("OnMouseEnter");
		}
		// OnMouseOver is sent once per Hover call, while Unity sends it every frame the pointer
		// stays over the collider.
		go.SendMessage("OnMouseOver");
		hovered = go;
	}

	public static void Type(string path, string text)
	{
		InputField field = Find(path).GetComponent<InputField>();
		field.ActivateInputField();
		// The whole text is set at once, so onValueChanged fires once, not once per typed
		// character as it does when a person types in Unity.
		field.text = text;
		field.DeactivateInputField();
	}

	public static void Set(string path, string value)
	{
		GameObject go = Find(path);
		if (go.GetComponent<Slider>() is Slider s) s.value = float.Parse(value, CultureInfo.InvariantCulture);
		else if (go.GetComponent<Toggle>() is Toggle t) t.isOn = bool.Parse(value);
		else if (go.GetComponent<Dropdown>() is Dropdown d) d.value = int.Parse(value);
		else if (go.GetComponent<Scrollbar>() is Scrollbar b) b.value = float.Parse(value, CultureInfo.InvariantCulture);
		else throw new ArgumentException(path + " has no Slider, Toggle, Dropdown or Scrollbar");
	}

	/// <summary>Drags an object onto another, or to a screen point "x,y".</summary>
	public static void Drag(string from, string to)
	{
		GameObject a = Find(from);
		string[] xy = to.Split(',');
		var data = Pointer(a, 0);
		Input.mousePosition = data.position;
		Input.Press(KeyCode.Mouse0);
		ExecuteEvents.ExecuteHierarchy(a, data, ExecuteEvents.pointerDownHandler);
		Frames(2);
		data.dragging = true;
		ExecuteEvents.ExecuteHierarchy(a, data, ExecuteEvents.beginDragHandler);
		Vector2 end = xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
			? new Vector2(x, float.Parse(xy[1], CultureInfo.InvariantCulture)) : ScreenPoint(Find(to));
		data.delta = end - data.position;
		data.position = end;
		Input.mousePosition = end;
		ExecuteEvents.ExecuteHierarchy(a, data, ExecuteEvents.dragHandler);
		Frames(2);
		// No initializePotentialDrag is sent on press and no drop reaches the target on release,
		// though Unity's EventSystem sends both; the drag also moves in a single step rather than
		// frame by frame.
		ExecuteEvents.ExecuteHierarchy(a, data, ExecuteEvents.endDragHandler);
		ExecuteEvents.ExecuteHierarchy(a, data, ExecuteEvents.pointerUpHandler);
		Input.Release(KeyCode.Mouse0);
	}

	public static void Key(KeyCode key) { Input.Press(key); Input.Release(key); }

	struct WindowRect { public int left, top, right, bottom; }
	[DllImport("user32.dll")] static extern bool GetWindowRect(IntPtr hWnd, out WindowRect rect);
	[DllImport("user32.dll")] static extern int GetWindowLong(IntPtr hWnd, int index);
	[DllImport("user32.dll")] static extern IntPtr GetForegroundWindow();
	[DllImport("user32.dll")] static extern bool SetForegroundWindow(IntPtr hWnd);

	/// <summary>The program's own window (window 1 of the window manager stand-in) and the frame settings.</summary>
	public static string Window()
	{
		GetWindowRect(1, out WindowRect r);
		return $"window {r.left} {r.top} {r.right} {r.bottom} style=0x{GetWindowLong(1, -16):X8} exstyle=0x{GetWindowLong(1, -20):X} foreground={GetForegroundWindow()}"
			+ $" runInBackground={Application.runInBackground} targetFrameRate={Application.targetFrameRate} vSyncCount={QualitySettings.vSyncCount}";
	}

	/// <summary>Gives the program's window the foreground, as a click on it or Alt+Tab does.</summary>
	public static void Focus() => SetForegroundWindow(1);

	/// <summary>The hierarchy under a path (or every root) with active flags, components and UI values.</summary>
	public static string Tree(string path = null)
	{
		var sb = new StringBuilder();
		IEnumerable<GameObject> roots = path == null
			? Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null).Select(t => t.gameObject)
			: new[] { Find(path) };
		foreach (GameObject root in roots) Write(sb, root, 0);
		return sb.ToString();
	}

	static void Write(StringBuilder sb, GameObject go, int depth)
	{
		sb.Append(new string(' ', depth * 2)).Append(go.name);
		if (!go.activeSelf) sb.Append(" (inactive)");
		var parts = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToList();
		if (parts.Count > 0) sb.Append(" [").Append(string.Join(", ", parts)).Append(']');
		if (go.GetComponent<Text>() is Text text && text.text.Length > 0) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
		if (go.GetComponent<TMP_Text>() is TMP_Text tmp && !string.IsNullOrEmpty(tmp.text)) sb.Append(" \"").Append(tmp.text.Replace("\n", "\\n")).Append('"');
		if (go.GetComponent<Text>() is Text ft && ft.font != null) sb.Append(" font=").Append(ft.font.name);
		if (go.GetComponent<TMP_Text>() is TMP_Text fm && fm.font != null) sb.Append(" font=").Append(fm.font.name);
		if (go.GetComponent<Toggle>() is Toggle t) sb.Append(" isOn=").Append(t.isOn);
		if (go.GetComponent<ScrollRect>() is ScrollRect sr) sb.Append(" scroll=").Append(sr.horizontalNormalizedPosition.ToString("0.##", CultureInfo.InvariantCulture)).Append(',').Append(sr.verticalNormalizedPosition.ToString("0.##", CultureInfo.InvariantCulture));
		if (go.GetComponent<InputField>() is InputField focus && focus.isFocused) sb.Append(" focused");
		if (go.GetComponent<Slider>() is Slider s) sb.Append(" value=").Append(s.value.ToString(CultureInfo.InvariantCulture));
		if (go.GetComponent<Dropdown>() is Dropdown d) sb.Append(" value=").Append(d.value).Append(" options=").Append(string.Join("|", d.options.Select(o => o.text)));
		if (go.GetComponent<InputField>() is InputField f) sb.Append(" text=\"").Append(f.text).Append('"');
		if (go.GetComponent<AudioSource>() is AudioSource audio) sb.Append(" mute=").Append(audio.mute);
		if (go.GetComponent<CanvasGroup>() is CanvasGroup g) sb.Append(" alpha=").Append(g.alpha.ToString("0.##", CultureInfo.InvariantCulture));
		if (go.GetComponent<Image>() is Image image && image.sprite != null) sb.Append(" sprite=").Append(SpriteName(image.sprite));
		if (go.GetComponent<SpriteRenderer>() is SpriteRenderer r) sb.Append(" sprite=").Append(SpriteName(r.sprite)).Append(" a=").Append(r.color.a.ToString("0.##", CultureInfo.InvariantCulture));
		if (go.GetComponent<TMP_Text>() is TMP_Text ta && ta.alpha != 1) sb.Append(" alpha=").Append(ta.alpha.ToString("0.##", CultureInfo.InvariantCulture));
		if (go.GetComponent<Camera>() is Camera cam) sb.Append(" size=").Append(cam.orthographicSize.ToString("0.#", CultureInfo.InvariantCulture));
		// World objects (outside screen-space canvases): position, a canvas's sorting order and a scale other than 1;
		// a turned object: the angle of its x axis.
		if (go.GetComponentInParent<Canvas>() is not Canvas c || c.renderMode == RenderMode.WorldSpace)
		{
			Vector3 p = go.transform.position;
			sb.Append(FormattableString.Invariant($" pos=({p.x:0.#}, {p.y:0.#}, {p.z:0.#})"));
			if (go.GetComponent<Canvas>() is Canvas own) sb.Append(" order=").Append(own.sortingOrder);
			if (!(go.transform is RectTransform) && go.transform.localScale != Vector3.one) sb.Append(" scale=").Append(go.transform.localScale);
		}
		float angle = Mathf.Atan2(go.transform.right.y, go.transform.right.x) * Mathf.Rad2Deg;
		if (Mathf.Abs(angle) >= 0.5f) sb.Append(" rot=").Append(angle.ToString("0", CultureInfo.InvariantCulture));
		sb.Append('\n');
		foreach (Transform child in go.transform) Write(sb, child.gameObject, depth + 1);
	}

	/// <summary>A sprite's name; an unnamed one (made from a loaded image) by its instance id.</summary>
	static string SpriteName(Sprite s) => s == null ? "none" : s.name.Length > 0 ? s.name : "#" + s.GetInstanceID();

	/// <summary>Runs one console command; returns what it prints, and how long to wait before the next.</summary>
	public static string Run(string line, out float wait)
	{
		wait = 0;
		string[] a = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return null;
		string arg = a.Length > 1 ? a[1] : null, rest = a.Length > 2 ? a[2] : null;
		switch (a[0])
		{
			case "tree": return Tree(line.Trim().Length > 4 ? line.Trim().Substring(5) : null);
			case "click": Click(line.Trim().Substring(6)); return "ok";
			case "rclick": Click(line.Trim().Substring(7), true); return "ok";
			case "clickat": Click(rest.Split(' ', 2)[1], false, new Vector2(float.Parse(arg, CultureInfo.InvariantCulture), float.Parse(rest.Split(' ')[0], CultureInfo.InvariantCulture))); return "ok";
			case "hover": Hover(line.Trim().Substring(6)); return "ok";
			case "type": Type(arg, rest ?? ""); return "ok";
			case "set": Set(arg, rest); return "ok";
			case "key": Key(Enum.Parse<KeyCode>(arg)); return "ok";
			case "hold": Input.Press(Enum.Parse<KeyCode>(arg)); return "ok";
			case "release": Input.Release(Enum.Parse<KeyCode>(arg)); return "ok";
			case "scroll": Input.Scroll(float.Parse(arg, CultureInfo.InvariantCulture)); return "ok";
			case "mouse": Input.mousePosition = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), float.Parse(rest, CultureInfo.InvariantCulture)); return "ok";
			case "drag": Drag(arg, rest); return "ok";
			case "until":
				string[] r = (rest ?? "60").Split(' ', 2);
				return RunUntil(() => Exists(arg) && (r.Length == 1 || Tree(arg).Contains(r[1])), float.Parse(r[0], CultureInfo.InvariantCulture)) ? "ok" : "timeout";
			case "window": return Window();
			case "focus": Focus(); return "ok";
			case "wait": wait = float.Parse(arg, CultureInfo.InvariantCulture); return null;
			case "quit": Application.Quit(); return Engine.quitRequested ? "quit" : "quit refused";
			default: return "unknown command: " + a[0];
		}
	}
}
