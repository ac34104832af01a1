/*
 * Shows update progress on screen. On Awake it registers itself as the listener of the scene's
 * Updater, which then pushes text, speed, percentage, progress and version through the IUpdater
 * callbacks. A progress of 2 marks completion: it closes the progress bar and plays the start
 * animation. A later value in [0,1) hides that animation again.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace libx
{
	public class UpdateScreen : MonoBehaviour, IUpdater
	{
		public Button buttonStart;
		public Slider progressBar;
		public TMP_Text progressText;
		public TMP_Text progressTextSpeed;
		public TMP_Text progressTextPersent;
		public TMP_Text version;
		public Animator StartAnim;
		/// <summary>
		/// Starts true, so early progress values leave the animation alone; it turns false once the
		/// completion animation has played.
		/// </summary>
		bool ProgressOpened = true;

		private void Awake()
		{
			// 第一时间去找到setting且更新,
			var updater = FindObjectOfType<Updater>();
			DOTween.Init(true, true, LogBehaviour.Verbose).SetCapacity(50000, 50);
			updater.listener = this;
		}

		void Start()
		{
			try
			{
				// Falls back to "Default" if reading the saved resource version throws.
				version.text = "CNREL" + Application.platform + Application.version + "res" + Versions.LoadVersion(Application.persistentDataPath + "/DLC/ver");
			}
			catch
			{
				version.text = "Default";
			}
		}

		public void OnStart()
		{
			
		}

		public void OnMessage(string msg)
		{

            progressText.text = CommonTools.SetTranslation(msg);
		}
		public void OnMessageSpeed(string msg)
		{

			progressTextSpeed.text = msg;
		}
		public void OnMessagePersent(string msg)
		{

			progressTextPersent.text = msg;
		}
		public void OnProgress(float progress)
		{
			// Clamping means the completion value 2 shows a full bar.
			progressBar.value = Mathf.Clamp01(progress);
			
			if(progress>=0f&&progress<1f&&!ProgressOpened){ProgressOpened=true;StartAnim.gameObject.SetActive(false);}
			if(progress==2f&&ProgressOpened){ProgressOpened=false;
				progressBar.GetComponent<Animator>().SetTrigger("Close");StartAnim.gameObject.SetActive(true);StartAnim.SetTrigger("Open");
				}
		}
		public void OnVersion(string ver)
		{
			version.text = ver;
		}
		public void OnClear()
		{
			buttonStart.gameObject.SetActive(true);
		}
	}
}
