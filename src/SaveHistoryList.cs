/*
 * Collapsible header that groups one save's history rows; SwitchShow toggles the height between
 * 355 and 50, rotates the handle and plays a sound, animating over 0.2 seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SaveHistoryList : MonoBehaviour
{
    public RectTransform selfRect;
    public RectTransform handle;
    public RectTransform content;
    public Text saveName;

    public AudioClip OnClip;
    public AudioClip OffClip;

    /// <summary>
    /// Headers start expanded, at 355 height.
    /// </summary>
    private bool isShow = true;

    public void PlayAudioOnce(AudioClip audioClip)
    {
        AudioManager.Instance.PlayAudioOnce(audioClip);
    }

    public void SwitchShow()
    {
        isShow = !isShow;
        selfRect.DOSizeDelta(new Vector2(selfRect.sizeDelta.x, isShow ? 355 : 50), 0.2f);
        handle.DORotate(new Vector3(0, 0, isShow ? 180 : 0), 0.2f);
        PlayAudioOnce(isShow ? OnClip : OffClip);
    }
}
