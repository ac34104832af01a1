/*
 * On start it plays the open sound, fills its text with every language's name and translated
 * percentage, and fades in. While open it sits in PopTipsManager's popup list so that Esc closes
 * only the topmost popup, and closing fades it out over 0.2 s and destroys it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup of TanslationTip.prefab: lists every language with its translated ratio, closed by its button or Esc.
/// </summary>
public class TranslationTipsController : MonoBehaviour
{
	public CanvasGroup canvasGroup;

	public Text text;

	public AudioClip audioOn;

	public AudioClip audioOff;

	private bool isOpen;

	private void Start()
	{
		AudioManager.Instance.audioSource.PlayOneShot(audioOn);
		string str = "";
		foreach (Language language in DownloadJson.Instance.languages)
		{
			// "f2" keeps two decimals, so a ratio of 87.5 shows as "87.50%".
			str += language.langName + "  " + language.summary.ratioTranslated.ToString("f2") + "%\n";
		}
		text.text = str;
		canvasGroup.alpha = 0f;
		OpenClose(true);
	}

	public void OpenClose(bool b)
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
			if (!b)
			{
				Object.DestroyImmediate(base.gameObject);
			}
		};
	}

	public void Close()
	{
		OpenClose(false);
	}

	private void LateUpdate()
	{
		// Only the last popup in the list reacts: with the list [A, this], LastIndexOf gives 1,
		// which equals Count - 1.
		if (isOpen && PopTipsManager.Instance.canEsc && PopTipsManager.Instance.PopupList.LastIndexOf(base.gameObject) == PopTipsManager.Instance.PopupList.Count - 1 && Input.GetKeyDown(KeyCode.Escape))
		{
			OpenClose(false);
			AudioManager.Instance.audioSource.PlayOneShot(audioOff);
		}
	}
}
