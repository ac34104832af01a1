/*
 * Places the pooled map markers for one item and keeps their icons current. Awake finds itemId by
 * matching itemName and itemArea against MonoController's item table, and Start reads that record,
 * so Awake must come first. Start chooses the item's icon, and CheckSprite derives the normal and
 * selected sprites, which download callbacks may finish later. open and showOne take each
 * non-hidden poi of the item from POIPoolManager, set it up on first show and record it in
 * POIObjs. ResetImage adds or removes this item's sprites on every tracked POIObj, and ReleasePOI
 * and close return objects to the pool.
 */
using Sirenix.Serialization;
using DG.Tweening;
using JEngine.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.U2D;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
public class markers : MonoBehaviour
{
    public int zoomLayer = 1;
    public float distance = 1024;
    /// <summary>
    /// Source of the list copies made by both Init overloads; the first overload replaces it with
    /// the pOIs argument.
    /// </summary>
    public POIs pois = new POIs();
    public bool isBX;
    public int itemId;
    private List<POI> poisTemp;
    private List<POI> poisList;
    private List<POI> poisChildren = new List<POI>();
    public int layerId;
    public Transform childrenTransform;
    public int childCount;
    /// <summary>
    /// Used only by the parameterless Init, which moves the transform here when zoomLayer is 2.
    /// </summary>
    public Vector3 position = Vector3.zero;
    public bool canPol = true;
    public Area itemArea;
    public string itemName;
    private Vector3 vector3 = Vector3.zero;
    /// <summary>
    /// Maps poi id to the pooled GameObject this marker currently shows. open and showOne fill it,
    /// ReleasePOI and close empty it, and ResetImage walks it.
    /// </summary>
    public Dictionary<int, GameObject> POIObjs = new Dictionary<int, GameObject>();
    /// <summary>
    /// The item's record from MonoController.id_item. It stays an empty JObject if Start cannot
    /// find itemId, so later key reads work on an empty object.
    /// </summary>
    private JObject Json = new JObject();
    private Transform transformSelf;
    /// <summary>
    /// Icon key read from the item record. CheckSprite appends "_normal" and "_done" to it to find
    /// the state variants.
    /// </summary>
    string iconTag = "";
    string iconURL = "";
    /// <summary>
    /// The icon URL with its host prefix and ".png" removed, used as a second atlas sprite name.
    /// </summary>
    string iconUrl_ID = "";
    private SpriteAtlas atlas;
    private Sprite sprite;
    public Sprite spriteNormal;
    public Sprite spriteSelected;
    /// <summary>
    /// True when at least one of this item's sprites differs from the atlas "-1" fallback. Only
    /// then are spriteNormal and spriteSelected registered on the POIObjs.
    /// </summary>
    public bool hasSprite = false;
    /// <summary>
    /// Takes the first entry whose name and areaId both match. If none matches, itemId keeps its
    /// serialized value. The indexer on area_areaId throws when itemArea has no entry.
    /// </summary>
    private void Awake()
    {
        transformSelf = base.transform;
        int areaId = MonoController.Instance.area_areaId[itemArea];
        foreach (var item in MonoController.Instance.id_item)
        {
            if (item.Value.GetValueByKey<string>("name") == itemName && areaId == item.Value.GetValueByKey<int>("areaId"))
            {
                itemId = item.Key;
                break;
            }
        }
    }
    /// <summary>
    /// Cleared by ReUpdate; nothing shown here sets it to true.
    /// </summary>
    private bool isOpen = false;
    /// <summary>
    /// Looks up the icon in this order: iconTag in the atlas, then the item name, then the atlas
    /// name taken from the mapped URL, then a local file, and finally the "-1" placeholder plus a
    /// download. For example, if iconTag misses but iconTag_url has an entry, the stripped URL name
    /// is tried before any disk or network access.
    /// </summary>
    private void Start()
    {
        atlas = JResource.LoadRes<SpriteAtlas>("SpriteAtlas.spriteatlas", JResource.MatchMode.AutoMatch);
        // A missing itemId is only logged. The code then goes on with the empty Json, so iconTag
        // comes from an empty record.
        try
        {
            Json = MonoController.Instance.id_item[itemId];
        }
        catch
        {
            Debug.LogError("item not found,id:" + itemId);
        }
        iconTag = Json.GetValueByKey<string>("iconTag");
        sprite = atlas.GetSprite(iconTag);
        if (sprite == null)
        {
            sprite = atlas.GetSprite(Json.GetValueByKey<string>("name"));
        }
        if (sprite == null && MonoController.Instance.iconTag_url.TryGetValue(iconTag, out string url))
        {
            iconURL = UnityWebRequest.UnEscapeURL(url);
            iconUrl_ID = iconURL.Replace("https://assets.map-host.example/icons/", "").Replace(".png", "");
            sprite = atlas.GetSprite(iconUrl_ID);
            if (sprite == null)
            {
                // The file name is the last URL segment, including its extension, and is used both
                // for the local load and as the download target.
                var iconName = iconURL.Split('/').Last();
                try
                {
                    sprite = ItemSelect.LoadByIo(iconName);
                }
                catch
                {

                }
                if (sprite == null)
                {
                    // The placeholder is shown right away, because the CheckSprite call after this
                    // block runs before the download finishes.
                    sprite = atlas.GetSprite("-1");
                    // On success or on a connection error, the file on disk is loaded again, which
                    // covers a copy already present. Any other result replaces the icon with the
                    // placeholder and deletes the local file. Every outcome then runs CheckSprite
                    // again, so hasSprite and the POI images catch up.
                    MyUnityWebRequest.Instance.DownloadFile(iconURL, Application.persistentDataPath + "/Resources/POI_ICON_API/" + iconName, res =>
                    {
                        if (res.result == UnityWebRequest.Result.Success)
                        {
                            sprite = ItemSelect.LoadByIo(iconName);
                            if (sprite == null)
                                sprite = atlas.GetSprite("-1");
                        }
                        else if (res.result == UnityWebRequest.Result.ConnectionError)
                        {
                            sprite = ItemSelect.LoadByIo(iconName);
                            if (sprite == null)
                                sprite = atlas.GetSprite("-1");
                        }
                        else
                        {
                            sprite = atlas.GetSprite("-1");
                            Debug.Log("web里也没有这个icon,删除本地文件:" + Application.persistentDataPath + "/Resources/POI_ICON_API/" + iconName);
                            if (File.Exists(Application.persistentDataPath + "/Resources/POI_ICON_API/" + iconName))
                                File.Delete(Application.persistentDataPath + "/Resources/POI_ICON_API/" + iconName);
                        }
                        CheckSprite();
                    }, true);
                }
            }
        }
        // Runs with whatever sprite is set now, which may be the placeholder while a download is
        // still pending.
        CheckSprite();

    }
    /// <summary>
    /// Works out spriteNormal and spriteSelected from iconStyleType and keeps hasSprite in step
    /// with them. It calls ResetImage only when hasSprite changes, so repeated calls with the same
    /// result change nothing.
    /// </summary>
    void CheckSprite()
    {
        switch (Json.GetValueByKey<int>("iconStyleType"))
        {
            // Styles 2 and 3 use separate state sprites: iconTag plus "_normal" or "_done", then
            // the item name plus the same suffix, then a fallback. Any other style uses one sprite
            // for both states.
            case 2:
            case 3:
                // Sprites already set, for example by an earlier call or a finished download, are
                // kept, because each lookup only fills a null.
                if (spriteNormal == null)
                {
                    spriteNormal = atlas.GetSprite(iconTag + "_normal");
                }
                if (spriteNormal == null)
                {
                    spriteNormal = atlas.GetSprite(Json.GetValueByKey<string>("name") + "_normal");
                }
                if (spriteNormal == null)
                {
                    // Falls back to the base sprite for now. If iconTag_url maps iconTag plus
                    // "_normal", the texture is fetched and applied later.
                    spriteNormal = sprite;
                    if (MonoController.Instance.iconTag_url.TryGetValue(iconTag + "_normal", out string url))
                    {
                        MyUnityWebRequest.Instance.GetTexture(url, (tex) =>
                        {
                            if (tex != null)
                            {
                                // If spriteSelected had fallen back to this same normal sprite,
                                // both are replaced, so the selected state gets the downloaded
                                // image too. Otherwise only the normal sprite changes.
                                if (spriteSelected == spriteNormal)
                                    spriteSelected = spriteNormal = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                                else
                                    spriteNormal = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                                // A downloaded texture always counts as the item's own sprite, so
                                // ResetImage pushes it to every tracked POI.
                                hasSprite = true;
                                ResetImage();
                            }
                        });

                    }
                }
                if (spriteSelected == null)
                {

                    spriteSelected = atlas.GetSprite(iconTag + "_done");
                }
                if (spriteSelected == null)
                {
                    spriteSelected = atlas.GetSprite(Json.GetValueByKey<string>("name") + "_done");
                }
                if (spriteSelected == null)
                {
                    // Falls back to spriteNormal, which may itself be the base sprite or the
                    // placeholder.
                    spriteSelected = spriteNormal;
                    if (MonoController.Instance.iconTag_url.TryGetValue(iconTag + "_done", out string url))
                    {
                        MyUnityWebRequest.Instance.GetTexture(url, (tex) =>
                        {
                            if (tex != null)
                            {
                                spriteSelected = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                                hasSprite = true;
                                ResetImage();
                            }
                        });
                    }
                }
                // The check compares sprite names with the atlas "-1" placeholder. If either state
                // sprite is something else, the item has its own sprites.
                bool hasOwnSprites = spriteNormal?.name != atlas.GetSprite("-1").name || spriteSelected?.name != atlas.GetSprite("-1").name;
                if (hasSprite != hasOwnSprites)
                {
                    hasSprite = hasOwnSprites;
                    ResetImage();
                    Debug.Log("iconChange");
                }
                break;
            default:
                // Both states share the base sprite, so the item has its own sprite exactly when
                // the base sprite is not the placeholder.
                spriteNormal = spriteSelected = sprite;
                bool hasOwnSprite = sprite?.name != atlas.GetSprite("-1").name;
                if (hasSprite != hasOwnSprite)
                {
                    hasSprite = hasOwnSprite;
                    ResetImage();
                }
                break;
        }
    }
    /// <summary>
    /// Stores the layer and POI set and copies the list twice, so later changes to either list do
    /// not touch pois.list. childCount records the original length.
    /// </summary>
    public void Init(int layerId_temp, POIs pOIs)
    {
        layerId = layerId_temp;
        pois = pOIs;
        poisTemp = new List<POI>(pois.list);
        poisList = new List<POI>(pois.list);
        childCount = pois.list.Length;
    }
    /// <summary>
    /// Same list setup as the other overload, using the pois already assigned. At zoom layer 2 it
    /// first moves this marker to the stored position.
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
    /// Forgets every tracked POI object without returning any of them to the pool, and resets
    /// isOpen.
    /// </summary>
    public void ReUpdate()
    {
        POIObjs.Clear();
        if (isOpen)
        {
            isOpen = false;
        }
    }
    /// <summary>
    /// Swaps and shifts the axes. For example, (10, 20, 5) becomes (20 - 528, -10 - 2190, 5), which
    /// is (-508, -2200, 5).
    /// </summary>
    public static Vector3 FixPosition(Vector3 position)
    {
        return new Vector3(position.y - 528, 0 - position.x - 2190, position.z);
    }
    /// <summary>
    /// Clamps value into the input range and maps it linearly onto the output range. For example,
    /// value 5 with input 0 to 10 and output 100 to 200 gives pct 0.5 and returns 150. A value of
    /// 12 is clamped to 10 and returns 200.
    /// </summary>
    private float MapRangeClamp(float value, float InFrom, float InEnd, float OutFrom, float OutEnd)
    {
        value = Mathf.Clamp(value, InFrom, InEnd);
        float ttlRng = Mathf.Abs(InEnd - InFrom);
        float valRng = Mathf.Abs(value - InFrom);
        float pct = valRng / ttlRng;
        return OutFrom + ((OutEnd - OutFrom) * pct);
    }

    /// <summary>
    /// Shows every poi linked to itemId except those whose hiddenFlag is non-zero. Each object is
    /// added to POIObjs before setup, so a failed island-state registration below can remove it
    /// again.
    /// </summary>
    public void open()
    {
        foreach (var poiId in MonoController.Instance.itemId_poiIds[itemId])
        {
            var _json = MonoController.Instance.id_poi[poiId];
            if (_json.GetValueByKey<int>("hiddenFlag") != 0) continue;
            var item = POIPoolManager.Instance.GetPOI(poiId, out bool isCached, out int showNum);
            var POIObj_temp = item.GetComponent<POIObj>();
            POIObjs.AddUniKey(poiId, item);
            // The code treats showNum 1 as this marker being the first to show the pooled object,
            // and sets it up fully. For a higher count, the object is already set up and only this
            // item's sprites are merged in.
            if (showNum == 1)
            {
                item.transform.SetParent(childrenTransform);
                // A reused object already holds its data, so it only refreshes state. The
                // zero-duration tween puts z back to 0, and its image is rebuilt.
                if (isCached)
                {
                    POIObj_temp.CheckQDState();
                    item.transform.DOMoveZ(0, 0, false);
                    if (hasSprite)
                    {
                        POIObj_temp.spriteNormal.AddUniKey(itemId, spriteNormal);
                        POIObj_temp.spriteSelected.AddUniKey(itemId, spriteSelected);
                    }
                    POIObj_temp.ResetImage();
                }
                else
                {
                    POIObj_temp.json = _json;
                    POIObj_temp.poiId = poiId;
                    POIObj_temp.UID = MonoController.Instance.GetUID(poiId);
                    POIObj_temp.RefreshTime = _json.GetValueByKey<int>("refreshTime");
                    POIObj_temp.videoPath = _json.GetValueByKey<string>("videoPath");
                    // The object's style is the smallest iconStyleType among the items it holds.
                    // For example, items with styles 3 and 2 give 2.
                    int style = -1;
                    foreach (JObject itemJson in _json["itemList"])
                    {
                        // Each listed item is linked to its item and box selectors when they
                        // exist.
                        var itemId_temp = itemJson.GetValueByKey<int>("itemId");
                        //绑定SelectItem
                        if (GameController.Instance.itemSelectObj.ContainsKey(itemId_temp))
                        {
                            POIObj_temp.itemId_itemSelect.Add(itemId_temp, GameController.Instance.itemSelectObj[itemId_temp].GetComponent<ItemSelect>());
                        }
                        if (GameController.Instance.bxSelectObj.ContainsKey(itemId_temp))
                        {
                            POIObj_temp.itemId_bxSelect.Add(itemId_temp, GameController.Instance.bxSelectObj[itemId_temp].GetComponent<ItemSelect>());
                        }
                        try
                        {
                            POIObj_temp.itemId_count.Add(itemId_temp, itemJson.GetValueByKey<int>("count"));
                        }
                        catch
                        {
                            POIObj_temp.itemId_count.Add(itemId_temp, 1);
                        }
                        if (style == -1)
                        {
                            style = MonoController.Instance.id_item[itemId_temp].GetValueByKey<int>("iconStyleType");
                        }
                        else
                        {
                            style = Mathf.Min(style, MonoController.Instance.id_item[itemId_temp].GetValueByKey<int>("iconStyleType"));
                        }
                    }
                    if (hasSprite)
                    {
                        POIObj_temp.spriteNormal.AddUniKey(itemId, spriteNormal);
                        POIObj_temp.spriteSelected.AddUniKey(itemId, spriteSelected);
                    }
                    POIObj_temp.SetStyle(style);
                    string extra = "";
                    // "markerExtraContent" is preferred; "extra" is read only when the first is
                    // null. Without either, the object is marked as having no island extra.
                    if ((extra = _json.GetValueByKey<string>("markerExtraContent")) != null ||(extra = _json.GetValueByKey<string>("extra")) != null)
                    {
                        try
                        {
                            POIObj_temp.ExtraJson = JObject.Parse(extra);
                            POIObj_temp.hasExtra = true;
                        }
                        catch
                        {
                            // On a parse failure hasExtra is false, but the code still goes on to
                            // InitUnderground and the island lookup.
                            Debug.LogError("Extra Parse Faild:" + extra);
                            POIObj_temp.hasExtra = false;
                        }
                        POIObj_temp.InitUnderground();
                        // Any failure reading "2_8_island", its "island_name" or its
                        // "island_state" values lands in the outer catch and clears isQDExtra.
                        try
                        {
                            POIObj_temp.QDname_state = new KeyValuePair<string, List<string>>(POIObj_temp.ExtraJson["2_8_island"].GetValueByKey<string>("island_name"), new List<string>(POIObj_temp.ExtraJson["2_8_island"]["island_state"].Values<string>()));
                            POIObj_temp.isQDExtra = true;
                            POIObj_temp.InitQDState();
                            // When isQD_bd_has_0 is set, the object is registered under three
                            // state keys built from i = 1 to 3. If QD_bd_state is "2", QD_bd_L_0
                            // gives "1-2", "2-2" and "3-2"; otherwise the keys are "2-1", "2-2"
                            // and "2-3".
                            if (POIObj_temp.isQD_bd_has_0)
                            {
                                for (int i = 1; i <= 3; i++)
                                {
                                    try
                                    {
                                        QDController.Instance.Name_ID_State_OBJ[POIObj_temp.QDname_state.Key][POIObj_temp.QD_bd_L_0 ? i.ToString() + "-" + POIObj_temp.QD_bd_state : POIObj_temp.QD_bd_state + "-" + i.ToString()].Add(item);
                                    }
                                    catch
                                    {
                                        POIPoolManager.Instance.DestroyPOI(item);
                                        POIObjs.Remove(poiId);
                                    }
                                }
                            }
                            else
                            {
                                // Otherwise the object is registered once under each listed island
                                // state.
                                foreach (var state in POIObj_temp.QDname_state.Value)
                                {
                                    try
                                    {
                                        QDController.Instance.Name_ID_State_OBJ[POIObj_temp.QDname_state.Key][state].Add(item);
                                    }
                                    catch
                                    {
                                        POIPoolManager.Instance.DestroyPOI(item);
                                        POIObjs.Remove(poiId);
                                    }
                                }
                            }
                        }
                        catch
                        {
                            POIObj_temp.isQDExtra = false;
                        }
                    }
                    else
                    {
                        POIObj_temp.isQDExtra = false;
                    }

                    POIObj_temp.CheckQDState();
                    float y = 0;
                    float x = 0;
                    var position_temp = "";
                    var yStr = "";
                    var xStr = "";
                    string[] xyStr = new string[] { "", "" };
                    // The position text is "first,second", where the first part becomes y and the
                    // second becomes x. For example, "100.5,-20" gives x = -20 and y = 100.5.
                    // InvariantCulture keeps '.' as the decimal point whatever the device locale.
                    try
                    {
                        position_temp = _json.GetValueByKey<string>("position");
                        xyStr = position_temp.Split(',');
                        xStr = xyStr[1];
                        yStr = xyStr[0];
                        x = Convert.ToSingle(xStr, CultureInfo.InvariantCulture);
                        y = Convert.ToSingle(yStr, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        Debug.LogError("坐标转换失败,位置为:" + position_temp + "\nxyStr[0]=" + xyStr[0] + " xyStr[1]=" + xyStr.ElementAtOrDefault(1) + " xStr=" + xStr + " yStr=" + yStr + "\n点位id:" + poiId + "\nJson为:" + JsonConvert.SerializeObject(_json));
                    }
                    var position = polymerization.FixPosition(new Vector3(x, y));
                    item.transform.position = position;
                    // Keeps the placed x and y with z set to 0.
                    POIObj_temp.xyz = new Vector3(position.x, position.y, 0);
                    // Subscribes the object so its selection is checked again on each cool-down
                    // flush, and checks it once now.
                    GameController.Instance.coolDownFlush += POIObj_temp.CheckSelect;
                    POIObj_temp.CheckSelect();
                }
            }
            else if (hasSprite)
            {
                // The returned counts are treated as whether anything changed, so the image is
                // rebuilt only when this item's sprites were newly added.
                int normalCount = POIObj_temp.spriteNormal.AddUniKey(itemId, spriteNormal);
                int selectedCount = POIObj_temp.spriteSelected.AddUniKey(itemId, spriteSelected);
                if (normalCount != 0 || selectedCount != 0)
                {
                    POIObj_temp.ResetImage();
                }
            }
        }
    }


    /// <summary>
    /// Does the same setup as open for a single poi, and only if it belongs to this item and is not
    /// hidden, then applies toSelect.
    /// </summary>
    public void showOne(int poiId, bool toSelect)
    {
        if (MonoController.Instance.itemId_poiIds[itemId].Contains(poiId))
        {
            var _json = MonoController.Instance.id_poi[poiId];
            if (_json.GetValueByKey<int>("hiddenFlag") != 0) return;
            var item = POIPoolManager.Instance.GetPOI(poiId, out bool isCached, out int showNum);
            var POIObj_temp = item.GetComponent<POIObj>();
            // A zero return is treated as the poi already being tracked here. The extra pool
            // reference just taken is released, and only the selection is applied.
            if (POIObjs.AddUniKey(poiId, item) == 0)
            {
                POIPoolManager.Instance.ReleasePOI(item);
                POIObj_temp.SetSelected(toSelect);
                return;
            }
            if (showNum == 1)
            {
                item.transform.SetParent(childrenTransform);
                if (isCached)
                {
                    POIObj_temp.CheckQDState();
                    item.transform.DOMoveZ(0, 0, false);
                    if (hasSprite)
                    {
                        POIObj_temp.spriteNormal.AddUniKey(itemId, spriteNormal);
                        POIObj_temp.spriteSelected.AddUniKey(itemId, spriteSelected);
                    }
                    POIObj_temp.ResetImage();
                }
                else
                {
                    POIObj_temp.json = _json;
                    POIObj_temp.poiId = poiId;
                    POIObj_temp.UID = MonoController.Instance.GetUID(poiId);
                    POIObj_temp.RefreshTime = _json.GetValueByKey<int>("refreshTime");
                    POIObj_temp.videoPath = _json.GetValueByKey<string>("videoPath");
                    int style = -1;
                    foreach (JObject itemJson in _json["itemList"])
                    {
                        var itemId_temp = itemJson.GetValueByKey<int>("itemId");
                        //绑定SelectItem
                        if (GameController.Instance.itemSelectObj.ContainsKey(itemId_temp))
                        {
                            POIObj_temp.itemId_itemSelect.Add(itemId_temp, GameController.Instance.itemSelectObj[itemId_temp].GetComponent<ItemSelect>());
                        }
                        if (GameController.Instance.bxSelectObj.ContainsKey(itemId_temp))
                        {
                            POIObj_temp.itemId_bxSelect.Add(itemId_temp, GameController.Instance.bxSelectObj[itemId_temp].GetComponent<ItemSelect>());
                        }
                        try
                        {
                            POIObj_temp.itemId_count.Add(itemId_temp, itemJson.GetValueByKey<int>("count"));
                        }
                        catch
                        {
                            POIObj_temp.itemId_count.Add(itemId_temp, 1);
                        }
                        if (style == -1)
                        {
                            style = MonoController.Instance.id_item[itemId_temp].GetValueByKey<int>("iconStyleType");
                        }
                        else
                        {
                            style = Mathf.Min(style, MonoController.Instance.id_item[itemId_temp].GetValueByKey<int>("iconStyleType"));
                        }
                    }
                    if (hasSprite)
                    {
                        POIObj_temp.spriteNormal.AddUniKey(itemId, spriteNormal);
                        POIObj_temp.spriteSelected.AddUniKey(itemId, spriteSelected);
                    }
                    POIObj_temp.SetStyle(style);
                    string extra = "";
                    if ((extra = _json.GetValueByKey<string>("markerExtraContent")) != null || (extra = _json.GetValueByKey<string>("extra")) != null)
                    {
                        try
                        {
                            POIObj_temp.ExtraJson = JObject.Parse(extra);
                            POIObj_temp.hasExtra = true;
                        }
                        catch
                        {
                            Debug.LogError("Extra Parse Faild:" + extra);
                            POIObj_temp.hasExtra = false;
                        }
                        POIObj_temp.InitUnderground();
                        try
                        {
                            POIObj_temp.QDname_state = new KeyValuePair<string, List<string>>(POIObj_temp.ExtraJson["2_8_island"].GetValueByKey<string>("island_name"), new List<string>(POIObj_temp.ExtraJson["2_8_island"]["island_state"].Values<string>()));
                            POIObj_temp.isQDExtra = true;
                            POIObj_temp.InitQDState();
                            if (POIObj_temp.isQD_bd_has_0)
                            {
                                for (int i = 1; i <= 3; i++)
                                {
                                    try
                                    {
                                        QDController.Instance.Name_ID_State_OBJ[POIObj_temp.QDname_state.Key][POIObj_temp.QD_bd_L_0 ? i.ToString() + "-" + POIObj_temp.QD_bd_state : POIObj_temp.QD_bd_state + "-" + i.ToString()].Add(item);
                                    }
                                    catch
                                    {
                                        POIPoolManager.Instance.DestroyPOI(item);
                                        POIObjs.Remove(poiId);
                                    }
                                }
                            }
                            else
                            {
                                foreach (var state in POIObj_temp.QDname_state.Value)
                                {
                                    try
                                    {
                                        QDController.Instance.Name_ID_State_OBJ[POIObj_temp.QDname_state.Key][state].Add(item);
                                    }
                                    catch
                                    {
                                        POIPoolManager.Instance.DestroyPOI(item);
                                        POIObjs.Remove(poiId);
                                    }
                                }
                            }
                        }
                        catch
                        {
                            POIObj_temp.isQDExtra = false;
                        }
                    }
                    else
                    {
                        POIObj_temp.isQDExtra = false;
                    }

                    POIObj_temp.CheckQDState();
                    float y = 0, x = 0;
                    var position_temp = "";
                    var yStr = "";
                    var xStr = "";
                    string[] xyStr = new string[] { "", "" };
                    try
                    {
                        position_temp = _json.GetValueByKey<string>("position");
                        xyStr = position_temp.Split(',');
                        xStr = xyStr[1];
                        yStr = xyStr[0];
                        x = Convert.ToSingle(xStr, CultureInfo.InvariantCulture);
                        y = Convert.ToSingle(yStr, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        Debug.LogError("坐标转换失败,位置为:" + position_temp + "\nxyStr[0]=" + xyStr[0] + " xyStr[1]=" + xyStr.ElementAtOrDefault(1) + " xStr=" + xStr + " yStr=" + yStr + "\n点位id:" + poiId + "\nJson为:" + JsonConvert.SerializeObject(_json));
                    }
                    var position = polymerization.FixPosition(new Vector3(x, y));
                    item.transform.position = position;
                    POIObj_temp.xyz = new Vector3(position.x, position.y, 0);
                    GameController.Instance.coolDownFlush += POIObj_temp.CheckSelect;
                    POIObj_temp.CheckSelect();
                }
            }
            else if (hasSprite)
            {
                int normalCount = POIObj_temp.spriteNormal.AddUniKey(itemId, spriteNormal);
                int selectedCount = POIObj_temp.spriteSelected.AddUniKey(itemId, spriteSelected);
                if (normalCount != 0 || selectedCount != 0)
                {
                    POIObj_temp.ResetImage();
                }
            }
            // Selection is applied after any setup, so a newly configured object starts in the
            // requested state.
            POIObj_temp.SetSelected(toSelect);
        }
    }

    /// <summary>
    /// Makes every tracked POIObj match hasSprite. When it is true, this item's sprites are added
    /// under itemId; when it is false, they are removed. Each object rebuilds its image only if its
    /// sprite tables changed.
    /// </summary>
    public void ResetImage()
    {
        foreach (var item in POIObjs)
        {
            var POIObj_temp = item.Value.GetComponent<POIObj>();
            if (hasSprite)
            {
                int normalCount = POIObj_temp.spriteNormal.AddUniKey(itemId, spriteNormal);
                int selectedCount = POIObj_temp.spriteSelected.AddUniKey(itemId, spriteSelected);
                if (normalCount != 0 || selectedCount != 0)
                {
                    POIObj_temp.ResetImage();
                }
            }
            else
            {
                bool isNormalRemoved = POIObj_temp.spriteNormal.Remove(itemId);
                bool isSelectedRemoved = POIObj_temp.spriteSelected.Remove(itemId);
                // The non-short-circuit operator is harmless here, since both removals have
                // already run above.
                if (isNormalRemoved | isSelectedRemoved)
                {
                    POIObj_temp.ResetImage();
                }
            }
        }
    }
    /// <summary>
    /// Returns the object to the pool and stops tracking it. Ids that are not tracked are ignored.
    /// </summary>
    public void ReleasePOI(int poiId)
    {
        if (POIObjs.ContainsKey(poiId))
        {
            POIPoolManager.Instance.ReleasePOI(POIObjs[poiId]);
            POIObjs.Remove(poiId);
        }
    }
    /// <summary>
    /// Hands the whole POIObjs dictionary to the pool by reference together with itemId, so the
    /// pool can release this item's objects and change the dictionary itself.
    /// </summary>
    public void close()
    {
        POIPoolManager.Instance.ReleasePOIs(ref POIObjs, itemId);
    }
}
