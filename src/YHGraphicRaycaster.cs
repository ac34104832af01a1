/*
 * Stands in for Unity UI's GraphicRaycaster on one canvas. It reports no hits while the pointer
 * drags, when the canvas is missing, or when the canvas's own position lies outside the event
 * camera's viewport. Per canvas it keeps at most one hit: the raycast-target graphic with the
 * greatest depth under the pointer. Depth and renderer go through GetGraphicDepth and
 * GetGraphicCanvasRenderer so YHImage instances use their cached renderer. The out-of-screen flag
 * is cached and recomputed only when the transform moves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class YHGraphicRaycaster : GraphicRaycaster
{
	public Camera TargetCamera;

	private Canvas m_Canvas;

	public bool _IsOutScreen;

	private Canvas canvas;

	[NonSerialized]
	private List<Graphic> m_RaycastResults = new List<Graphic>();

	private Vector3 mLastCheckPostion = Vector3.zero;

	/// <summary>
	/// Fills TargetCamera from the base camera on first use. While the base returns null, every
	/// later read asks again.
	/// </summary>
	public override Camera eventCamera
	{
		get
		{
			if (TargetCamera == null)
			{
				TargetCamera = base.eventCamera;
			}
			return TargetCamera;
		}
	}

	protected override void Awake()
	{
		// A missing Canvas leaves canvas null, and Raycast then returns no hits.
		canvas = GetComponent<Canvas>();
	}

	public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
	{
		if (eventData.dragging)
		{
			return;
		}
		if (canvas == null)
		{
			return;
		}
		if (IsOutScreen)
		{
			return;
		}
		IList<Graphic> graphicsForCanvas = GraphicRegistry.GetGraphicsForCanvas(canvas);
		if (graphicsForCanvas == null || graphicsForCanvas.Count == 0)
		{
			return;
		}
		Camera camera = eventCamera;
		int targetDisplay;
		if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || camera == null)
		{
			targetDisplay = canvas.targetDisplay;
		}
		else
		{
			targetDisplay = camera.targetDisplay;
		}
		// A zero result means no per-display information, so the raw position is used. Otherwise z
		// carries the display index, which must match the target display.
		Vector3 eventPosition = Display.RelativeMouseAt(eventData.position);
		if (eventPosition != Vector3.zero)
		{
			if ((int)eventPosition.z != targetDisplay)
			{
				return;
			}
		}
		else
		{
			eventPosition = eventData.position;
		}
		Vector2 viewportPosition;
		if (camera == null)
		{
			float displayWidth = Screen.width;
			float displayHeight = Screen.height;
			if (targetDisplay > 0 && targetDisplay < Display.displays.Length)
			{
				displayWidth = Display.displays[targetDisplay].systemWidth;
				displayHeight = Display.displays[targetDisplay].systemHeight;
			}
			// Example: on a 1920x1080 display, pointer (960,540) becomes viewport (0.5,0.5);
			// anything outside 0..1 returns no hits.
			viewportPosition = new Vector2(eventPosition.x / displayWidth, eventPosition.y / displayHeight);
		}
		else
		{
			viewportPosition = camera.ScreenToViewportPoint(eventPosition);
		}
		if (viewportPosition.x < 0f || viewportPosition.x > 1f || viewportPosition.y < 0f || viewportPosition.y > 1f)
		{
			return;
		}
		// hitDistance stays at float.MaxValue in this method, so every finite distance passes the
		// check further down.
		float hitDistance = float.MaxValue;
		Ray ray = default(Ray);
		if (camera != null)
		{
			ray = camera.ScreenPointToRay(eventPosition);
		}
		if (canvas.renderMode != RenderMode.ScreenSpaceOverlay && base.blockingObjects != BlockingObjects.None && camera != null)
		{
			float z = ray.direction.z;
			if (!Mathf.Approximately(0f, z))
			{
				Mathf.Abs((camera.farClipPlane - camera.nearClipPlane) / z);
			}
		}
		m_RaycastResults.Clear();
		Raycast(canvas, camera, eventPosition, graphicsForCanvas, m_RaycastResults);
		int count = m_RaycastResults.Count;
		for (int i = 0; i < count; i++)
		{
			GameObject go = m_RaycastResults[i].gameObject;
			bool appendGraphic = true;
			if (base.ignoreReversedGraphics)
			{
				if (camera == null)
				{
					Vector3 graphicForward = go.transform.rotation * Vector3.forward;
					appendGraphic = Vector3.Dot(Vector3.forward, graphicForward) > 0f;
				}
				else
				{
					Vector3 cameraForward = camera.transform.rotation * Vector3.forward;
					Vector3 graphicForward = go.transform.rotation * Vector3.forward;
					appendGraphic = Vector3.Dot(cameraForward, graphicForward) > 0f;
				}
			}
			if (!appendGraphic)
			{
				continue;
			}
			float distance = 0f;
			if (camera == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				distance = 0f;
			}
			else
			{
				Transform transform = go.transform;
				Vector3 forward = transform.forward;
				// Distance along the pointer ray to the graphic's plane. A negative value means
				// the graphic is behind the camera, and it is skipped.
				distance = Vector3.Dot(forward, transform.position - camera.transform.position) / Vector3.Dot(forward, ray.direction);
				if (distance < 0f)
				{
					continue;
				}
			}
			if (!(distance >= hitDistance))
			{
				RaycastResult castResult = new RaycastResult
				{
					gameObject = go,
					module = this,
					distance = distance,
					screenPosition = eventPosition,
					index = resultAppendList.Count,
					depth = GetGraphicDepth(m_RaycastResults[i]),
					sortingLayer = canvas.sortingLayerID,
					sortingOrder = canvas.sortingOrder
				};
				resultAppendList.Add(castResult);
			}
		}
	}

	/// <summary>
	/// Scans every registered graphic and appends only the deepest one that passes all tests.
	/// Example: if graphics at depths 3 and 7 both contain the pointer, only the depth-7 graphic is
	/// added.
	/// </summary>
	private static void Raycast(Canvas canvas, Camera eventCamera, Vector2 pointerPosition, IList<Graphic> foundGraphics, List<Graphic> results)
	{
		int count = foundGraphics.Count;
		Graphic topGraphic = null;
		int topDepth = -1;
		for (int i = 0; i < count; i++)
		{
			Graphic candidate = foundGraphics[i];
			if (candidate.raycastTarget)
			{
				int graphicDepth = GetGraphicDepth(candidate);
				// In order: the depth must not be -1 (not drawn), the renderer must not be culled,
				// the rectangle must contain the pointer, the graphic must sit within the far clip
				// plane, and the graphic's own Raycast must accept the point.
				if (graphicDepth != -1 && !GetGraphicCanvasRenderer(candidate).cull && RectTransformUtility.RectangleContainsScreenPoint(candidate.rectTransform, pointerPosition, eventCamera) && !(eventCamera != null && eventCamera.WorldToScreenPoint(candidate.rectTransform.position).z > eventCamera.farClipPlane) && candidate.Raycast(pointerPosition, eventCamera) && graphicDepth > topDepth)
				{
					topDepth = graphicDepth;
					topGraphic = candidate;
				}
			}
		}
		if (topGraphic != null)
		{
			results.Add(topGraphic);
		}
	}

	public static int GetGraphicDepth(Graphic graphic)
	{
		if (graphic is YHImage)
		{
			return (graphic as YHImage).depth;
		}
		return graphic.depth;
	}

	public static CanvasRenderer GetGraphicCanvasRenderer(Graphic graphic)
	{
		if (graphic is YHImage)
		{
			return (graphic as YHImage).canvasRenderer;
		}
		return graphic.canvasRenderer;
	}

	/// <summary>
	/// Rechecks only when a component of the position differs exactly from the last one seen. A
	/// canvas sitting at the origin matches the initial zero and returns the default false until it
	/// moves.
	/// </summary>
	public bool IsOutScreen
	{
		get
		{
			Vector3 position = base.transform.position;
			if (position.x != mLastCheckPostion.x || position.y != mLastCheckPostion.y || position.z != mLastCheckPostion.z)
			{
				mLastCheckPostion = position;
				CheckOutScreenMethod(position);
			}
			return _IsOutScreen;
		}
	}

	private void CheckOutScreenMethod(Vector3 curPos)
	{
		bool outScreen = false;
		// A screen-space overlay canvas has no event camera; its positions are screen pixels.
		Vector3 viewportPosition = eventCamera != null ? eventCamera.WorldToViewportPoint(curPos) : new Vector3(curPos.x / Screen.width, curPos.y / Screen.height, 0f);
		if (viewportPosition.x < 0f || viewportPosition.y < 0f || viewportPosition.x > 1f || viewportPosition.y > 1f)
		{
			outScreen = true;
		}
		_IsOutScreen = outScreen;
	}
}
