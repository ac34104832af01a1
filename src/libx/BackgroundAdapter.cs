/*
 * Scales the background uniformly so it covers the whole canvas, using the larger of the two
 * canvas-to-reference size ratios. It is computed once from OnStart and again on every Update,
 * including in edit mode.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace libx
{
	/// <summary>
	/// 设置UGUI背景保持自适应缩放
	/// 需指定UI根节点的 UGUI ScaleWidth or ScaleHeight，此规则同样作用于背景
	/// 背景 RectTransform 的宽高必须按 CanvasScaler.referenceResolution
	/// </summary>
	[ExecuteInEditMode]
	public class BackgroundAdapter : MonoBehaviour
	{
		/// <summary>
		/// UI根节点需要指定 CanvasScaler
		/// </summary>
		private CanvasScaler _scaler;

		public void OnStart()
		{
			UpdateScale();
		}

		private void UpdateScale()
		{
			// The scaler is looked up in the parents only on the first call and then cached.
			if (_scaler == null) _scaler = GetComponentInParent<CanvasScaler>();
			var referenceResolution = _scaler.referenceResolution;

			var rect = _scaler.transform as RectTransform;
			if (rect == null) return;

			var sizeDelta = rect.sizeDelta;
			// With a 2400x1080 canvas and a 1920x1080 reference, the ratios are 1.25 and 1, so s
			// is 1.25: the height fills and the width overflows.
			var s = Mathf.Max(sizeDelta.x / referenceResolution.x, sizeDelta.y / referenceResolution.y);
			var scale = Vector3.one * s;
			transform.localScale = scale;
		}

		[Conditional("UNITY_EDITOR")]
		private void Update()
		{
			UpdateScale();
		}
	}
}
