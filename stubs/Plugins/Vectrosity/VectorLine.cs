// Stand-in for Vectrosity (VectorLine and its enums). A line keeps its points (the caller's list, by
// reference), colour, width, texture settings and its own GameObject, builds curves and ellipses
// into its points and answers hit tests in screen space; it renders nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }
	public enum Joins { Weld, None }
	public enum EndCap { Both, None }

	public class VectorLine
	{
		static readonly Dictionary<string, Texture2D[]> endCaps = new Dictionary<string, Texture2D[]>();

		readonly LineType lineType;
		List<Vector3> m_points3;
		List<Vector2> m_points2;
		bool drawn3D;
		string m_endCap;

		public RectTransform rectTransform { get; }
		public Color32 color { get; set; } = new Color32(255, 255, 255, 255);
		public float lineWidth { get; set; }
		public Texture texture { get; set; }
		public float textureScale { get; set; }
		public bool smoothColor { get; set; }
		public bool continuousTexture { get; set; }
		public bool alignOddWidthToPixels { get; set; }

		/// <summary>
		/// The Joins argument is ignored in every constructor, so Joins.Weld has no effect here,
		/// whereas Vectrosity welds the segment joins.
		/// </summary>
		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
			: this(name, texture, width, lineType) => m_points3 = Filled(points);

		public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
			: this(name, texture, width, lineType) => m_points2 = Filled(points);

		public VectorLine(string name, List<Vector2> points, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
			: this(name, points, null, width, lineType, joins) { }

		VectorLine(string name, Texture texture, float width, LineType lineType)
		{
			rectTransform = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
			this.texture = texture;
			lineWidth = width;
			this.lineType = lineType;
		}

		/// <summary>An empty list with a capacity is filled with that many zero points.</summary>
		static List<T> Filled<T>(List<T> points)
		{
			if (points.Count == 0 && points.Capacity > 0) points.AddRange(new T[points.Capacity]);
			return points;
		}

		public string name
		{
			get => rectTransform.gameObject.name;
			set => rectTransform.gameObject.name = value;
		}

		public List<Vector3> points3 { get => m_points3; set => m_points3 = value; }
		public List<Vector2> points2 => m_points2;

		/// <summary>The name of an end cap registered with SetEndCap.</summary>
		public string endCap
		{
			get => m_endCap;
			set
			{
				if (!endCaps.ContainsKey(value)) { Debug.LogError("VectorLine: end cap \"" + value + "\" is not set up"); return; }
				m_endCap = value;
			}
		}

		int Count => m_points2 != null ? m_points2.Count : m_points3.Count;
		int SegmentCount => lineType == LineType.Continuous ? Mathf.Max(Count - 1, 0) : Count / 2;

		void SetPoint(int i, Vector3 p)
		{
			if (m_points2 != null) m_points2[i] = new Vector2(p.x, p.y);
			else m_points3[i] = p;
		}

		/// <summary>
		/// Only the textures are kept under the name; the offsets and scales, which Vectrosity uses
		/// to place and size the caps, are ignored.
		/// </summary>
		public static void SetEndCap(string name, EndCap capType, float offsetFront, float offsetBack, float scaleFront, float scaleBack, params Texture2D[] textures)
		{
			if (capType == EndCap.None) endCaps.Remove(name);
			else endCaps[name] = textures;
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			Object.Destroy(line.rectTransform.gameObject);
			line = null;
		}

		public static void Destroy(ref VectorLine line, GameObject go)
		{
			Destroy(ref line);
			if (go != null) Object.Destroy(go);
		}

		/// <summary>Draws in screen space: points are pixels.</summary>
		public void Draw() => drawn3D = false;

		/// <summary>Draws in world space: points are projected through the main camera.</summary>
		public void Draw3D() => drawn3D = true;

		public void SetWidth(float width) => lineWidth = width;

		/// <summary>Recolours one segment of the drawn mesh, which this stand-in does not build.</summary>
		public void SetColor(Color32 color, int index)
		{
		}

		public void Resize(int newCount)
		{
			if (m_points2 != null) Resize(m_points2, newCount);
			else Resize(m_points3, newCount);
		}

		static void Resize<T>(List<T> points, int newCount)
		{
			if (newCount < points.Count) points.RemoveRange(newCount, points.Count - newCount);
			else points.AddRange(new T[newCount - points.Count]);
		}

		/// <summary>Writes a cubic Bézier (anchor1, control1, control2, anchor2) as segments pieces from index.</summary>
		public void MakeCurve(Vector3 anchor1, Vector3 control1, Vector3 anchor2, Vector3 control2, int segments, int index = 0)
		{
			if (!Fits("MakeCurve", segments, index)) return;
			for (int i = 0; i < segments; i++)
				WriteSegment(index, i, Bezier(anchor1, control1, anchor2, control2, (float)i / segments), Bezier(anchor1, control1, anchor2, control2, (float)(i + 1) / segments));
		}

		public void MakeCurve(Vector2[] curvePoints, int segments, int index = 0)
		{
			if (curvePoints.Length != 4) { Debug.LogError("VectorLine.MakeCurve needs 4 curve points"); return; }
			MakeCurve(curvePoints[0], curvePoints[1], curvePoints[2], curvePoints[3], segments, index);
		}

		public void MakeEllipse(Vector3 origin, float xRadius, float yRadius, int segments, int index)
		{
			if (!Fits("MakeEllipse", segments, index)) return;
			float step = 2 * Mathf.PI / segments;
			for (int i = 0; i < segments; i++)
				WriteSegment(index, i, origin + new Vector3(Mathf.Sin(i * step) * xRadius, Mathf.Cos(i * step) * yRadius, 0),
					origin + new Vector3(Mathf.Sin((i + 1) * step) * xRadius, Mathf.Cos((i + 1) * step) * yRadius, 0));
		}

		bool Fits(string method, int segments, int index)
		{
			int needed = lineType == LineType.Continuous ? segments + 1 : segments * 2;
			if (index >= 0 && index + needed <= Count) return true;
			Debug.LogError("VectorLine." + method + ": line \"" + name + "\" has too few points for " + segments + " segments at index " + index);
			return false;
		}

		void WriteSegment(int index, int i, Vector3 from, Vector3 to)
		{
			if (lineType == LineType.Continuous)
			{
				SetPoint(index + i, from);
				SetPoint(index + i + 1, to);
			}
			else
			{
				SetPoint(index + i * 2, from);
				SetPoint(index + i * 2 + 1, to);
			}
		}

		static Vector3 Bezier(Vector3 a1, Vector3 c1, Vector3 a2, Vector3 c2, float t)
		{
			float u = 1 - t;
			return u * u * u * a1 + 3 * u * u * t * c1 + 3 * u * t * t * c2 + t * t * t * a2;
		}

		public bool Selected(Vector2 p) => Selected(p, out _);

		/// <summary>True when p (screen pixels) lies within half the line width of a segment; index is that segment.</summary>
		public bool Selected(Vector2 p, out int index)
		{
			Camera cam = drawn3D && m_points3 != null ? Camera.main : null;
			for (int s = 0; s < SegmentCount; s++)
			{
				int i = lineType == LineType.Continuous ? s : s * 2;
				if (DistanceToSegment(p, ScreenPoint(i, cam), ScreenPoint(i + 1, cam)) <= lineWidth * 0.5f)
				{
					index = s;
					return true;
				}
			}
			index = -1;
			return false;
		}

		Vector2 ScreenPoint(int i, Camera cam)
		{
			if (m_points2 != null) return m_points2[i];
			Vector3 p = cam != null ? cam.WorldToScreenPoint(m_points3[i]) : m_points3[i];
			return new Vector2(p.x, p.y);
		}

		static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float len2 = ab.x * ab.x + ab.y * ab.y;
			float t = len2 == 0 ? 0 : Mathf.Clamp01(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / len2);
			Vector2 d = p - (a + ab * t);
			return Mathf.Sqrt(d.x * d.x + d.y * d.y);
		}
	}
}
