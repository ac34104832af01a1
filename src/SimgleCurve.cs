/*
 * Named curve storing its points as an ordered list of serializable vectors.
 */
using System.Collections.Generic;

public class SimgleCurve
{
	public string lineName = "新的线条";

	public List<SerializableVector3> curve_poi = new List<SerializableVector3>();
}
