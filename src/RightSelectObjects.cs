/*
 * Ctrl plus a right-button drag draws a translucent box, and on release each POIV-tagged object
 * whose screen position lies inside it is selected, or deselected when Left Alt is held.
 * GameController's selected-id list updates at once. When the current time arrives, the time map,
 * PlayerPref entries and each POI's CheckSelect follow, and then the JSON is saved.
 */
using UnityEngine;
using System.Collections.Generic;

public class RightSelectObjects : MonoBehaviour
{
    /// <summary>
    /// Instance creates a new GameObject with this component when none exists; Awake overwrites the
    /// field, so the last instance to wake wins.
    /// </summary>
    private static RightSelectObjects instance;
    /// <summary>
    /// True from the starting press until the right button is released; OnGUI draws the box only
    /// while it is set.
    /// </summary>
    public bool drawRectangle = false;

    public static RightSelectObjects Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("RightSelectObjects");
                instance = go.AddComponent<RightSelectObjects>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public Color rectColor = Color.green;
    private Vector3 start = Vector3.zero;

    // Update is called once per frame
    void Update()
    {
        if (drawRectangle == false)
        {
            // A drag can start in either order: Ctrl held and then a right press, or the right
            // button held and then a Ctrl press. The return skips the release check on the
            // starting frame.
            if ((Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(1)) || (Input.GetKeyDown(KeyCode.LeftControl) && Input.GetMouseButton(1)))
            {
                drawRectangle = true;
                start = Input.mousePosition;
                Debug.Log("开始画线");
                return;
            }
        }
        if (drawRectangle == true)
        {
            // Releasing the right button ends the drag whether or not Ctrl is still down.
            if (Input.GetMouseButtonUp(1))
            {
                drawRectangle = false;
                checkSelection(start, Input.mousePosition);
            }
        }

    }

    private void OnGUI()
    {
        if (drawRectangle)
        {
            Rect r = Utils.GetScreenRect(start, Input.mousePosition);
            Utils.DrawScreenRect(r, new Color(0.8f, 0.8f, 0.95f, 0.25f));
            Utils.DrawScreenRectBorder(r, 2, new Color(0.8f, 0.8f, 0.95f));
        }
    }

    /// <summary>
    /// Collects the POIs of one selection for the time callback, which empties the list after
    /// processing.
    /// </summary>
    List<POIObj> tempPOIs = new List<POIObj>();

    void checkSelection(Vector3 start, Vector3 end)
    {
        // Orders the corners so the test works for any drag direction: start (300,100) and end
        // (100,250) give min (100,100) and max (300,250).
        Vector3 min = Vector3.zero;
        Vector3 max = Vector3.zero;
        if (start.x > end.x)
        {
            min.x = end.x;
            max.x = start.x;
        }
        else
        {
            min.x = start.x;
            max.x = end.x;
        }
        if (start.y > end.y)
        {
            min.y = end.y;
            max.y = start.y;
        }
        else
        {
            min.y = start.y;
            max.y = end.y;
        }
        bool isSelect = true;
        if (Input.GetKey(KeyCode.LeftAlt))
        {
            isSelect = false;
        }

        GameObject[] gos = GameObject.FindGameObjectsWithTag("POIV");
        foreach (GameObject go in gos)
        {
            Vector3 pos = Camera.main.WorldToScreenPoint(go.transform.position);
            // z is the distance in front of the camera, so objects behind it or past the far plane
            // are skipped even when their x and y fall inside the box.
            if (pos.x >= min.x && pos.x <= max.x && pos.y >= min.y && pos.y <= max.y && pos.z >= Camera.main.nearClipPlane && pos.z <= Camera.main.farClipPlane)
            {
                POIObj tempPOI = go.GetComponent<POIObj>();

                //假如刚好popup现在选中了这一个，那么弹窗也要切换下状态
                try
                {
                    if(ClickPOI.Instance.popup.GetComponent<PopupShowHide>().pOIObj == tempPOI){
                        ClickPOI.Instance.popup.GetComponent<PopupShowHide>().ButtonSelectOnlySwitch();
                    }
                }
                catch{

                }
                tempPOI.isSelected = isSelect;
                tempPOIs.Add(tempPOI);

                if(tempPOI.isSelected)
                {
                    if(!GameController.Instance.itemSelected.Contains(tempPOI.poiId.ToString())){
                        GameController.Instance.itemSelected.Add(tempPOI.poiId.ToString());
                    }
                }else{
                    if (GameController.Instance.itemSelected.Contains(tempPOI.poiId.ToString()))
                    {
                        GameController.Instance.itemSelected.Remove(tempPOI.poiId.ToString());
                    }
                }
                
                tempPOI.SetSelect(isSelect);
            }

        }

        //勾选时，记录时间
        //先获取当前网络时间再记录
        GitFunction.Instance.GetCurrentTime((res)=>{

            GitFunction.Instance.GetCurrentWebTime((res2)=>{
                //存储当前时间
                PlayerPref.SetString("CurrentDate",res2);
            });

            PlayerPref.SetString("CurrentTime", res);
            foreach (POIObj poi in tempPOIs)
            {
                if(poi.isSelected)
                {
                    if(poi.RefreshTime != 0 && poi.RefreshTime != -2){
                        if(!GameController.Instance.itemTime.ContainsKey(poi.poiId.ToString())){
                            GameController.Instance.itemTime.Add(poi.poiId.ToString(),res);
                        }else{
                            GameController.Instance.itemTime[poi.poiId.ToString()] = res;
                        }
                    }
                    
                }else{

                    if (GameController.Instance.itemTime.ContainsKey(poi.poiId.ToString()))
                    {
                        GameController.Instance.itemTime.Remove(poi.poiId.ToString());
                    }
                }
                poi.CheckSelect();
            }
            tempPOIs.Clear();
            
            GameController.Instance.SaveJson();
        });
    }
}
