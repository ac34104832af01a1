// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions and the Sprite module):
// tweens on Transform, Camera, Material and SpriteRenderer, and DOKill by target.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>
		/// DOTween's DOMove also takes an optional snapping argument; this stub has none and never
		/// rounds.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
			=> Tweener.Create(target, () => target.position, v => target.position = v, endValue, duration, Tweener.Lerp);

		public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
			=> Tweener.Create(target, () => target.position.z, Tweener.Snap(z => { var p = target.position; p.z = z; target.position = p; }, snapping), endValue, duration, Tweener.Lerp);

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> Tweener.Create(target, () => target.localPosition,
				v => target.localPosition = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v,
				endValue, duration, Tweener.Lerp);

		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
			=> Tweener.Create(target, () => target.localPosition.z, Tweener.Snap(z => { var p = target.localPosition; p.z = z; target.localPosition = p; }, snapping), endValue, duration, Tweener.Lerp);

		public static Tweener DOScale(this Transform target, float endValue, float duration)
			=> Tweener.Create(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, Tweener.Lerp);

		/// <summary>
		/// DOTween's DORotate also takes a RotateMode; this stub has none and always slerps toward
		/// the quaternion for endValue.
		/// </summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
			=> target.DORotateQuaternion(Quaternion.Euler(endValue), duration);

		public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
			=> Tweener.Create(target, () => target.rotation, q => target.rotation = q, endValue, duration, Quaternion.Slerp);

		public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
			=> Tweener.Create(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration, Tweener.Lerp);

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
			=> Tweener.Create(target, () => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration, Tweener.Lerp);

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
			=> Tweener.Create(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Tweener.Lerp);

		/// <summary>Kills the tweens whose target is this component (completing them first if asked); returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false) => DOTweenComponent.Kill(target, complete);
	}
}
