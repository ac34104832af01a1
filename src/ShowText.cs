/*
 * Fades a CanvasGroup in while the pointer is over this element and back to its alwaysShow state
 * on exit. With isStartShow the text starts visible and, once JumpScene reports loading is
 * complete, hides after startShowTime seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class showText : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public CanvasGroup text;
    private bool isMouseOn = false;
    public bool alwaysShow = false;
    public bool isStartShow = false;

    public int startShowTime = 10;

    // Start is called before the first frame update
    void Start()
    {
        ShowText(isStartShow || alwaysShow);

        if (isStartShow)
        {
            JumpScene.Instance.LoadingCompleteCallBack += () =>
            {
                Invoke(nameof(HideText),startShowTime);
            };
        }
    }

    public void ShowText(bool show)
    {
        text.DOFade(show ? 1 : 0, 0.33f);
    }


    public void HideText()
    {
        // Skipped while hovered; the exit handler restores the resting state later.
        if (isMouseOn)
        {
            return;
        }

        ShowText(alwaysShow);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isMouseOn = true;
        ShowText(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isMouseOn = false;
        ShowText(alwaysShow);
    }

    void OnDestroy()
    {
        // Kills the fade tween so it doesn't touch the CanvasGroup after teardown.
        text.DOKill();
    }
}
