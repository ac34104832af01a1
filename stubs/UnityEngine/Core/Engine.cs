// Stand-in for the Unity player loop: message dispatch, activation, destruction, invokes, the main-thread
// synchronization context and frame stepping. The host (stubs/Player) and tests drive it through Engine.Step.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static bool buildingAsset;
		internal static int sceneHandle = 1;
		internal static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
		static int suspend;
		static float fixedTime;
		/// <summary>True while a scene, prefab or clone is being put together: the serializer fills its fields. A runtime AddComponent gets only the field initializers.</summary>
		internal static bool Deserializing => suspend > 0 || buildingAsset;
		static readonly List<(float at, Action action)> timers = new List<(float, Action)>();
		static readonly MainThreadContext context = new MainThreadContext();
		public static bool quitRequested { get; internal set; }
		public static Thread MainThread { get; private set; }

		internal sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float at, repeat; }

		/// <summary>Makes the calling thread the main thread and installs the synchronization context.</summary>
		public static void Init()
		{
			MainThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(context);
			NativeLibraries.Register();
		}

		/// <summary>Runs one frame that advances the clock by deltaTime seconds.</summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			Focus.Update();
			context.Drain();
			// Behaviours created by a Start start in the same frame too, before any Update.
			for (bool any = true; any;)
			{
				any = false;
				foreach (Behaviour b in LiveBehaviours().Where(b => !b.started && b.isActiveAndEnabled).ToList())
					if (!b.started && b.isActiveAndEnabled) { any = true; b.started = true; Message(b, "Start"); }
			}
			for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime) Message("FixedUpdate");
			Message("Update");
			foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
			{
				if (inv.repeat > 0) inv.at += inv.repeat; else invokes.Remove(inv);
				if (inv.owner == null) { invokes.Remove(inv); continue; }
				MethodInfo m = Messages.Find(inv.owner.GetType(), inv.method);
				// When the named method is not found, nothing is called and nothing is logged,
				// whereas Unity logs an error for an Invoke whose method it cannot find.
				if (m != null) Call(inv.owner, m, null);
			}
			foreach (var t in timers.Where(t => t.at <= Time.time).ToList()) { timers.Remove(t); Safe(t.action); }
			Coroutines.Tick(false);
			context.Drain();
			Canvas.FollowCameras();
			Message("LateUpdate");
			Visibility.Update();
			Coroutines.Tick(true);
			FlushDestroy();
			SceneManagement.SceneManager.ProcessPending();
		}

		internal static void FlushDestroy()
		{
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		internal static void Later(float seconds, Action action) => timers.Add((Time.time + seconds, action));
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
			invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });

		internal static IEnumerable<GameObject> AllSceneObjects() => all.Where(g => !g.destroyed && !g.isAsset).ToList();
		internal static IEnumerable<GameObject> SceneRoots() => AllSceneObjects().Where(g => g.transform.parent == null);
		internal static string SceneName(int handle) => sceneNames.TryGetValue(handle, out string n) ? n : "";
		static IEnumerable<Behaviour> LiveBehaviours() =>
			AllSceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).Where(b => !b.destroyed).ToList();

		/// <summary>Sends a message to every active, enabled behaviour that defines it.</summary>
		public static void Message(string name, params object[] args)
		{
			foreach (Behaviour b in LiveBehaviours())
				if (b.isActiveAndEnabled && !b.destroyed && (b.started || name.StartsWith("OnApplication"))) Message(b, name, args);
		}
		internal static void Message(Component c, string name, params object[] args)
		{
			MethodInfo m = Messages.Find(c.GetType(), name);
			if (m != null && Call(c, m, m.GetParameters().Length == 0 ? null : args) is System.Collections.IEnumerator routine && c is MonoBehaviour mb)
				mb.StartCoroutine(routine);
		}
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}
		internal static void Safe(Action a)
		{
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		/// <summary>Holds Awake/OnEnable back while a scene or a clone is being put together.</summary>
		internal static void Suspend() => suspend++;
		internal static void Resume(GameObject root)
		{
			suspend--;
			if (suspend == 0 && root != null && !root.InAsset && root.activeInHierarchy) Activate(root);
		}
		internal static void ResumeAll(IEnumerable<GameObject> roots)
		{
			suspend--;
			if (suspend == 0) foreach (GameObject g in roots.ToList()) if (g.activeInHierarchy) Activate(g);
		}

		internal static void Activate(GameObject go)
		{
			if (suspend > 0 || go.destroyed || !go.activeInHierarchy) return;
			foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
			{
				if (b.destroyed || go.destroyed || !go.activeInHierarchy) return;
				if (!b.awoken) { b.awoken = true; Message(b, "Awake"); }
				if (b.enabled && !b.enabledCalled && !b.destroyed && go.activeInHierarchy) Enable(b);
			}
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.active) Activate(child.gameObject);
		}
		internal static void Enable(Behaviour b)
		{
			b.enabledCalled = true;
			Message(b, "OnEnable");
		}
		internal static void Disable(Behaviour b)
		{
			if (!b.enabledCalled) return;
			b.enabledCalled = false;
			Message(b, "OnDisable");
		}
		internal static void Deactivate(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToList()) if (child.gameObject.active) Deactivate(child.gameObject);
			foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
			{
				Disable(b);
				if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
			}
		}

		/// <summary>
		/// A Transform passed in here is only flagged destroyed and stays on its object, whereas
		/// Unity refuses to destroy a Transform and logs an error.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				if (go.activeInHierarchy && !go.InAsset) Deactivate(go);
				foreach (Component c in go.components.ToList()) DestroyComponent(c);
				go.transform.parentT?.children.Remove(go.transform);
				go.destroyed = true;
				all.Remove(go);
			}
			else if (obj is Component c && !(obj is Transform)) { DestroyComponent(c); c.go.components.Remove(c); }
			else obj.destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c is Behaviour b)
			{
				if (b.enabledCalled) Disable(b);
				if (b is MonoBehaviour mb) { Coroutines.StopAll(mb); invokes.RemoveAll(i => i.owner == mb); }
				if (b.awoken) Message(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		/// <summary>Destroys every scene object that is not marked DontDestroyOnLoad.</summary>
		internal static void UnloadScene()
		{
			foreach (GameObject root in SceneRoots().Where(r => !r.dontDestroy).ToList()) DestroyNow(root);
		}

		/// <summary>Asks every behaviour for OnApplicationQuit and ends the loop.</summary>
		internal static void Quit()
		{
			Message("OnApplicationQuit");
			quitRequested = true;
		}

		sealed class MainThreadContext : SynchronizationContext
		{
			readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
			public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
			public override void Send(SendOrPostCallback d, object state)
			{
				if (Thread.CurrentThread == MainThread) d(state);
				else { var done = new ManualResetEventSlim(); Post(s => { try { d(s); } finally { done.Set(); } }, state); done.Wait(); }
			}
			public void Drain()
			{
				int n = queue.Count;
				while (n-- > 0 && queue.TryDequeue(out var item)) Safe(() => item.Item1(item.Item2));
			}
		}
	}

	/// <summary>Finds Unity messages by name: private or public, declared on the type or a base type.</summary>
	internal static class Messages
	{
		static readonly ConcurrentDictionary<(Type, string), MethodInfo> cache = new ConcurrentDictionary<(Type, string), MethodInfo>();
		public static MethodInfo Find(Type type, string name) => cache.GetOrAdd((type, name), k =>
		{
			for (Type t = k.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == k.Item2).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				if (m != null) return m;
			}
			return null;
		});
	}
}
