/*
 * Passes a left click on a static POI sprite to DrawCurveManager in edit mode, or to ClickPOI
 * otherwise, ignoring it after a drag or while clicks are locked.
 */
using UnityEngine;

public class SpriteClickStatic : MonoBehaviour
{
    public POIObj pOIObj;
    void OnMouseUpAsButton()
    {
        Debug.Log("点击了StaticPOI:" + pOIObj.poiId);
        if (ClickPOI.Instance.isDraged == false && !ClickPOI.Instance.lockClick)
        {
            if (DrawCurveManager.Instance.isEdit == true)
            {
                DrawCurveManager.Instance.AddPoint(pOIObj);
                return;
            }
            ClickPOI.Instance.Click(pOIObj, false, false, null);
        }
    }
}
