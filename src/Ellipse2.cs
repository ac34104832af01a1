/*
 * Draws numberOfEllipses ellipses at random screen centres with random radii, all as one textured
 * line, each made of segments pieces.
 */
using System.Collections.Generic;
using Vectrosity;
using UnityEngine;

public class Ellipse2 : MonoBehaviour
{
	public Texture lineTexture;
	public int segments = 60;
	public int numberOfEllipses = 10;

	void Start()
	{
		var linePoints = new List<Vector2>(segments * 2 * numberOfEllipses);
		var line = new VectorLine ("Line", linePoints, lineTexture, 3.0f);
		for (int i = 0; i < numberOfEllipses; i++) {
			var centerPoint = new Vector2 (Random.Range (0, Screen.width),
			                               Random.Range (0, Screen.height));
			// Each ellipse fills its own block of segments * 2 points, so with 60 segments ellipse
			// 3 starts at index 360.
			line.MakeEllipse (centerPoint, Random.Range (10, Screen.width / 2),
			                  Random.Range (10, Screen.height / 2), segments,
			                  i * (segments * 2));
		}
		line.Draw ();
	}
}
