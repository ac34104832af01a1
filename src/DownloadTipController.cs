/*
 * Download popup that survives scene loads, fades in on Start and out on close over 0.2 seconds,
 * and destroys itself after the fade-out. It is registered in PopTipsManager's PopupList while
 * open, and only the newest entry reacts to Enter or Escape in LateUpdate. CancelDownload asks for
 * confirmation in a MessageBox, and closing the popup also closes that box.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DownloadTipController : MonoBehaviour
{
	public Canvas canvas;

	public CanvasGroup canvasGroup;

	public CanvasScaler canvasScaler;

	public Text text;

	public Text text2;

	public TranslationText tips;

	public System.Action callback;

	public System.Action cancelDownloadCallback;

	private bool isOpen;

	public AudioClip audioOn;

	public AudioClip audioOff;

	private MessageBox mb;

	private void Awake()
	{
		Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Start()
	{
		AudioManager.Instance.audioSource.PlayOneShot(audioOn);
		canvasGroup.alpha = 0f;
		OpenClose(true);
	}

	public void PlayAudioOnce(AudioClip audioClip)
	{
		AudioManager.Instance.PlayAudioOnce(audioClip);
	}

	public void SetSort(int a)
	{
		canvas.sortingOrder = a;
	}

	public void Complete(bool b)
	{
		if (!b)
		{
			Object.DestroyImmediate(base.gameObject);
		}
	}

	public void OpenClose(bool b, bool cb = false)
	{
		isOpen = b;
		if (b)
		{
			PopTipsManager.Instance.PopupList.Add(base.gameObject);
		}
		else
		{
			PopTipsManager.Instance.PopupList.Remove(base.gameObject);
			PopTipsManager.Instance.Cancle();
			// mb is null until CancelDownload has run; the exception from calling Close on it is
			// swallowed.
			try
			{
				mb.Close();
			}
			catch
			{
			}
		}
		DOTween.To(() => canvasGroup.alpha, delegate(float x)
		{
			canvasGroup.alpha = x;
		}, b ? 1 : 0, 0.2f).onComplete = delegate
		{
			Complete(b);
		};
		// Every close runs callback when it is set, including a close from Enter or Escape.
		if (!b && callback != null)
		{
			callback();
		}
	}

	public void Close(bool callback = false)
	{
		OpenClose(false, callback);
	}

	public void CancelDownload()
	{
		mb = MessageBox.Show("提示！", "您确定要取消下载吗？", "确定", "取消");
		// Only the Ok result runs cancelDownloadCallback, and the popup itself is not closed here.
		mb.onComplete += delegate(MessageBox.EventId id)
		{
			if (id == MessageBox.EventId.Ok && cancelDownloadCallback != null)
			{
				cancelDownloadCallback();
			}
		};
	}

	private void LateUpdate()
	{
		if (PopTipsManager.Instance.canEsc && PopTipsManager.Instance.PopupList.Count != 0 && PopTipsManager.Instance.PopupList.LastIndexOf(base.gameObject) == PopTipsManager.Instance.PopupList.Count - 1)
		{
			// While this popup is topmost, the camera controller's canDo is kept opposite to
			// isOpen. Errors from a missing camera or controller are ignored.
			try
			{
				if (Camera.main.GetComponent<cameraController>().canDo == isOpen)
				{
					Camera.main.GetComponent<cameraController>().SetCanDo1(!isOpen);
				}
			}
			catch
			{
			}
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape))
			{
				OpenClose(false);
				AudioManager.Instance.audioSource.PlayOneShot(audioOff);
			}
		}
	}
}
