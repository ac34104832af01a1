// Stand-in for Unity's built-in components: Camera (orthographic projection), renderers with visibility
// messages, 2D colliders, Animator, AudioSource, Canvas (a camera canvas placed before its camera) and CanvasGroup.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float fieldOfView = 60f;
		public float depth;
		public int targetDisplay;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
		public RenderTexture targetTexture;
		/// <summary>Nothing is drawn here.</summary>
		public void Render() { }

		/// <summary>
		/// Any camera tagged MainCamera qualifies here, whether enabled or not. Unity's Camera.main
		/// takes only an enabled one.
		/// </summary>
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
		/// <summary>
		/// Unity gives the camera that is rendering now, or null outside rendering. This stub
		/// always gives main.
		/// </summary>
		public static Camera current => main;
		/// <summary>
		/// Disabled cameras are included here, while Unity's allCameras lists only enabled ones.
		/// </summary>
		public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();
		public float aspect => (float)Screen.width / Screen.height;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
		/// <summary>
		/// The mapping assumes an orthographic camera facing +z with no rotation, and it ignores
		/// the orthographic flag and fieldOfView. Unity applies the camera's full projection and
		/// transform.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2f * orthographicSize, c.z + p.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - c.y) / (2f * orthographicSize) + 0.5f, w.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
		public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);

		/// <summary>Whether a world point lies in this camera's view and between its clip planes.</summary>
		internal bool Sees(Vector3 w)
		{
			Vector3 v = WorldToViewportPoint(w);
			return v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1 && v.z >= nearClipPlane && v.z <= farClipPlane;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float d) => origin + direction * d;
	}

	public class Renderer : Component
	{
		[NonSerialized] internal bool visibleState;
		public bool enabled = true;
		public Material material;
		public Material sharedMaterial { get => material; set => material = value; }
		public int sortingOrder;
		public int sortingLayerID;
		public string sortingLayerName = "Default";
		public bool isVisible => visibleState;
		/// <summary>
		/// This is a zero-size box at the object's position, unlike Unity, which bounds the
		/// rendered geometry.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public enum SpriteDrawMode { Simple, Sliced, Tiled }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
		public Vector2 size = Vector2.one;
		public SpriteDrawMode drawMode;
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public int positionCount;
		public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public bool useWorldSpace = true, loop;
		List<Vector3> points = new List<Vector3>();
		public void SetPosition(int index, Vector3 p) { while (points.Count <= index) points.Add(Vector3.zero); points[index] = p; }
		public Vector3 GetPosition(int index) => index < points.Count ? points[index] : Vector3.zero;
		public void SetPositions(Vector3[] ps) { points = ps.ToList(); positionCount = ps.Length; }
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;
		public virtual bool OverlapPoint(Vector2 p) => false;
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public override bool OverlapPoint(Vector2 p)
		{
			Vector3 local = transform.InverseTransformPoint(p);
			return Mathf.Abs(local.x - offset.x) <= size.x / 2 && Mathf.Abs(local.y - offset.y) <= size.y / 2;
		}
	}
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		public override bool OverlapPoint(Vector2 p) => ((Vector2)transform.InverseTransformPoint(p) - offset).magnitude <= radius;
	}
	/// <summary>
	/// OverlapPoint is never true for this collider here, while Unity tests the polygon's shape.
	/// </summary>
	public class PolygonCollider2D : Collider2D { }

	public class Animator : Behaviour
	{
		/// <summary>No animation clips here: nothing plays.</summary>
		public void SetTrigger(string name) { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute, loop, playOnAwake;
		public float volume = 1f;
		/// <summary>No sound device here: nothing is heard.</summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
	public class AudioListener : Behaviour { public static float volume { get; set; } = 1f; }

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;
		public int sortingLayerID;
		public string sortingLayerName = "Default";
		public bool overrideSorting;
		public int targetDisplay;
		public float planeDistance = 100f;
		public float scaleFactor = 1f;
		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
		public Canvas rootCanvas => transform.parent?.GetComponentInParent<Canvas>()?.rootCanvas ?? this;
		public static void ForceUpdateCanvases() { }

		/// <summary>Places each root canvas in ScreenSpaceCamera mode as Unity does: planeDistance in front of its camera,
		/// one canvas unit a screen pixel, its rectangle the screen's size.</summary>
		internal static void FollowCameras()
		{
			foreach (Canvas c in Object.FindObjectsOfType<Canvas>())
			{
				if (c.renderMode != RenderMode.ScreenSpaceCamera || c.worldCamera == null || !c.isRootCanvas) continue;
				RectTransform rt = (RectTransform)c.transform;
				rt.anchorMin = rt.anchorMax = Vector2.zero;
				rt.sizeDelta = new Vector2(Screen.width, Screen.height);
				rt.position = c.worldCamera.transform.position + c.worldCamera.transform.forward * c.planeDistance;
				rt.localScale = Vector3.one * (2f * c.worldCamera.orthographicSize / Screen.height);
			}
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public class CanvasRenderer : Component
	{
		public bool cull;
		public int absoluteDepth;
		public void SetAlpha(float a) { }
	}

	public static class Physics2D
	{
		public static void SyncTransforms() { }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		/// <summary>
		/// The names are ignored and every layer bit is set, unlike Unity, which sets only the
		/// named layers' bits.
		/// </summary>
		public static int GetMask(params string[] names) => -1;
		/// <summary>
		/// This is always layer 0, where Unity returns -1 for a name that is not defined.
		/// </summary>
		public static int NameToLayer(string name) => 0;
	}

	/// <summary>Sends OnBecameVisible / OnBecameInvisible when a renderer enters or leaves every camera's view.</summary>
	internal static class Visibility
	{
		public static void Update()
		{
			Camera[] cams = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
			foreach (GameObject go in Engine.AllSceneObjects())
				foreach (Renderer r in go.components.OfType<Renderer>().ToList())
				{
					bool visible = r.enabled && go.activeInHierarchy && cams.Any(c => c.Sees(r.transform.position));
					if (visible == r.visibleState) continue;
					r.visibleState = visible;
					foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
						if (b.isActiveAndEnabled) Engine.Message(b, visible ? "OnBecameVisible" : "OnBecameInvisible");
				}
		}
	}

	/// <summary>Resolves the Windows libraries the scripts import to the stand-ins that stubs/Native builds.</summary>
	internal static class NativeLibraries
	{
		static readonly HashSet<Assembly> done = new HashSet<Assembly>();
		public static void Register()
		{
			AppDomain.CurrentDomain.AssemblyLoad += (s, e) => Hook(e.LoadedAssembly);
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) Hook(a);
		}
		static void Hook(Assembly a)
		{
			if (a.GetName().Name is not ("Assembly-CSharp" or "UnityEngine" or "Player") || !done.Add(a)) return;
			NativeLibrary.SetDllImportResolver(a, (name, asm, path) =>
			{
				string file = Map(name);
				return file != null && NativeLibrary.TryLoad(file, out IntPtr h) ? h : IntPtr.Zero;
			});
		}
		/// <summary>The stand-in library file for a Windows library name, or null.</summary>
		public static string Map(string name)
		{
			string n = Path.GetFileNameWithoutExtension(name).ToLowerInvariant();
			string lib = n == "user32" ? "libuser32.so" : n == "dwmapi" ? "libdwmapi.so" : n == "comdlg32" ? "libcomdlg32.so" : n.Contains("cvautotrack") ? "libcvautotrack.so" : null;
			if (lib == null) return null;
			string dir = Environment.GetEnvironmentVariable("UNITY_NATIVE_DIR");
			return Path.Combine(string.IsNullOrEmpty(dir) ? AppContext.BaseDirectory : dir, lib);
		}
	}

	/// <summary>Sends OnApplicationFocus when the program's window gains or loses the foreground in the window manager stand-in.</summary>
	internal static class Focus
	{
		static bool focused = true;
		[DllImport("user32.dll")] static extern IntPtr GetActiveWindow();
		public static void Update()
		{
			bool now = GetActiveWindow() != IntPtr.Zero;
			if (now == focused) return;
			focused = now;
			Engine.Message("OnApplicationFocus", now);
		}
	}
}
