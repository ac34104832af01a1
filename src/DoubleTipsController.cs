/*
 * Confirmation popup that survives scene loads. It fades its CanvasGroup in on Start and out on
 * close over 0.2 seconds with DOTween, and destroys itself once a fade-out completes. Opening adds
 * its GameObject to PopTipsManager's PopupList, and closing removes it and calls Cancle.
 * LateUpdate acts only while this popup is the newest entry. Closing runs callback or
 * CancelCallback, depending on how it was closed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DoubleTipsController : MonoBehaviour
{
	public Canvas canvas;

	public CanvasGroup canvasGroup;

	public CanvasScaler canvasScaler;

	public Text text;

	public TranslationText textTitle;

	public TranslationText textComfirm;

	public TranslationText textCancel;

	public System.Action callback;

	public System.Action CancelCallback;

	public bool isOpen;

	public AudioClip audioOn;

	public AudioClip audioOff;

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

	public bool GetIsOpen()
	{
		return isOpen;
	}

	public void PlayAudioOnce(AudioClip audioClip)
	{
		AudioManager.Instance.PlayAudioOnce(audioClip);
	}

	public void SetSort(int order)
	{
		canvas.sortingOrder = order;
	}

	public void Complete(bool b)
	{
		// Only the end of a fade-out destroys the object; a finished fade-in leaves it alive.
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
		}
		DOTween.To(() => canvasGroup.alpha, delegate(float x)
		{
			canvasGroup.alpha = x;
		}, b ? 1 : 0, 0.2f).onComplete = delegate
		{
			Complete(b);
		};
		// With cb true the confirm callback runs. Any other close runs CancelCallback when it is
		// set, including cb true with callback null.
		if (cb && !b && callback != null)
		{
			callback();
		}
		else if (!b && CancelCallback != null)
		{
			CancelCallback();
		}
	}

	public void Close(bool callback = false)
	{
		OpenClose(false, callback);
	}

	public void SetText(string str)
	{
		text.text = str;
	}

	public void SetTitleText(string str)
	{
		textTitle.ReSetText(str);
	}

	public void SetComfirmText(string str)
	{
		textComfirm.ReSetText(str);
	}

	public void SetCancelText(string str)
	{
		textCancel.ReSetText(str);
	}

	private void LateUpdate()
	{
		// LastIndexOf equal to Count - 1 means this popup was the last one added, so only the
		// topmost popup handles keys.
		if (PopTipsManager.Instance.canEsc && PopTipsManager.Instance.PopupList.Count != 0 && PopTipsManager.Instance.PopupList.LastIndexOf(base.gameObject) == PopTipsManager.Instance.PopupList.Count - 1)
		{
			// Whenever the camera controller's canDo equals isOpen, it is set to the opposite.
			// Failures such as a missing main camera or controller are swallowed.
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
				// Enter, keypad Enter and Escape all close without cb, so they take the
				// CancelCallback path.
				OpenClose(false);
				AudioManager.Instance.audioSource.PlayOneShot(audioOff);
			}
		}
	}
}
