/*
 * Scrolls a ScrollRect's content back and forth horizontally while the text is wider than its
 * area, shown by a positive sizeDelta.x. FixedUpdate starts the cycle once overflow appears.
 * ScrollValue waits 2 seconds, tweens to one end, flips direction and restarts itself when the
 * tween completes. OnEnable resumes the cycle, and OnDisable kills the tween.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TextScroll : MonoBehaviour
{
    public ScrollRect rect;
    public RectTransform textRect;
    public RectTransform selfRect;
    private bool canScroll;
    private bool isForward = true;
    private void FixedUpdate()
    {
        if (!canScroll)
        {
            if (textRect.sizeDelta.x > 0)
            {
                canScroll = true;
                // Jumps to the start instantly before the first wait.
                rect.DOHorizontalNormalizedPos(0, 0);
                isForward = true;
                StartCoroutine("ScrollValue");
            }
        }
        else
        {
            if (textRect.sizeDelta.x <= 0)
            {
                canScroll = false;
            }
        }
    }

    private void OnEnable()
    {
        if (canScroll)
        {
            rect.DOHorizontalNormalizedPos(0, 0);
            isForward = true;
            StartCoroutine("ScrollValue");
        }
    }

    private void OnDisable()
    {
        rect.DOKill();
    }

    private IEnumerator ScrollValue()
    {
        yield return new WaitForSeconds(2);
        if (canScroll && rect.gameObject.activeSelf)
            rect.DOHorizontalNormalizedPos(isForward ? 1 : 0,
                textRect.sizeDelta.x * 0.025f).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    isForward = !isForward;
                    if (canScroll && this.gameObject.activeSelf)
                    {
                        try
                        {
                            StartCoroutine("ScrollValue");
                        }
                        catch { }
                    }
                });
    }
}
