/*
 * Toggle for one underground layer's canvas sorting order. Show uses showIndex, ShowForce uses
 * hideIndex, and Hide uses hideIndex only when AutoUnderLayer is set, otherwise -9999. Awake needs
 * the toggle's group to carry an UndergroundSwitchParent. Top rechecks all children through that
 * parent and plays the sound only when turned on.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UndergroundSwitchChild : MonoBehaviour
{
    public Canvas layer;
    public int showIndex = -90;
    public int hideIndex = -9999;
    public AudioClip audioClip;
    UndergroundSwitchParent parent;
    public Toggle toggle;

    private void Awake()
    {
        toggle = GetComponent<Toggle>();
        parent = toggle.group.GetComponent<UndergroundSwitchParent>();
    }

    public void Top(bool isOn)
    {
        parent.CheckAll(true);
        if (isOn)
            AudioManager.Instance.PlayAudioOnce(audioClip);
    }

    public void Show()
    {
        layer.sortingOrder = showIndex;
    }

    public void Hide()
    {
        layer.sortingOrder = PlayerPref.GetBool("AutoUnderLayer") ? hideIndex : -9999;
    }

    public void ShowForce()
    {
        layer.sortingOrder = hideIndex;
    }
}
