// Stand-in for Unity's static services: Time, Input (fed by the host), Application, Debug, Screen, Resources,
// Cursor, Display, GUI, and the attributes and enums the scripts use.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Gives the raw deltaTime; Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
		/// <summary>
		/// Keeps counting across scene loads here; Unity restarts it at each load.
		/// </summary>
		public static float timeSinceLevelLoad => time;
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt; unscaledTime += dt;
			deltaTime = dt * timeScale; time += deltaTime;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Queue<(KeyCode key, bool press)> queued = new Queue<(KeyCode, bool)>();
		static float scroll, pendingScroll;
		public static Vector3 mousePosition { get; set; }
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
		public static DeviceOrientation deviceOrientation => DeviceOrientation.LandscapeLeft;
		public static bool anyKey => held.Count > 0;
		public static bool anyKeyDown => down.Count > 0;

		/// <summary>Host side: a key or mouse button (KeyCode.Mouse0..2) goes down or up at the start of a coming frame, one change per key a frame.</summary>
		public static void Press(KeyCode key) => queued.Enqueue((key, true));
		public static void Release(KeyCode key) => queued.Enqueue((key, false));
		public static void Scroll(float delta) => pendingScroll += delta;
		internal static void BeginFrame()
		{
			down.Clear(); up.Clear();
			scroll = pendingScroll; pendingScroll = 0;
			var changed = new HashSet<KeyCode>();
			while (queued.Count > 0 && changed.Add(queued.Peek().key))
			{
				var (key, press) = queued.Dequeue();
				if (press) { if (held.Add(key)) down.Add(key); }
				else if (held.Remove(key)) up.Add(key);
			}
		}

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
		/// <summary>
		/// Only the scroll wheel has a value, and every other axis reads 0; an unknown name also
		/// gives 0 instead of the ArgumentException Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scroll : 0f;
		public static float GetAxisRaw(string axis) => GetAxis(axis);
		/// <summary>
		/// Always false in this stub, whatever the button; Unity reports the configured button's
		/// press.
		/// </summary>
		public static bool GetButtonDown(string button) => false;
	}

	public struct Touch { public Vector2 position; public int fingerId; public Vector2 deltaPosition; public TouchPhase phase; }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13 }
	public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

	public static class Application
	{
		static string dataPath0;
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				// Without UNITY_PERSISTENT_DATA_PATH the path is a folder in the user's home
				// directory, not Unity's per-company and per-product folder.
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".map-tool");
				Directory.CreateDirectory(p);
				return p.Replace('\\', '/');
			}
		}
		public static string dataPath => dataPath0 ??= AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string streamingAssetsPath => dataPath + "/StreamingAssets";
		public static string version => Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0.0";
		/// <summary>
		/// Fixed to WindowsPlayer whatever the operating system, unlike Unity, which reports the
		/// platform it runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
		/// <summary>
		/// Read from UNITY_SYSTEM_LANGUAGE, falling back to ChineseSimplified when that is unset or
		/// not a member name; Unity reads the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage =>
			Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.ChineseSimplified;
		public static bool runInBackground { get; set; } = true;
		public static int targetFrameRate { get; set; } = -1;
		public static bool isPlaying => true;
		public static event Func<bool> wantsToQuit;
		public static event Action quitting;

		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
		public static void Quit()
		{
			if (wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Any(f => !f())) return;
			quitting?.Invoke();
			Engine.Quit();
		}
	}

	public static class Debug
	{
		static void Write(string kind, object message) => Console.Error.WriteLine(kind + message);
		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogWarning(object message, Object context) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogError(object message, Object context) => Write("Error: ", message);
		public static void LogException(Exception e) => Write("Exception: ", e);
		public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
		public static void DrawLine(Vector3 a, Vector3 b, Color color) { }
		public static void Assert(bool condition) { }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static bool fullScreen { get; set; }
		public static Rect safeArea => new Rect(0, 0, width, height);
		public static float dpi => 96f;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class Resources
	{
		/// <summary>
		/// A path with no registered asset gives a blank object of the asked type, named after the
		/// path, when that type is concrete and not a component or GameObject, and later loads get
		/// the same object; Unity returns null.
		/// </summary>
		public static T Load<T>(string path) where T : Object => Registry.LoadAsset<T>(path) ?? Registry.Placeholder<T>(path);
		public static Object Load(string path) => Load<Object>(path);
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { doneFlag = true };
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
	}
	public enum CursorLockMode { None, Locked, Confined }
	public enum CursorMode { Auto, ForceSoftware }

	public class Display
	{
		public static Display[] displays { get; } = { new Display() };
		public static Display main => displays[0];
		public int systemWidth => Screen.width;
		public int systemHeight => Screen.height;
		public int renderingWidth => Screen.width;
		public int renderingHeight => Screen.height;
		public static Vector3 RelativeMouseAt(Vector3 inputMouseCoordinates) => Vector3.zero;
	}

	/// <summary>Immediate-mode GUI: nothing is drawn here, controls answer their current values.</summary>
	public static class GUI
	{
		public static bool changed { get; set; }
		public static Color color { get; set; } = Color.white;
		public static void Label(Rect position, string text) { }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
		public static void DrawTexture(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) => false;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float h = 8) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } public AddComponentMenu(string menu, int order) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t0) { m_Type0 = t0; }
		public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
		public RequireComponent(Type t0, Type t1, Type t2) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
	}
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
