/*
 * The area picker. listArea holds the area groups of the picker, each mapping its areas to the map
 * they lie on (MapSelect builds its map-to-areas table from them). ReloadArea makes an area the
 * current one: it stores it under PlayerPref "Area" and has MapSelect switch to the area's map,
 * which moves the camera there and refills the category and BX lists for the area
 * (TypeChoose.ReClicked, BXSwitch.ReClick). Click is the picker buttons' handler (area by name).
 * CheckChildArea moves the picker up while the selected-item bar is shown (hasCancelItem).
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class ItemAreaController : SerializedMonoBehaviour
{
    public static ItemAreaController Instance;

    [Serializable]
    public class AreaList
    {
        public Dictionary<Area, Map> areaMapList = new Dictionary<Area, Map>();
    }

    public List<AreaList> listArea = new List<AreaList>();
    public Area area;
    public Map map;
    public bool hasCancelItem;
    public RectTransform childArea;

    private void Awake()
    {
        Instance = this;
    }

    public void Click(string areaName)
    {
        ReloadArea((Area)Enum.Parse(typeof(Area), areaName));
    }

    public void ReloadArea(Area newArea)
    {
        area = newArea;
        PlayerPref.SetString("Area", area.ToString());
        foreach (var item in listArea)
        {
            if (item.areaMapList.ContainsKey(area))
                map = item.areaMapList[area];
        }
        MapSelect.Instance.SwitchMap(map);
    }

    public void CheckChildArea()
    {
        childArea.DOAnchorPosY(hasCancelItem ? 98 : 0, 0.33f);
    }
}
