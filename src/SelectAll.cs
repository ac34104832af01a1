/*
 * Drives a select-all toggle over the ItemSelect components under content. CheckAll shows none,
 * some or all selected through the sprite. Click selects the rest, or clicks every item again when
 * all are already selected. Instance is set in Awake so other code can reach the toggle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SelectAll : MonoBehaviour
{
    public static SelectAll Instance;
    public Sprite not;
    public Sprite half;
    public Sprite selected;
    public Image image;

    public Transform content;
    public Transform cancelcontent;

    public AudioClip audioClipOn;
    public AudioClip audioClipOff;

    private void Awake()
    {
        Instance = this;
    }

    public void CheckAll()
    {
        int tempCount = 0;
        foreach (var item in content.GetComponentsInChildren<ItemSelect>())
        {
            if (item.isClcked)
            {
                tempCount++;
            }
        }

        // Empty content counts as none selected.
        if (tempCount == 0)
        {
            image.sprite = not;
        }
        else if (tempCount < content.GetComponentsInChildren<ItemSelect>().Length)
        {
            image.sprite = half;
        }
        else
        {
            image.sprite = selected;
        }
    }

    public void Click()
    {
        int tempCount = 0;
        foreach (var item in content.GetComponentsInChildren<ItemSelect>())
        {
            if (item.isClcked)
            {
                tempCount++;
            }
        }

        // With no items, 0 < 0 is false, so the clearing branch runs over nothing and only the off
        // sound plays.
        if (tempCount < content.GetComponentsInChildren<ItemSelect>().Length)
        {
            foreach (var item in content.GetComponentsInChildren<ItemSelect>())
            {
                if (!item.isClcked)
                {
                    // Per-item sound is switched off before each Click so one clip plays for the
                    // whole batch.
                    item.ClickAudio = false;
                    item.Click();
                }
            }
            AudioManager.Instance.audioSource.PlayOneShot(audioClipOn);
        }
        else
        {
            foreach (var item in content.GetComponentsInChildren<ItemSelect>())
            {
                item.ClickAudio = false;
                item.Click();
            }
            AudioManager.Instance.audioSource.PlayOneShot(audioClipOff);
        }
    }
}
