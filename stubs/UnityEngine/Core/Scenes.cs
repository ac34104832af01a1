// Stand-in for Unity's build settings and asset loading: scenes and prefabs are built in code and registered
// by the names the scripts use; SceneManager loads them, Resources and the plug-ins' loaders find them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Registry
	{
		static readonly Dictionary<string, Func<Object>> assetBuilders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();

		public static void RegisterAsset(string name, Func<Object> build) => assetBuilders[name] = build;
		public static void RegisterScene(string name, Action build) { scenes.RemoveAll(s => s.name == name); scenes.Add((name, build)); }
		public static IReadOnlyList<string> SceneNames => scenes.Select(s => s.name).ToList();

		/// <summary>The registered asset of that name, built once; GameObjects built here are prefab assets (no messages).</summary>
		public static T LoadAsset<T>(string name) where T : Object
		{
			if (!assets.TryGetValue(name, out Object asset) || asset == null)
			{
				if (!assetBuilders.TryGetValue(name, out var build)) return null;
				bool was = Engine.buildingAsset;
				Engine.buildingAsset = true;
				try { asset = build(); }
				finally { Engine.buildingAsset = was; }
				if (string.IsNullOrEmpty(asset.name)) asset.name = name;
				assets[name] = asset;
			}
			return asset as T ?? (asset as GameObject)?.GetComponent<T>();
		}

		/// <summary>Missing art: a blank object of the asked type, named after the path.</summary>
		internal static T Placeholder<T>(string name) where T : Object
		{
			if (typeof(T).IsAbstract || typeof(Component).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(GameObject)) return null;
			var o = (T)Activator.CreateInstance(typeof(T), true);
			o.name = name;
			assets[name] = o;
			return o;
		}

	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; }
		public int handle { get; }
		public int buildIndex { get { string n = name; return Registry.scenes.FindIndex(s => s.name == n); } }
		public bool isLoaded => SceneManager.GetActiveScene().handle == handle;
		internal Scene(string name, int handle) { this.name = name; this.handle = handle; }
		public GameObject[] GetRootGameObjects() { int h = handle; return Engine.SceneRoots().Where(g => g.sceneHandle == h).ToArray(); }
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		static readonly List<(string name, AsyncOperation op)> pending = new List<(string, AsyncOperation)>();
		static Scene active;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static int sceneCountInBuildSettings => Registry.scenes.Count;

		public static Scene GetActiveScene() => active;
		/// <summary>
		/// An index outside the registered scenes throws ArgumentOutOfRangeException here, as does
		/// LoadSceneAsync(int), where Unity logs an error instead.
		/// </summary>
		public static void LoadScene(int index) => LoadScene(Registry.scenes[index].name);
		public static void LoadScene(string name) => pending.Add((name, null));
		/// <summary>
		/// An unknown name still gets an AsyncOperation, which ends up done after LoadNow logs its
		/// error; Unity returns null for a scene not in the build settings.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string name) { var op = new AsyncOperation(); pending.Add((name, op)); return op; }
		public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(Registry.scenes[index].name);

		/// <summary>Loads a scene now: destroys the old scene's objects, builds the new one, then wakes it.</summary>
		public static void LoadNow(string name)
		{
			int index = Registry.scenes.FindIndex(s => s.name == name);
			if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
			Engine.UnloadScene();
			int handle = ++Engine.sceneHandle;
			Engine.sceneNames[handle] = name;
			active = new Scene(name, handle);
			var before = new HashSet<GameObject>(Engine.all);
			Engine.Suspend();
			try { Registry.scenes[index].build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Engine.ResumeAll(Engine.all.Where(g => !before.Contains(g) && g.transform.parent == null)); }
			sceneLoaded?.Invoke(active, LoadSceneMode.Single);
		}

		internal static void ProcessPending()
		{
			while (pending.Count > 0)
			{
				var (name, op) = pending[0];
				pending.RemoveAt(0);
				LoadNow(name);
				if (op != null) op.doneFlag = true;
			}
		}
	}
}
