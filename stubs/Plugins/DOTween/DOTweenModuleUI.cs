// Stand-in for DOTween's UI module (DOTweenModuleUI): tweens on CanvasGroup, Graphic (Image, Text,
// TMP_Text), RectTransform, Slider and ScrollRect. Global namespace, as the callers use it.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class DOTweenModuleUI
{
	public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		=> Tweener.Create(target, () => target.alpha, x => target.alpha = x, endValue, duration, Tweener.Lerp);

	public static Tweener DOFade(this Graphic target, float endValue, float duration)
		=> Tweener.Create(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Tweener.Lerp);

	public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		=> Tweener.Create(target, () => target.color, c => target.color = c, endValue, duration, Tweener.Lerp);

	/// <summary>
	/// Unlike DOTween's UI module, the anchored-position, size-delta, slider and scroll tweens here
	/// take no snapping argument, so their values are never rounded to whole numbers.
	/// </summary>
	public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		=> Tweener.Create(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Tweener.Lerp);

	public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
		=> Tweener.Create(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, Tweener.Lerp);

	public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		=> Tweener.Create(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, Tweener.Lerp);

	public static Tweener DOAnchorPos3DY(this RectTransform target, float endValue, float duration)
		=> Tweener.Create(target, () => target.anchoredPosition3D.y, y => { var p = target.anchoredPosition3D; p.y = y; target.anchoredPosition3D = p; }, endValue, duration, Tweener.Lerp);

	public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
		=> Tweener.Create(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Tweener.Lerp);

	public static Tweener DOPivotX(this RectTransform target, float endValue, float duration)
		=> Tweener.Create(target, () => target.pivot.x, x => target.pivot = new Vector2(x, target.pivot.y), endValue, duration, Tweener.Lerp);

	public static Tweener DOValue(this Slider target, float endValue, float duration)
		=> Tweener.Create(target, () => target.value, x => target.value = x, endValue, duration, Tweener.Lerp);

	public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration)
		=> Tweener.Create(target, () => target.horizontalNormalizedPosition, x => target.horizontalNormalizedPosition = x, endValue, duration, Tweener.Lerp);
}
