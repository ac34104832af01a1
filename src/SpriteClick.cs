/*
 * Handles mouse input on the POI marker sprite held in pOIObj. A right press then release over it
 * toggles the POI's selection when clicks are not locked. A left click goes to DrawCurveManager in
 * edit mode, or to ClickPOI otherwise. Hovering raises the sprite's sorting order, moves it
 * forward in local z and shows a delayed tip, and leaving restores them.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteClick : MonoBehaviour
{
    public POIObj pOIObj;
    private bool rightMouseDown;
    private Coroutine showTips;

    void OnMouseOver()
    {
        if (Input.GetMouseButtonDown(1))
        {
            rightMouseDown = true;
        }
        if (rightMouseDown && Input.GetMouseButtonUp(1) && !ClickPOI.Instance.lockClick)
        {
            rightMouseDown = false;
            //发送点击埋点
            var props = new Dictionary<string, object>();
            props.Add("poi_id", pOIObj.poiId);
            props.Add("click_mode", "rightClick");
            UnityEngine.Analytics.AnalyticsEvent.Custom("POI_Click", props);

            pOIObj.SetSelected(!pOIObj.isSelected);
        }
    }
    /// <summary>
    /// The delay lets OnMouseExit stop this coroutine, so a quick pass over the sprite shows no
    /// tip.
    /// </summary>
    IEnumerator ShowTips(float delayTime, List<string> str, float time)
    {
        yield return new WaitForSeconds(delayTime);
        MouseTips.Instance.ClearTips();
        MouseTips.Instance.StartTips(str, time);
    }
    void OnMouseUpAsButton()
    {
        Debug.Log("点击了POI:" + MonoController.Instance.id_poi[pOIObj.poiId]["markerTitle"].ToString() + pOIObj.poiId);
        if (ClickPOI.Instance.isDraged == false && !ClickPOI.Instance.lockClick)
        {
            if (DrawCurveManager.Instance.isEdit == true)
            {
                DrawCurveManager.Instance.AddPoint(pOIObj);
                return;
            }
            ClickPOI.Instance.Click(pOIObj, false, false, null);
            gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 199;
            transform.DOLocalMoveZ(-3, 0);
        }
    }

    void OnMouseEnter()
    {
        if (ClickPOI.Instance.lockClick || cameraController.Instance.canDo != true)
        {
            return;
        }
        if (pOIObj.isQDExtra && pOIObj.isQDHide)
        {
            showTips = StartCoroutine(ShowTips(0.5f, new List<string>() { "该点位不属于当前岛屿形态，请点击岛屿切换岛屿形态", pOIObj.isSelected ? "右键快速取消标记" : "右键快速标记" }, 3));
        }
        else
        {
            showTips = StartCoroutine(ShowTips(0.5f, new List<string>() { pOIObj.isSelected ? "右键快速取消标记" : "右键快速标记" }, 1.5f));
        }
        pOIObj.isHovered = true;
        if (pOIObj.isClicked == false)
        {
            // Hover values: visible gives order 10 at z -2, isQDHide gives 7 at z -1, and
            // invisible gives 7 at z 1; clicked markers keep their own.
            gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = pOIObj.poi_visible ? (pOIObj.isQDHide ? 7 : 10) : 7;
            transform.DOLocalMoveZ(pOIObj.poi_visible ? (pOIObj.isQDHide ? -1f : -2) : 1, 0);
            pOIObj.ResetImage();
        }
        // Entering with the right button held selects an unselected POI, or deselects a selected
        // one with Left Alt, unless a selection rectangle is being drawn.
        if ((!pOIObj.isSelected && !Input.GetKey(KeyCode.LeftAlt) && RightSelectObjects.Instance.drawRectangle == false && Input.GetMouseButton(1)) ||
            (pOIObj.isSelected && Input.GetKey(KeyCode.LeftAlt) && RightSelectObjects.Instance.drawRectangle == false && Input.GetMouseButton(1)))
        {
            pOIObj.SetSelected(!pOIObj.isSelected);
        }
    }

    public void OnMouseExit()
    {
        pOIObj.isHovered = false;
        // showTips is unset when OnMouseEnter returned early; any exception from stopping it is
        // ignored.
        try
        {
            StopCoroutine(showTips);
        }
        catch { }

        SetDefaultSortingOrder();
        pOIObj.ResetImage();
    }

    /// <summary>
    /// Resting values for unclicked markers: visible gives order 8 (9 for style 3) at z 0, and
    /// invisible or isQDHide gives order 6 at z 2; a marker at z 400 or beyond keeps its z.
    /// </summary>
    public void SetDefaultSortingOrder()
    {
        if (pOIObj.isClicked == false)
        {
            gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder =
                pOIObj.poi_visible ? (pOIObj.isQDHide ? 6 : (pOIObj.style == 3 ? 9 : 8)) : 6;
            if (transform.position.z < 400)
                transform.DOLocalMoveZ(pOIObj.poi_visible ? (pOIObj.isQDHide ? 2 : 0) : 2, 0);
        }
    }
}
