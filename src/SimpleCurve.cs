/*
 * Draws one curve from four inspector points as a continuous 2-pixel line of segments pieces; with
 * any other count it logs and draws nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class SimpleCurve : MonoBehaviour
{
	public Vector2[] curvePoints;
	public int segments = 50;

	void Start()
	{
		if (curvePoints.Length != 4) {
			Debug.Log ("Curve points array must have 4 elements only");
			return;
		}
		var linePoints = new List<Vector2>(segments + 1);
		var line = new VectorLine ("Curve", linePoints, 2.0f, LineType.Continuous, Joins.Weld);
		line.MakeCurve(curvePoints, segments);
		line.Draw();
	}
}
