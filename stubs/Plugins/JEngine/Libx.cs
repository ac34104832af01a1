// Stand-in for libx (the XAsset resource updater bundled with JEngine): Updater, its IUpdater
// listener and Versions. The resources are built in, so the check reports its progress over a few
// frames, completes with OnProgress(2f) and then loads the "Loading" scene.
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace libx
{
	public interface IUpdater
	{
		void OnStart();
		void OnMessage(string msg);
		void OnMessageSpeed(string msg);
		void OnMessagePersent(string msg);
		void OnProgress(float progress);
		void OnVersion(string ver);
		void OnClear();
	}

	public class Updater : MonoBehaviour
	{
		const int Steps = 5;

		public IUpdater listener { get; set; }

		IEnumerator Start()
		{
			listener?.OnStart();
			listener?.OnMessage("正在检查资源");
			for (int i = 0; i <= Steps; i++)
			{
				float progress = (float)i / Steps;
				listener?.OnMessageSpeed("0KB/s");
				listener?.OnMessagePersent((int)(progress * 100) + "%");
				listener?.OnProgress(progress);
				yield return null;
			}
			listener?.OnMessage("资源检查完成");
			listener?.OnProgress(2f);
			yield return new WaitForSeconds(1f);
			SceneManager.LoadScene("Loading");
		}
	}

	public static class Versions
	{
		/// <summary>Reads the resource version number saved in the file; throws when the file is missing.</summary>
		public static int LoadVersion(string path) => int.Parse(File.ReadAllText(path).Trim());
	}
}
