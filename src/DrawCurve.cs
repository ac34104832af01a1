/*
 * Lets the user build and edit a chain of cubic Bezier curves drawn with Vectrosity.
 * controlLine.points3 stores four points per curve (anchor, control, anchor, control), and line
 * holds the rendered result with segments points per curve plus one. Adding, inserting or deleting
 * points edits that list and then rebuilds the draggable CurvePointControl handles under canvas;
 * each handle's objectNumber is the list index it drives through UpdateLine. Neighbouring curves
 * share an end anchor stored twice, at 4i + 2 and 4i + 4, and only the first copy gets a handle.
 * Every edit restarts a 10-second timer that calls Save.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

/// <summary>
/// canvas must be assigned before Awake, which reads its parent; canvas holds the anchor handles
/// and is emptied whenever handles are rebuilt.
/// </summary>
public class DrawCurve : MonoBehaviour
{
	public Texture2D lineTex2;

	public Texture2D frontTex;

	public Texture2D backTex;

	public Texture lineTexture;

	public Texture dottedLineTexture;

	public GameObject anchorPoint;

	public GameObject controlPoint;

	public Transform canvas;

	public Transform canvasParent;

	public CanvasGroup canvasGroup;

	/// <summary>
	/// Rendered curve, resized to segments * numberOfCurves + 1 points so that curve i, written
	/// from offset segments * i, ends where curve i + 1 begins.
	/// </summary>
	public VectorLine line;

	/// <summary>
	/// Holds the Bezier points themselves, four per curve, and draws them as a thin guide line;
	/// even indices are anchors and odd ones are controls.
	/// </summary>
	public VectorLine controlLine;

	public SimgleCurve simgleCurve = new SimgleCurve();

	public Color lineColor = Color.white;

	public Color dottedLineColor = Color.yellow;

	/// <summary>
	/// Line points generated per curve; with the default 60, three curves make a 181-point line.
	/// </summary>
	public int segments = 60;

	/// <summary>
	/// Count of four-point groups in controlLine; it stays at least 1 even with no points, matching
	/// the one-curve size line is given.
	/// </summary>
	private int numberOfCurves = 1;

	[SerializeField]
	private int pointIndex;

	/// <summary>
	/// Most recently created anchor handle; control handles created afterwards are parented to it
	/// so they move with it.
	/// </summary>
	private CurvePointControl anchorObject;

	private bool useDottedLine;

	private int oldSegments;

	public bool isSelected;

	/// <summary>
	/// Whether handles are shown; handles created while it is set get SetFixSize(true).
	/// </summary>
	private bool isShowControl;

	/// <summary>
	/// Segment last highlighted yellow in LateUpdate, painted red again when the pointer leaves it.
	/// </summary>
	private int lastIndex;

	/// <summary>
	/// Whether FixUpdate is subscribed to GameController's delegate; guards against subscribing
	/// twice.
	/// </summary>
	public bool isShow;

	private void Awake()
	{
		try
		{
			// Registers the arrow end cap used by line below; any exception from the call is
			// swallowed so Awake still finishes.
			VectorLine.SetEndCap("arrow2", EndCap.Both, -0.5f, -1.5f, 1f, 2f, lineTex2, frontTex, backTex);
		}
		catch
		{
		}
		// Captured here because Start moves both lines under it, beside canvas.
		canvasParent = canvas.parent;
		pointIndex = 0;
		oldSegments = segments;
		controlLine = new VectorLine("Control Line", new List<Vector3>(), lineTexture, 3f);
		controlLine.rectTransform.gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
		// Alpha starts at 0, so the guide line stays hidden until ShowControl fades it in.
		controlLine.color = new Color(0f, 0.75f, 0.1f, 0f);
		// Zero-duration tween, so local z becomes -1 immediately.
		controlLine.rectTransform.DOLocalMoveZ(-1f, 0f, false);
		// Capacity segments + 1 fits one curve; later edits call Resize as curves are added or
		// removed.
		line = new VectorLine("Curve", new List<Vector3>(segments + 1), lineTexture, 8f, LineType.Continuous, Joins.Weld)
		{
			smoothColor = true,
			endCap = "arrow2",
			name = "新的线条",
			continuousTexture = true
		};
		// Sets local z to 0 immediately; LateUpdate only reacts to the mouse while the curve's
		// world z is 0.
		line.rectTransform.DOLocalMoveZ(0f, 0f, false);
	}

	private void Start()
	{
		controlLine.rectTransform.SetParent(canvasParent);
		line.rectTransform.SetParent(canvasParent);
	}

	/// <summary>
	/// Copies the line name and every control point, duplicated anchors included, into simgleCurve;
	/// InitPoint takes back this same flat four-per-curve list.
	/// </summary>
	public void SaveSingle()
	{
		simgleCurve.lineName = line.name;
		List<SerializableVector3> points = new List<SerializableVector3>();
		foreach (Vector3 point in controlLine.points3)
		{
			points.Add(point);
		}
		simgleCurve.curve_poi = points;
	}

	/// <summary>
	/// Switches line between the dotted style (width 32, texture scale 4) and the solid style
	/// (width 10, texture scale 0), as useDottedLine selects.
	/// </summary>
	private void SetLine()
	{
		if (useDottedLine)
		{
			line.texture = dottedLineTexture;
			line.color = dottedLineColor;
			line.lineWidth = 32f;
			line.textureScale = 4f;
		}
		else
		{
			line.texture = lineTexture;
			line.color = lineColor;
			line.lineWidth = 10f;
			line.textureScale = 0f;
		}
	}

	/// <summary>
	/// Creates an anchor handle at pointIndex and a control handle at pointIndex + 1, parents the
	/// control to the anchor, and advances pointIndex by 2. Both read their positions from
	/// controlLine, so those points must already exist.
	/// </summary>
	public void AddControlObjects()
	{
		anchorObject = Instantiate(anchorPoint, controlLine.points3[pointIndex], Quaternion.identity).GetComponent<CurvePointControl>();
		anchorObject.transform.SetParent(canvas, true);
		anchorObject.transform.DOLocalMoveZ(0f, 0f, false);
		// objectNumber is the controlLine index this handle writes to through UpdateLine.
		anchorObject.objectNumber = pointIndex++;
		anchorObject.drawCurve = this;
		CurvePointControl controlObject = Instantiate(controlPoint, controlLine.points3[pointIndex], Quaternion.identity).GetComponent<CurvePointControl>();
		controlObject.transform.SetParent(anchorObject.transform, true);
		controlObject.transform.DOLocalMoveZ(0f, 0f, false);
		controlObject.objectNumber = pointIndex++;
		controlObject.drawCurve = this;
		if (isShowControl)
		{
			anchorObject.SetFixSize(true);
			controlObject.SetFixSize(true);
		}
	}

	/// <summary>
	/// Creates one handle at pointIndex: an anchor when the index is even, otherwise a control
	/// parented to the last anchor created, which must already exist.
	/// </summary>
	public void AddControlObject()
	{
		if (pointIndex % 2 == 0)
		{
			anchorObject = Instantiate(anchorPoint, controlLine.points3[pointIndex], Quaternion.identity).GetComponent<CurvePointControl>();
			anchorObject.transform.SetParent(canvas, true);
			anchorObject.transform.DOLocalMoveZ(0f, 0f, false);
			anchorObject.objectNumber = pointIndex++;
			anchorObject.drawCurve = this;
			if (isShowControl)
			{
				anchorObject.SetFixSize(true);
			}
		}
		else
		{
			CurvePointControl controlObject = Instantiate(controlPoint, controlLine.points3[pointIndex], Quaternion.identity).GetComponent<CurvePointControl>();
			controlObject.transform.SetParent(anchorObject.transform, true);
			controlObject.transform.DOLocalMoveZ(0f, 0f, false);
			controlObject.objectNumber = pointIndex++;
			controlObject.drawCurve = this;
			if (isShowControl)
			{
				controlObject.SetFixSize(true);
			}
		}
	}

	/// <summary>
	/// Writes a dragged handle's position into controlLine and redraws the affected curve;
	/// curveNumber = objectNumber / 4 picks the four-point group and its line offset curveNumber *
	/// segments.
	/// </summary>
	public void UpdateLine(int objectNumber, Vector3 pos)
	{
		Vector3 oldPos = controlLine.points3[objectNumber];
		controlLine.points3[objectNumber] = pos;
		int curveNumber = objectNumber / 4;
		int firstPoint = curveNumber * 4;
		// Moving an anchor carries its own control by the same offset. After index 0 only anchors
		// at 4i + 2 have handles, so an inner one also overwrites its copy at +2, shifts the next
		// curve's control at +3 and redraws that curve. Example: anchor 2 dragged from (100,0) to
		// (110,5) moves [3] and [5] by (10,5), sets [4] to (110,5), and redraws curves 1 and 0.
		if (objectNumber % 2 == 0)
		{
			controlLine.points3[objectNumber + 1] += pos - oldPos;
			// Excludes index 0 and the last anchor (Count - 2), which have no following curve.
			if (objectNumber > 0 && objectNumber < controlLine.points3.Count - 2)
			{
				controlLine.points3[objectNumber + 2] = pos;
				controlLine.points3[objectNumber + 3] += pos - oldPos;
				line.MakeCurve(controlLine.points3[firstPoint + 4], controlLine.points3[firstPoint + 5], controlLine.points3[firstPoint + 6], controlLine.points3[firstPoint + 7], segments, (curveNumber + 1) * segments);
			}
		}
		line.MakeCurve(controlLine.points3[firstPoint], controlLine.points3[firstPoint + 1], controlLine.points3[firstPoint + 2], controlLine.points3[firstPoint + 3], segments, curveNumber * segments);
		line.Draw3D();
		controlLine.Draw3D();
		// Restarts the 10-second save timer, so a drag saves once, 10 seconds after its last move.
		CancelInvoke(nameof(Save));
		Invoke(nameof(Save), 10f);
	}

	/// <summary>
	/// Rebuilds from a saved flat point list: replaces the points, destroys every handle, sizes
	/// line for Count / 4 curves (at least 1), then recreates handles and curves in index order.
	/// Example: 12 points give 3 curves and a line of 3 * 60 + 1 = 181 points.
	/// </summary>
	public void InitPoint(List<SerializableVector3> savedPoints)
	{
		List<Vector3> points = new List<Vector3>();
		foreach (SerializableVector3 point in savedPoints)
		{
			points.Add(point);
		}
		controlLine.points3 = points;
		pointIndex = 0;
		while (canvas.childCount > 0)
		{
			DestroyImmediate(canvas.GetChild(0).gameObject);
		}
		numberOfCurves = Mathf.Max(1, savedPoints.Count / 4);
		line.Resize(segments * numberOfCurves + 1);
		// An empty list gets no handles; a single point gets only its anchor handle and no curve.
		if (controlLine.points3.Count == 0)
		{
			return;
		}
		if (controlLine.points3.Count == 1)
		{
			AddControlObject();
			return;
		}
		line.MakeCurve(controlLine.points3[0], controlLine.points3[1], controlLine.points3[2], controlLine.points3[3], segments);
		line.Draw3D();
		// These two calls create handles 0 to 3 for the first curve.
		AddControlObjects();
		AddControlObjects();
		for (int i = 1; i < numberOfCurves; i++)
		{
			// Skips the duplicated start anchor at 4i, which has no handle of its own.
			pointIndex++;
			Vector3 pos = controlLine.points3[pointIndex];
			CurvePointControl controlObject = Instantiate(controlPoint, pos, Quaternion.identity).GetComponent<CurvePointControl>();
			// The next curve's first control is parented to the end anchor it shares with the
			// previous curve, so dragging that anchor moves it.
			controlObject.transform.SetParent(anchorObject.transform, true);
			controlObject.objectNumber = pointIndex++;
			controlObject.drawCurve = this;
			AddControlObjects();
			controlLine.Draw3D();
			line.MakeCurve(controlLine.points3[pointIndex - 4], controlLine.points3[pointIndex - 3], controlLine.points3[pointIndex - 2], controlLine.points3[pointIndex - 1], segments, segments * i);
			line.Draw3D();
		}
		line.color = Color.white;
		SaveSingle();
	}

	/// <summary>
	/// Runs from the delayed Invoke calls and from DelLine; after refreshing simgleCurve it asks
	/// DrawController's lastDrawCanvas to save.
	/// </summary>
	public void Save()
	{
		SaveSingle();
		DrawController.Instance.lastDrawCanvas.Save();
	}

	/// <summary>
	/// Appends a curve that continues from the last one without a target position. The code treats
	/// pointIndex as the list's Count, so pointIndex - 2 is the last anchor and pointIndex - 4 the
	/// anchor before it.
	/// </summary>
	private void AddPoint()
	{
		// Adds nothing once line points, control points and one more curve would exceed 16383.
		if (line.points3.Count + controlLine.points3.Count + segments + 4 > 16383)
		{
			return;
		}
		controlLine.points3.Add(controlLine.points3[pointIndex - 2]);
		controlLine.points3.Add(controlLine.points3[pointIndex - 1]);
		// Example: previous anchors (0,0) and (100,0) give step (25,0), so the new end anchor
		// lands at (125,0).
		Vector3 step = (controlLine.points3[pointIndex - 2] - controlLine.points3[pointIndex - 4]) * 0.25f;
		controlLine.points3.Add(controlLine.points3[pointIndex - 2] + step);
		controlLine.points3.Add(controlLine.points3[pointIndex - 1] + step);
		// If the new end anchor falls outside the screen rectangle, both new end points are placed
		// on the other side of the shared anchor instead.
		if (controlLine.points3[pointIndex + 2].x > Screen.width || controlLine.points3[pointIndex + 2].y > Screen.height || controlLine.points3[pointIndex + 2].x < 0f || controlLine.points3[pointIndex + 2].y < 0f)
		{
			controlLine.points3[pointIndex + 2] = controlLine.points3[pointIndex - 2] - step;
			controlLine.points3[pointIndex + 3] = controlLine.points3[pointIndex - 1] - step;
		}
		// Reflects the previous end control through the shared anchor: control (75,0) and anchor
		// (100,0) give (125,0), which keeps the join smooth. Index pointIndex is the anchor copy
		// and gets no handle.
		Vector3 controlPos = controlLine.points3[pointIndex - 1] + (controlLine.points3[pointIndex] - controlLine.points3[pointIndex - 1]) * 2f;
		pointIndex++;
		controlLine.points3[pointIndex] = controlPos;
		CurvePointControl controlObject = UnityEngine.Object.Instantiate(controlPoint, controlPos, Quaternion.identity).GetComponent<CurvePointControl>();
		controlObject.transform.SetParent(anchorObject.transform, true);
		controlObject.objectNumber = pointIndex++;
		controlObject.drawCurve = this;
		AddControlObjects();
		controlLine.Draw3D();
		line.Resize(segments * ++numberOfCurves + 1);
		line.MakeCurve(controlLine.points3[pointIndex - 4], controlLine.points3[pointIndex - 3], controlLine.points3[pointIndex - 2], controlLine.points3[pointIndex - 1], segments, segments * (numberOfCurves - 1));
		line.color = Color.red;
		line.Draw3D();
		CancelInvoke(nameof(Save));
		Invoke(nameof(Save), 10f);
	}

	/// <summary>
	/// Extends the path to pos. The first point only creates an anchor, the second builds the first
	/// curve, and later points append a curve that starts at the last anchor. Controls sit a
	/// quarter of the way along the straight segment from each end: from (0,0) to (100,0) they are
	/// (25,0) and (75,0).
	/// </summary>
	public void AddPoint(Vector3 pos)
	{
		if (line.points3.Count + controlLine.points3.Count + segments + 4 > 16383)
		{
			return;
		}
		if (controlLine.points3.Count == 0)
		{
			controlLine.points3.Add(pos);
			AddControlObject();
			CancelInvoke(nameof(Save));
			Invoke(nameof(Save), 10f);
		}
		else if (controlLine.points3.Count == 1)
		{
			// pointIndex is 1 here, so pointIndex - 1 is the single existing anchor.
			Vector3 handleOffset = (pos - controlLine.points3[pointIndex - 1]) * 0.25f;
			controlLine.points3.Add(controlLine.points3[pointIndex - 1] + handleOffset);
			controlLine.points3.Add(pos);
			controlLine.points3.Add(pos - handleOffset);
			controlLine.Draw3D();
			line.MakeCurve(controlLine.points3[0], controlLine.points3[1], controlLine.points3[2], controlLine.points3[3], segments);
			line.Draw3D();
			AddControlObject();
			AddControlObjects();
			CancelInvoke(nameof(Save));
			Invoke(nameof(Save), 10f);
		}
		else
		{
			// pointIndex equals Count here, so pointIndex - 2 is the last anchor, which is copied
			// to start the new curve.
			Vector3 handleOffset = (pos - controlLine.points3[pointIndex - 2]) * 0.25f;
			controlLine.points3.Add(controlLine.points3[pointIndex - 2]);
			controlLine.points3.Add(controlLine.points3[pointIndex - 2] + handleOffset);
			controlLine.points3.Add(pos);
			controlLine.points3.Add(pos - handleOffset);
			// Skips the anchor copy; AddControlObject then makes the odd-index control under the
			// last anchor, and AddControlObjects makes the new end pair.
			pointIndex++;
			AddControlObject();
			AddControlObjects();
			controlLine.Draw3D();
			line.Resize(segments * ++numberOfCurves + 1);
			line.MakeCurve(controlLine.points3[pointIndex - 4], controlLine.points3[pointIndex - 3], controlLine.points3[pointIndex - 2], controlLine.points3[pointIndex - 1], segments, segments * (numberOfCurves - 1));
			line.color = Color.red;
			line.Draw3D();
			CancelInvoke(nameof(Save));
			Invoke(nameof(Save), 10f);
		}
	}

	/// <summary>
	/// Splits curve insertNumber at pos by inserting four points after its first control, then
	/// rebuilds all handles and redraws every curve. Each Insert at firstPoint + 2 pushes the
	/// earlier ones right, so the final order is pos, pos + (pos - next), pos, pos - (previous -
	/// pos). The old end anchor and control shift right and become the new curve's end.
	/// </summary>
	public void InsertPoint(int insertNumber, Vector3 pos, Vector3 previous, Vector3 next)
	{
		int firstPoint = insertNumber * 4;
		if (line.points3.Count + controlLine.points3.Count + segments + 4 <= 16383)
		{
			Vector3 fromNext = (pos - next) * 1f;
			Vector3 toPrevious = (previous - pos) * 1f;
			controlLine.points3.Insert(firstPoint + 2, pos - toPrevious);
			controlLine.points3.Insert(firstPoint + 2, pos);
			controlLine.points3.Insert(firstPoint + 2, pos + fromNext);
			controlLine.points3.Insert(firstPoint + 2, pos);
			line.MakeCurve(controlLine.points3[0], controlLine.points3[1], controlLine.points3[2], controlLine.points3[3], segments);
			line.Draw3D();
			line.Resize(segments * ++numberOfCurves + 1);
			// Destroys all handles and recreates them from index 0 in the same order InitPoint
			// uses.
			pointIndex = 0;
			while (canvas.childCount > 0)
			{
				DestroyImmediate(canvas.GetChild(0).gameObject);
			}
			AddControlObjects();
			AddControlObjects();
			for (int i = 1; i < numberOfCurves; i++)
			{
				pointIndex++;
				AddControlObject();
				AddControlObjects();
				controlLine.Draw3D();
				line.MakeCurve(controlLine.points3[pointIndex - 4], controlLine.points3[pointIndex - 3], controlLine.points3[pointIndex - 2], controlLine.points3[pointIndex - 1], segments, segments * i);
				line.Draw3D();
			}
			CancelInvoke(nameof(Save));
			Invoke(nameof(Save), 10f);
		}
	}

	/// <summary>
	/// Removes the anchor at controlLine index curveIndex, then rebuilds handles and curves.
	/// </summary>
	public void DelPoint(int curveIndex)
	{
		// With one curve, deleting its end anchor (index 2) keeps only the start anchor, and any
		// other index keeps only the old end anchor. The survivor is drawn as a curve collapsed
		// onto that point.
		if (controlLine.points3.Count == 4)
		{
			if (curveIndex == 2)
			{
				controlLine.points3.RemoveAt(controlLine.points3.Count - 1);
				controlLine.points3.RemoveAt(controlLine.points3.Count - 1);
				controlLine.points3.RemoveAt(controlLine.points3.Count - 1);
			}
			else
			{
				controlLine.points3.RemoveAt(0);
				controlLine.points3.RemoveAt(0);
				controlLine.points3.RemoveAt(controlLine.points3.Count - 1);
			}
			numberOfCurves = 1;
			line.Resize(segments * numberOfCurves + 1);
			pointIndex = 0;
			while (canvas.childCount > 0)
			{
				DestroyImmediate(canvas.GetChild(0).gameObject);
			}
			AddControlObject();
			line.MakeCurve(controlLine.points3[0], controlLine.points3[0], controlLine.points3[0], controlLine.points3[0], segments);
			line.Draw3D();
			controlLine.Draw3D();
		}
		else if (controlLine.points3.Count == 1)
		{
			// A lone anchor takes the whole line with it.
			DelLine();
			return;
		}
		else
		{
			// Deleting the final anchor drops the last curve. Otherwise four points go from
			// curveIndex: for an inner anchor 4i + 2, curve i then runs to curve i + 1's end
			// anchor; for index 0, the first curve goes.
			if (curveIndex == controlLine.points3.Count - 2)
			{
				controlLine.points3.RemoveAt(controlLine.points3.Count - 1);
				controlLine.points3.RemoveAt(controlLine.points3.Count - 1);
				controlLine.points3.RemoveAt(controlLine.points3.Count - 1);
				controlLine.points3.RemoveAt(controlLine.points3.Count - 1);
			}
			else
			{
				Debug.Log(curveIndex);
				controlLine.points3.RemoveAt(curveIndex);
				controlLine.points3.RemoveAt(curveIndex);
				controlLine.points3.RemoveAt(curveIndex);
				controlLine.points3.RemoveAt(curveIndex);
			}
			line.Resize(segments * --numberOfCurves + 1);
			line.MakeCurve(controlLine.points3[0], controlLine.points3[1], controlLine.points3[2], controlLine.points3[3], segments);
			line.Draw3D();
			controlLine.Draw3D();
			pointIndex = 0;
			while (canvas.childCount > 0)
			{
				DestroyImmediate(canvas.GetChild(0).gameObject);
			}
			AddControlObjects();
			AddControlObjects();
			for (int i = 1; i < numberOfCurves; i++)
			{
				pointIndex++;
				AddControlObject();
				AddControlObjects();
				controlLine.Draw3D();
				line.MakeCurve(controlLine.points3[pointIndex - 4], controlLine.points3[pointIndex - 3], controlLine.points3[pointIndex - 2], controlLine.points3[pointIndex - 1], segments, segments * i);
				line.Draw3D();
			}
		}
		CancelInvoke(nameof(Save));
		Invoke(nameof(Save), 10f);
	}

	/// <summary>
	/// Resets one control to its quarter-way default and redraws its curve. Index 4i + 1 becomes
	/// anchor1 + (anchor2 - anchor1) / 4, and 4i + 3 becomes anchor2 - (anchor2 - anchor1) / 4;
	/// anchors (0,0) and (100,0) give (25,0) and (75,0). Other indices change no point but still
	/// redraw and schedule a save.
	/// </summary>
	public void SetLinear(int curveIndex, CurvePointControl curvePointControl)
	{
		if (line.points3.Count + controlLine.points3.Count + segments + 4 <= 16383)
		{
			if (curveIndex % 4 == 1)
			{
				Vector3 handleOffset = (controlLine.points3[curveIndex + 1] - controlLine.points3[curveIndex - 1]) * 0.25f;
				controlLine.points3[curveIndex] = controlLine.points3[curveIndex - 1] + handleOffset;
			}
			else if (curveIndex % 4 == 3)
			{
				Vector3 handleOffset = (controlLine.points3[curveIndex - 1] - controlLine.points3[curveIndex - 3]) * 0.25f;
				controlLine.points3[curveIndex] = controlLine.points3[curveIndex - 1] - handleOffset;
			}
			// Moves the handle to match, since this change did not come from dragging it.
			curvePointControl.transform.position = controlLine.points3[curveIndex];
			controlLine.Draw3D();
			if (curveIndex % 4 == 1)
			{
				line.MakeCurve(controlLine.points3[curveIndex - 1], controlLine.points3[curveIndex], controlLine.points3[curveIndex + 1], controlLine.points3[curveIndex + 2], segments, segments * (curveIndex / 4));
			}
			else if (curveIndex % 4 == 3)
			{
				line.MakeCurve(controlLine.points3[curveIndex - 3], controlLine.points3[curveIndex - 2], controlLine.points3[curveIndex - 1], controlLine.points3[curveIndex], segments, segments * (curveIndex / 4));
			}
			line.color = Color.red;
			line.Draw3D();
			CancelInvoke(nameof(Save));
			Invoke(nameof(Save), 10f);
		}
	}

	/// <summary>
	/// Resizes line for the current segments value and regenerates every curve; skipped when
	/// segments * 4 * numberOfCurves exceeds 65534.
	/// </summary>
	private void ChangeSegments()
	{
		if (segments * 4 * numberOfCurves <= 65534)
		{
			line.Resize(segments * numberOfCurves + 1);
			for (int i = 0; i < numberOfCurves; i++)
			{
				line.MakeCurve(controlLine.points3[i * 4], controlLine.points3[i * 4 + 1], controlLine.points3[i * 4 + 2], controlLine.points3[i * 4 + 3], segments, segments * i);
			}
			line.Draw3D();
		}
	}

	/// <summary>
	/// Callback registered through SetFixSize; redraws both lines and ignores size.
	/// </summary>
	public void FixUpdate(Vector3 size)
	{
		controlLine.Draw3D();
		line.Draw3D();
	}

	/// <summary>
	/// Over 0.2 seconds, fades the guide line's alpha and the handle canvas group, and toggles
	/// whether the handles take input. A call with the current state returns early.
	/// </summary>
	public void ShowControl(bool b)
	{
		if (isShowControl == b)
		{
			return;
		}
		isShowControl = b;
		if (b)
		{
			DOTween.To(() => controlLine.color, delegate(Color x)
			{
				controlLine.color = x;
			}, new Color(controlLine.color.r, controlLine.color.g, controlLine.color.b, 1f), 0.2f);
			canvasGroup.DOFade(1f, 0.2f);
			canvasGroup.blocksRaycasts = canvasGroup.interactable = true;
			try
			{
				foreach (CurvePointControl curvePointControl in canvas.GetComponentsInChildren<CurvePointControl>())
				{
					curvePointControl.SetFixSize(true);
				}
			}
			catch
			{
			}
		}
		else
		{
			DOTween.To(() => controlLine.color, delegate(Color x)
			{
				controlLine.color = x;
			}, new Color(controlLine.color.r, controlLine.color.g, controlLine.color.b, 0f), 0.2f);
			canvasGroup.DOFade(0f, 0.2f);
			canvasGroup.blocksRaycasts = canvasGroup.interactable = false;
			try
			{
				foreach (CurvePointControl curvePointControl in canvas.GetComponentsInChildren<CurvePointControl>())
				{
					curvePointControl.SetFixSize(false);
				}
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Handles mouse picking while the manager is in edit mode and the curve sits at world z 0.
	/// </summary>
	private void LateUpdate()
	{
		if (line != null && DrawCurveManager.Instance.isEdit && line.rectTransform.position.z == 0f)
		{
			// Selects this curve on left-button release over it, unless a drag is in progress or
			// Alt is down while a curve is already current.
			if (!ClickPOI.Instance.isDraged && (!DrawCurveManager.Instance.isAltDown || !(DrawCurveManager.Instance.currentCurve != null)) && Input.GetMouseButtonUp(0) && line.Selected(Input.mousePosition))
			{
				DrawCurveManager.Instance.SelectCurve(this);
			}
			// Selected reports the hovered segment in index. While this curve is selected, that
			// segment is painted yellow and the previous one red again. Width is 12 while hovered
			// and 8 otherwise, and the line is redrawn only when the width changes.
			if (!line.Selected(Input.mousePosition, out int index))
			{
				if (isSelected)
				{
					line.SetColor(Color.red, lastIndex);
					lastIndex = index;
				}
				if (line.lineWidth != 8f)
				{
					line.SetWidth(8f);
					line.Draw3D();
				}
			}
			else
			{
				if (isSelected)
				{
					line.SetColor(Color.red, lastIndex);
					line.SetColor(Color.yellow, index);
					lastIndex = index;
				}
				if (line.lineWidth != 12f)
				{
					line.SetWidth(12f);
					line.Draw3D();
				}
			}
		}
	}

	/// <summary>
	/// Clears all points and handles, deselects, and saves at once, cancelling any pending save, so
	/// the empty list is stored before both VectorLines are destroyed. The second Destroy also
	/// removes this GameObject; line is left null, which LateUpdate checks.
	/// </summary>
	public void DelLine()
	{
		controlLine.points3.Clear();
		numberOfCurves = 1;
		line.Resize(segments + 1);
		pointIndex = 0;
		while (canvas.childCount > 0)
		{
			DestroyImmediate(canvas.GetChild(0).gameObject);
		}
		DrawCurveManager.Instance.SelectCurve(null);
		CancelInvoke(nameof(Save));
		Save();
		VectorLine.Destroy(ref line);
		VectorLine.Destroy(ref controlLine, base.gameObject);
	}

	/// <summary>
	/// Moves every object tagged GameController to the controlLine point at its CurvePointControl's
	/// objectNumber.
	/// </summary>
	private void ChangeResolution()
	{
		foreach (GameObject handle in GameObject.FindGameObjectsWithTag("GameController"))
		{
			handle.transform.position = controlLine.points3[handle.GetComponent<CurvePointControl>().objectNumber];
		}
	}

	/// <summary>
	/// Unsubscribes FixUpdate so GameController stops calling a destroyed component.
	/// </summary>
	private void OnDestroy()
	{
		SetFixSize(false);
	}

	/// <summary>
	/// When b is true, subscribes FixUpdate to GameController's delegate and runs it once with
	/// currentSize; otherwise it unsubscribes. A repeated value does nothing, and the null check
	/// lets teardown run after GameController is gone.
	/// </summary>
	public void SetFixSize(bool b)
	{
		if (isShow == b)
		{
			return;
		}
		isShow = b;
		if (b)
		{
			GameController.Instance.delegate_func += FixUpdate;
			FixUpdate(GameController.Instance.currentSize);
		}
		else if (GameController.Instance != null)
		{
			GameController.Instance.delegate_func -= FixUpdate;
		}
	}
}
