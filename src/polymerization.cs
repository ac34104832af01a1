/*
 * Builds and manages the map markers for one selectable item. open() walks the POI ids mapped to
 * itemId, takes each marker object from POIPoolManager and, on full setup, fills it from its JSON:
 * item links, counts, icon style, extra JSON with island-state registration, and map position. For
 * markers that need no setup, open() only merges this item's sprites. POIObjs maps id to object
 * for the markers this component holds: ResetImage re-syncs their sprites with
 * itemSelect.hasSprite, close hands them to the pool, and ReUpdate clears the map. itemSelect and
 * childrenTransform must be assigned before open runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;
using DG.Tweening;
using System.Linq;

public class polymerization : MonoBehaviour
{
    public bool isBX = false;
    public int itemId = 0;
    /// <summary>
    /// Working copies of pois.list, rebuilt by both Init overloads.
    /// </summary>
    List<POI> poisTemp;
    List<POI> poisList;

    public int zoomLayer = 1;
    public int layerId;

    public float distance = 1024;

    public POIs pois = new POIs();
    public Transform childrenTransform;
    public int childCount;

    private List<POI> poisChildren = new List<POI>();

    public Vector3 position = Vector3.zero;

    public ItemSelect itemSelect;

    public bool canPol = true;

    private Vector3 vector3 = Vector3.zero;

    public Dictionary<int, GameObject> POIObjs = new Dictionary<int, GameObject>();

    private Transform transformSelf;

    private bool isOpen = false;

    private void Awake()
    {
        transformSelf = transform;
    }

    public void Init(int layerId_temp, POIs pOIs)
    {
        layerId = layerId_temp;

        pois = pOIs;

        poisTemp = new List<POI>(pois.list);
        poisList = new List<POI>(pois.list);

        childCount = pois.list.Length;

    }
    /// <summary>
    /// The position is applied only on zoomLayer 2; like the other overload, this rebuilds the
    /// working lists and childCount from pois.list.
    /// </summary>
    public void Init()
    {
        if (zoomLayer == 2)
        {
            transform.position = position;
        }
        poisTemp = new List<POI>(pois.list);
        poisList = new List<POI>(pois.list);
        childCount = pois.list.Length;
    }
    /// <summary>
    /// Forgets the held markers without passing them to the pool; close is what releases them.
    /// </summary>
    public void ReUpdate()
    {
        POIObjs.Clear();
        if (isOpen)
            isOpen = false;
    }
    /// <summary>
    /// Swaps and offsets the axes: x becomes y - 528 and y becomes -x - 2190, with z kept. For
    /// example, (20, 10, 0) becomes (-518, -2210, 0).
    /// </summary>
    public static Vector3 FixPosition(Vector3 position)
    {
        return new Vector3(position.y - 528, -position.x - 2190, position.z);
    }
    /// <summary>
    /// Clamps value into InFrom..InEnd and maps it linearly onto OutFrom..OutEnd, e.g. 5 in 0..10
    /// mapped to 100..200 gives 100 + 100 * 0.5 = 150. InFrom and InEnd must differ, since their
    /// distance is the divisor.
    /// </summary>
    float MapRangeClamp(float value, float InFrom, float InEnd, float OutFrom, float OutEnd)
    {
        value = Mathf.Clamp(value, InFrom, InEnd);
        float tempSubFrom = Mathf.Abs(InEnd - InFrom);
        float tempValueFrom = Mathf.Abs(value - InFrom) / tempSubFrom;
        return OutFrom + (OutEnd - OutFrom) * tempValueFrom;
    }
    public void open()
    {
        foreach (int poiId in MonoController.Instance.itemId_poiIds[itemId])
        {
            JObject poiJson = MonoController.Instance.id_poi[poiId];
            // Markers whose hiddenFlag is nonzero are never fetched from the pool.
            if (Utils.GetValueByKey<int>(poiJson, "hiddenFlag") != 0) continue;
            bool isCached;
            int showNum;
            // isCached and showNum from the pool choose the path below: a show count of 1 gets
            // setup, while any other count only merges this item's sprites.
            GameObject poiGO = POIPoolManager.Instance.GetPOI(poiId, out isCached, out showNum);
            POIObj poi = poiGO.GetComponent<POIObj>();
            this.POIObjs.AddUniKey(poiId, poiGO);
			if(itemSelect.item.layer_name == "山洞洞口") {
				poi.forceAlphaOne = true;
			}
            if (showNum == 1)
            {
                poiGO.transform.SetParent(childrenTransform);
                if (isCached)
                {
                    poi.CheckQDState();
                    poiGO.transform.DOMoveZ(0, 0);
                    if (itemSelect.hasSprite)
                    {
                        poi.spriteNormal.AddUniValue(itemSelect.itemId, itemSelect.spriteNormal);
                        poi.spriteSelected.AddUniValue(itemSelect.itemId, itemSelect.spriteSelected);
                    }
                    poi.ResetImage();
                    continue;
                }

                poi.json = poiJson;
                poi.poiId = poiId;
                poi.UID = MonoController.Instance.GetUID(poiId);
                poi.RefreshTime = Utils.GetValueByKey<int>(poiJson, "refreshTime");
                poi.videoPath = Utils.GetValueByKey<string>(poiJson, "videoPath");
                int iconStyleType = -1;
                // iconStyleType ends as the smallest style among listed items found in id_item,
                // e.g. styles 3 and 1 give 1; it stays -1 when none are found.
                foreach (JObject item in poiJson["itemList"])
                {
                    int tempItemId = Utils.GetValueByKey<int>(item, "itemId");
                    if(GameController.Instance.itemSelectObj.ContainsKey(tempItemId))
                        poi.itemId_itemSelect.Add(tempItemId, GameController.Instance.itemSelectObj[tempItemId].GetComponent<ItemSelect>());
                    if (GameController.Instance.bxSelectObj.ContainsKey(tempItemId))
                        poi.itemId_bxSelect.Add(tempItemId, GameController.Instance.bxSelectObj[tempItemId].GetComponent<ItemSelect>());
                    // A count that cannot be read falls back to 1.
                    try
                    {
                        poi.itemId_count.Add(tempItemId, Utils.GetValueByKey<int>(item, "count"));
                    }
                    catch
                    {
                        poi.itemId_count.Add(tempItemId, 1);
                    }
                    if (MonoController.Instance.id_item.ContainsKey(tempItemId))
                    {
                        if (iconStyleType == -1)
                        {
                            iconStyleType = Utils.GetValueByKey<int>(MonoController.Instance.id_item[tempItemId], "iconStyleType");
                        }
                        else
                        {
                            iconStyleType = Mathf.Min(iconStyleType, Utils.GetValueByKey<int>(MonoController.Instance.id_item[tempItemId], "iconStyleType"));
                        }
                    }
                }
                if (itemSelect.hasSprite)
                {
                    poi.spriteNormal.AddUniValue(itemSelect.itemId, itemSelect.spriteNormal);
                    poi.spriteSelected.AddUniValue(itemSelect.itemId, itemSelect.spriteSelected);
                }

                poi.SetStyle(iconStyleType);

                string extraStr = "";
                // markerExtraContent is preferred, and extra is read only when it is null; with
                // both null the marker takes the non-extra branch.
                if ((extraStr = Utils.GetValueByKey<string>(poiJson, "markerExtraContent")) != null
                    ||  (extraStr = Utils.GetValueByKey<string>(poiJson, "extra")) != null)
                {
                    try
                    {
                        poi.ExtraJson = JObject.Parse(extraStr);
                        poi.hasExtra = true;
                    }catch
                    {
                        Debug.LogError("Extra Parse Faild:" + extraStr);
                        poi.hasExtra = false;
                    }
                    poi.InitUnderground();
                    // Island data comes from the 2_8_island object in ExtraJson; if it or its
                    // fields are missing, the exception lands in the outer catch and the marker is
                    // marked as non-island.
                    try
                    {
                        poi.QDname_state = new KeyValuePair<string, List<string>>(Utils.GetValueByKey<string>(poi.ExtraJson["2_8_island"],"island_name"), new List<string>(poi.ExtraJson["2_8_island"]["island_state"].Values<string>()));
                        poi.isQDExtra = true;
                        poi.InitQDState();
                        if (poi.isQD_bd_has_0)
                        {
                            // Registers the object under three state keys. For example,
                            // QD_bd_state "2" gives "1-2", "2-2" and "3-2" when QD_bd_L_0 is true,
                            // and "2-1", "2-2" and "2-3" otherwise. A missing key sends the object
                            // to DestroyPOI and drops it from POIObjs.
                            for (int i = 1; i<=3;i++)
                            {
                                try
                                {
                                    QDController.Instance.Name_ID_State_OBJ[poi.QDname_state.Key][poi.QD_bd_L_0 ? i+"-"+ poi.QD_bd_state : poi.QD_bd_state + "-" + i].Add(poiGO);
                                }
                                catch
                                {
                                    POIPoolManager.Instance.DestroyPOI(poiGO);
                                    POIObjs.Remove(poiId);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (var state in poi.QDname_state.Value)
                            {
                                try
                                {
                                    QDController.Instance.Name_ID_State_OBJ[poi.QDname_state.Key][state].Add(poiGO);
                                }
                                catch
                                {
                                    POIPoolManager.Instance.DestroyPOI(poiGO);
                                    POIObjs.Remove(poiId);
                                    break;
                                }
                            }
                        }
                        poi.CheckQDState();
                    }
                    catch
                    {
                        poi.isQDExtra = false;
                    }
                }
                else
                {
                    poi.isQDExtra = false;
                    poi.SetAlpha();
                }
                // Unity's == reports destroyed objects as null, so a marker destroyed during
                // registration is not positioned.
                if (poiGO == null) continue;

                float tempX = 0;
                float tempY = 0;
                string PosStr = "";
                string xStr = "";
                string yStr = "";
                string[] xyStr = { "", "" };
                // The position string is "first,second", and the second part becomes x, so "10,20"
                // gives (20, 10) before FixPosition. On a parse error the code logs and keeps
                // whatever was parsed so far, starting from 0.
                try
                {
                    PosStr = Utils.GetValueByKey<string>(poiJson, "position");
                    xyStr = PosStr.Split(',');
                    xStr = xyStr[1];
                    yStr = xyStr[0];
                    tempX = Convert.ToSingle(xStr, System.Globalization.CultureInfo.InvariantCulture);
                    tempY = Convert.ToSingle(yStr, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    Debug.LogError("坐标转换失败,位置为:" + PosStr + "\nxyStr[0]=" + xyStr[0] + " xyStr[1]=" + xyStr.ElementAtOrDefault(1) + " xStr=" + xStr + " yStr=" + yStr + "\n点位id:" + poiId.ToString() + "\nJson为:" + Newtonsoft.Json.JsonConvert.SerializeObject(poiJson));
                }

                Vector3 newPoiTrans = FixPosition((new Vector3(tempX, tempY, 0)));
                poiGO.transform.position = newPoiTrans;
                poi.xyz = new Vector3(newPoiTrans.x, newPoiTrans.y, 0);
                // Subscribing lets coolDownFlush re-run the selection check, and the check also
                // runs once now.
                GameController.Instance.coolDownFlush += poi.CheckSelect;
                poi.CheckSelect();
            }
            else
            {
                // For other show counts only this item's sprites are merged, and the image is
                // redrawn when either AddUniValue call returns nonzero.
                if (itemSelect.hasSprite)
                {
                    int normalCount = poi.spriteNormal.AddUniValue(itemSelect.itemId, itemSelect.spriteNormal);
                    int selectedCount = poi.spriteSelected.AddUniValue(itemSelect.itemId, itemSelect.spriteSelected);
                    if (normalCount != 0 || selectedCount != 0)
                    {
                        poi.ResetImage();
                    }
                }
            }
        }

    }
    /// <summary>
    /// Syncs every held marker with itemSelect.hasSprite: with sprites it merges this item's pair,
    /// and without them it removes the pair. Only markers whose dictionaries changed are redrawn.
    /// </summary>
    public void ResetImage()
    {
        foreach (var pair in POIObjs)
        {
            POIObj tempPOIObjUnit = pair.Value.GetComponent<POIObj>();
            if (itemSelect.hasSprite)
            {
                int normalCount = tempPOIObjUnit.spriteNormal.AddUniValue(itemSelect.itemId, itemSelect.spriteNormal);
                int selectedCount = tempPOIObjUnit.spriteSelected.AddUniValue(itemSelect.itemId, itemSelect.spriteSelected);
                if (normalCount != 0 || selectedCount != 0)
                {
                    tempPOIObjUnit.ResetImage();
                }
            }
            else
            {
                bool isNormalRemoved = tempPOIObjUnit.spriteNormal.Remove(itemSelect.itemId);
                bool isSelectedRemoved = tempPOIObjUnit.spriteSelected.Remove(itemSelect.itemId);
                if (isNormalRemoved || isSelectedRemoved)
                {
                    tempPOIObjUnit.ResetImage();
                }
            }
        }
    }
    /// <summary>
    /// Hands every held marker and this item's id to the pool manager; POIObjs is passed by ref.
    /// </summary>
    public void close()
    {
        POIPoolManager.Instance.ReleasePOIs(ref POIObjs, itemSelect.itemId);
    }
}
