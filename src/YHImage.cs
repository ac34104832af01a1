/*
 * Image that caches its CanvasRenderer for depth lookups. After each base lifecycle hook it
 * removes itself from the canvas's GraphicRegistry whenever raycastTarget is off, so
 * YHGraphicRaycaster never scans it.
 */
using UnityEngine;
using UnityEngine.UI;

public class YHImage : Image
{
	public CanvasRenderer canvasRenderer;

	protected override void Awake()
	{
		base.Awake();
		canvasRenderer = GetComponent<CanvasRenderer>();
	}

	/// <summary>
	/// Reads the cached renderer, so it needs Awake to have run. A value of -1 makes the raycaster
	/// skip this image.
	/// </summary>
	public int depth
	{
		get
		{
			return canvasRenderer.absoluteDepth;
		}
	}

	protected override void OnTransformParentChanged()
	{
		base.OnTransformParentChanged();
		if (!base.raycastTarget)
		{
			GraphicRegistry.UnregisterGraphicForCanvas(base.canvas, this);
		}
	}

	protected override void OnCanvasHierarchyChanged()
	{
		base.OnCanvasHierarchyChanged();
		if (!base.raycastTarget)
		{
			GraphicRegistry.UnregisterGraphicForCanvas(base.canvas, this);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (!base.raycastTarget)
		{
			GraphicRegistry.UnregisterGraphicForCanvas(base.canvas, this);
		}
	}
}
