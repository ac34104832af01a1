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
		Vector3 vector = Display.RelativeMouseAt(eventData.position);
		if (vector != Vector3.zero)
		{
			if ((int)vector.z != targetDisplay)
			{
				return;
			}
		}
		else
		{
			vector = eventData.position;
		}
		Vector2 vector2;
		if (camera == null)
		{
			float num = Screen.width;
			float num2 = Screen.height;
			if (targetDisplay > 0 && targetDisplay < Display.displays.Length)
			{
				num = Display.displays[targetDisplay].systemWidth;
				num2 = Display.displays[targetDisplay].systemHeight;
			}
			vector2 = new Vector2(vector.x / num, vector.y / num2);
		}
		else
		{
			vector2 = camera.ScreenToViewportPoint(vector);
		}
		if (vector2.x < 0f || vector2.x > 1f || vector2.y < 0f || vector2.y > 1f)
		{
			return;
		}
		float maxValue = float.MaxValue;
		Ray ray = default(Ray);
		if (camera != null)
		{
			ray = camera.ScreenPointToRay(vector);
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
		Raycast(canvas, camera, vector, graphicsForCanvas, m_RaycastResults);
		int count = m_RaycastResults.Count;
		for (int i = 0; i < count; i++)
		{
			GameObject gameObject = m_RaycastResults[i].gameObject;
			bool flag = true;
			if (base.ignoreReversedGraphics)
			{
				if (camera == null)
				{
					Vector3 rhs = gameObject.transform.rotation * Vector3.forward;
					flag = Vector3.Dot(Vector3.forward, rhs) > 0f;
				}
				else
				{
					Vector3 lhs = camera.transform.rotation * Vector3.forward;
					Vector3 rhs2 = gameObject.transform.rotation * Vector3.forward;
					flag = Vector3.Dot(lhs, rhs2) > 0f;
				}
			}
			if (!flag)
			{
				continue;
			}
			float num3 = 0f;
			if (camera == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				num3 = 0f;
			}
			else
			{
				Transform transform = gameObject.transform;
				Vector3 forward = transform.forward;
				num3 = Vector3.Dot(forward, transform.position - camera.transform.position) / Vector3.Dot(forward, ray.direction);
				if (num3 < 0f)
				{
					continue;
				}
			}
			if (!(num3 >= maxValue))
			{
				RaycastResult item = new RaycastResult
				{
					gameObject = gameObject,
					module = this,
					distance = num3,
					screenPosition = vector,
					index = resultAppendList.Count,
					depth = GetGraphicDepth(m_RaycastResults[i]),
					sortingLayer = canvas.sortingLayerID,
					sortingOrder = canvas.sortingOrder
				};
				resultAppendList.Add(item);
			}
		}
	}

	private static void Raycast(Canvas canvas, Camera eventCamera, Vector2 pointerPosition, IList<Graphic> foundGraphics, List<Graphic> results)
	{
		int count = foundGraphics.Count;
		Graphic graphic = null;
		int num = -1;
		for (int i = 0; i < count; i++)
		{
			Graphic graphic2 = foundGraphics[i];
			if (graphic2.raycastTarget)
			{
				int graphicDepth = GetGraphicDepth(graphic2);
				if (graphicDepth != -1 && !GetGraphicCanvasRenderer(graphic2).cull && RectTransformUtility.RectangleContainsScreenPoint(graphic2.rectTransform, pointerPosition, eventCamera) && !(eventCamera != null && eventCamera.WorldToScreenPoint(graphic2.rectTransform.position).z > eventCamera.farClipPlane) && graphic2.Raycast(pointerPosition, eventCamera) && graphicDepth > num)
				{
					num = graphicDepth;
					graphic = graphic2;
				}
			}
		}
		if (graphic != null)
		{
			results.Add(graphic);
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
		bool flag = false;
		// A screen-space overlay canvas has no event camera; its positions are screen pixels.
		Vector3 vector = eventCamera != null ? eventCamera.WorldToViewportPoint(curPos) : new Vector3(curPos.x / Screen.width, curPos.y / Screen.height, 0f);
		if (vector.x < 0f || vector.y < 0f || vector.x > 1f || vector.y > 1f)
		{
			flag = true;
		}
		_IsOutScreen = flag;
	}
}
