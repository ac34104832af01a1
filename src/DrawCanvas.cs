/*
 * One entry of the drawing panel's canvas list ("画布.prefab"). Init builds the canvas on the map
 * (canvasParent, under canvasGrandParent) with its saved curves, hidden until the entry is selected.
 * The entry's button selects the canvas, its delete button removes it. Save collects the curves into
 * curveCanvas and writes the drawing file.
 */
using JEngine.Core;
using UnityEngine;
using UnityEngine.UI;

public class DrawCanvas : MonoBehaviour
{
    public CurveCanvas curveCanvas = new CurveCanvas();
    public Transform canvasGrandParent;
    public Transform canvasParent;
    public Text curveName;
    public Button selectButton;
    public Button deleteButton;

    public void Init()
    {
        canvasParent = new GameObject(curveCanvas.curveName).transform;
        canvasParent.SetParent(canvasGrandParent, false);
        curveName.text = curveCanvas.curveName;
        foreach (SimgleCurve simgleCurve in curveCanvas.curve_list)
        {
            DrawCurve drawCurve = Instantiate(JResource.LoadRes<GameObject>("DrawCurve.prefab", JResource.MatchMode.AutoMatch), canvasParent).GetComponent<DrawCurve>();
            drawCurve.line.name = simgleCurve.lineName;
            drawCurve.InitPoint(simgleCurve.curve_poi);
            drawCurve.SetFixSize(true);
            // the lines go under the canvas here, not at the curve's Start, so that hiding the canvas takes them along
            drawCurve.line.rectTransform.SetParent(canvasParent);
            drawCurve.controlLine.rectTransform.SetParent(canvasParent);
        }
        ShowHideCanvas(false);
        selectButton.onClick.AddListener(() => DrawController.Instance.SelectDrawCanvas(this));
        deleteButton.onClick.AddListener(() => DrawController.Instance.DelCurve(this));
    }

    // a hidden canvas lies behind the camera's far plane, where DrawCurve ignores the mouse too
    public void ShowHideCanvas(bool b)
    {
        canvasParent.localPosition = new Vector3(0f, 0f, b ? 0f : 1000f);
    }

    public void Save()
    {
        curveCanvas.curve_list.Clear();
        foreach (DrawCurve drawCurve in canvasParent.GetComponentsInChildren<DrawCurve>())
        {
            // a deleted curve is saved empty before it goes; a single point is no line
            if (drawCurve.simgleCurve.curve_poi.Count > 1)
            {
                curveCanvas.curve_list.Add(drawCurve.simgleCurve);
            }
        }
        DrawController.Instance.SaveCurveJson();
    }
}
