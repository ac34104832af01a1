/*
 * Clears every cancel chip under Content at once by clicking each with its select sounds muted,
 * hiding the cancel bar, and then playing audioClipOff a single time.
 */
using DG.Tweening;
using UnityEngine;

public class ItemCancelAll : MonoBehaviour
{
    public RectTransform Content;
    public CanvasGroup cancelContentCanvas;
    public RectTransform areaOther;
    public AudioClip audioClipOff;
    public void Click()
    {
        foreach (var item in Content.GetComponentsInChildren<ItemCancel>())
        {
            if (item.itemSelect != null)
            {
                // Muted so the per-item click plays no sound for each chip; only the final
                // PlayOneShot is heard.
                item.itemSelect.ClickAudio = false;
            }
            if (item.bxSelect != null)
            {
                item.bxSelect.ClickAudio = false;
            }
            item.Click();
            DOTween.To(() => cancelContentCanvas.alpha, x => cancelContentCanvas.alpha = x, 0, 0.33f);
            DOTweenModuleUI.DOAnchorPos(areaOther, new Vector2(0, -98), 0.33f);
            cancelContentCanvas.interactable = false;
            cancelContentCanvas.blocksRaycasts = false;
        }
        AudioManager.Instance.audioSource.PlayOneShot(audioClipOff);
    }
}
