/*
 * A handle of a curve (DrawCurve): square handles (even objectNumber) are anchor points, round ones
 * (odd) are control points. Dragging with the left button moves the point; a right click deletes an
 * anchor or makes a control point linear again. While SetFixSize is on the handle keeps its size on
 * screen when the map zooms.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CurvePointControl : MonoBehaviour, IBeginDragHandler, IDragHandler, IPointerClickHandler
{
    public int objectNumber;
    public DrawCurve drawCurve;
    private bool isFix;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // the map must not pan under the handle; the camera unlocks itself on mouse up
        Camera.main.GetComponent<cameraController>().SetCanDo1(false);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
        pos.z = 0;
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
        drawCurve.UpdateLine(objectNumber, pos);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Right)
        {
            return;
        }
        if (objectNumber % 2 == 0)
        {
            drawCurve.DelPoint(objectNumber);
        }
        else
        {
            drawCurve.SetLinear(objectNumber, this);
        }
    }

    public void SetFixSize(bool b)
    {
        if (isFix == b)
        {
            return;
        }
        isFix = b;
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

    // the zoom scale is meant for the world size; a control point sits under its scaled anchor, so it
    // goes back to its point of the line
    private void FixUpdate(Vector3 size)
    {
        Vector3 parent = transform.parent.lossyScale;
        transform.localScale = new Vector3(size.x / parent.x, size.y / parent.y, 1f);
        Vector3 point = drawCurve.controlLine.points3[objectNumber];
        transform.position = new Vector3(point.x, point.y, transform.position.z);
    }

    private void OnDestroy()
    {
        SetFixSize(false);
    }
}
