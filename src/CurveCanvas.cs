/*
 * Named canvas holding a list of curves, which starts empty with a default name.
 */
using System.Collections.Generic;

public class CurveCanvas
{
	public string curveName = "新的画布";

	public List<SimgleCurve> curve_list = new List<SimgleCurve>();
}
