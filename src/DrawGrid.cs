/*
 * Draws a screen grid of one-pixel lines whose spacing a slider sets between 5 and 200 pixels,
 * rebuilding it when the GUI changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class DrawGrid : MonoBehaviour
{
	private VectorLine gridLine;
	public int gridPixels = 50;

	void Start()
	{
		gridLine = new VectorLine ("Grid", new List<Vector2> (), 1.0f);
		gridLine.alignOddWidthToPixels = true;
		MakeGrid ();
	}

	void OnGUI()
	{
		GUI.Label (new Rect (10, 10, 30, 20), gridPixels.ToString ());
		gridPixels = (int)GUI.HorizontalSlider (new Rect (40, 15, 590, 20), gridPixels, 5.0f, 200.0f);
		if (GUI.changed)
			MakeGrid ();
	}

	void MakeGrid()
	{
		// One vertical line per column step and one horizontal line per row step, two points each:
		// at 1920x1080 with 50 pixels that is (39 + 22) * 2 = 122 points.
		int pointCount = ((Screen.width / gridPixels + 1) + (Screen.height / gridPixels + 1)) * 2;
		gridLine.Resize (pointCount);
		int index = 0;

		// Vertical lines span the full height, and the loop below adds horizontal lines across the
		// full width.
		for (int i = 0; i < Screen.width; i += gridPixels) {
			gridLine.points2[index++] = new Vector2(i, 0);
			gridLine.points2[index++] = new Vector2(i, Screen.height - 1);
		}

		for (int i = 0; i < Screen.height; i += gridPixels) {
			gridLine.points2[index++] = new Vector2(0, i);
			gridLine.points2[index++] = new Vector2(Screen.width - 1, i);
		}

		gridLine.Draw ();
	}
}
