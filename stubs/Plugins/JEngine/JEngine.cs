// Stand-in for JEngine.Core: JResource (asset loading by name), AssetMgr (scene loading) and Log.
// Assets and scenes are the ones the project registers with UnityEngine.Registry.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JEngine.Core
{
	public static class JResource
	{
		public enum MatchMode { AutoMatch = 1 }

		/// <summary>Loads the asset registered under path (its full name with extension); null when unknown.</summary>
		public static T LoadRes<T>(string path, MatchMode mode = MatchMode.AutoMatch) where T : Object
			=> Registry.LoadAsset<T>(path);
	}

	public static class AssetMgr
	{
		/// <summary>Loads the scene named by path ("YSDT.unity" loads scene "YSDT"), replacing the current one.</summary>
		public static AsyncOperation LoadSceneAsync(string path)
		{
			string name = path.EndsWith(".unity") ? path.Substring(0, path.Length - ".unity".Length) : path;
			return SceneManager.LoadSceneAsync(name);
		}
	}

	public static class Log
	{
		public static void Print(object message) => Debug.Log(message);
	}
}
