using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small progress overlay of the automatic cloud sync: Open (0), Half (0.5), End (1, then hide), ForceEnd (hide).
/// </summary>
public class AutoLoadingController : MonoBehaviour
{
    public static AutoLoadingController Instance;
    public CanvasGroup canvasGroup;
    public Slider slider;

    private void Awake()
    {
        Instance = this;
    }

    public void Open()
    {
        slider.DOKill();
        slider.value = 0;
        canvasGroup.DOKill();
        canvasGroup.DOFade(1, 0.2f);
    }

    public void Half()
    {
        slider.DOValue(0.5f, 0.2f);
    }

    public void End()
    {
        slider.DOValue(1, 0.2f).onComplete = ForceEnd;
    }

    public void ForceEnd()
    {
        canvasGroup.DOKill();
        canvasGroup.DOFade(0, 0.2f);
    }
}
