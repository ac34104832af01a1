/*
 * Scene controller of the map (YSDT). It holds the marks: itemSelected (found POI ids) and itemTime
 * (POI id -> time it was marked), loaded from the local item files at Awake. SaveJson writes them
 * to the local files (Resources/item_selected.json, item_time_selected.json) or, in web mode, to the
 * current cloud save's cache (Resources/WebFile/<CurrentFileId>.json, _time.json, _saveTime.json),
 * plus a snapshot of the same files in LocalFile/ or WebFile/<yyyyMMdd>/<HHmm>/ for the save
 * history. initDefaultCount2 recounts found/total of every filter entry and raises InitCpmplete;
 * initDefaultCount first lets every POI recheck its state (coolDownFlush). Every frame a change of
 * the camera size is passed on as currentSize through delegate_func; every 2 s firstOpen flips for
 * markers that alternate icons (iconRefresh), and every 60 s the POIs recheck their refresh time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController Instance;

    public delegate void Delegate_func(Vector3 vector3);
    /// <summary>
    /// Subscribers such as CurvePointControl.FixUpdate get currentSize each time Update sees the
    /// camera size change.
    /// </summary>
    public Delegate_func delegate_func;
    public Vector3 currentSize;
    /// <summary>
    /// Starting at -1 makes the first Update count as a change for any non-negative camera size, so
    /// subscribers get an initial size.
    /// </summary>
    private float cameraSize = -1;

    public Action<bool> iconRefresh;
    public bool firstOpen = true;

    /// <summary>
    /// Starts as an empty delegate so FlushCoolDown and initDefaultCount can call it without a null
    /// check; ResetAllState puts the empty delegate back.
    /// </summary>
    public Action coolDownFlush = delegate { };
    public Action InitCpmplete;

    public bool webSaveMode;
    public bool poiVisible = true;
    public List<string> itemSelected = new List<string>();
    public Dictionary<string, string> itemTime = new Dictionary<string, string>();

    /// <summary>
    /// Filter entries of the main and BX lists, keyed by item id; ReCount writes the found count to
    /// both.
    /// </summary>
    public Dictionary<int, ItemSelect> itemSelectObj = new Dictionary<int, ItemSelect>();
    public Dictionary<int, ItemSelect> bxSelectObj = new Dictionary<int, ItemSelect>();
    public Dictionary<int, ItemSelect> itemSelectSelected = new Dictionary<int, ItemSelect>();
    public Dictionary<int, ItemSelect> bxSelectSelected = new Dictionary<int, ItemSelect>();
    public Dictionary<int, ItemCancel> itemCancelDic = new Dictionary<int, ItemCancel>();

    public int itemIndex;
    public int loadedIndex;

    private void Awake()
    {
        Instance = this;
        // The null fallbacks let the rest of the class use both collections without null checks.
        itemSelected = LoginOrLogout.ParseJson<List<string>>("item_selected") ?? new List<string>();
        itemTime = LoginOrLogout.ParseJson<Dictionary<string, string>>("item_time_selected") ?? new Dictionary<string, string>();
    }

    private void Start()
    {
        // Invoked by name: IconFlush first runs after 2 s and then every 2 s, FlushCoolDown first
        // after 60 s and then every 60 s.
        InvokeRepeating("IconFlush", 2, 2);
        InvokeRepeating("FlushCoolDown", 60, 60);
    }

    private void Update()
    {
        float size = Camera.main.orthographicSize;
        if (size != cameraSize)
        {
            cameraSize = size;
            // Example: size 2048 gives 2048 / 4096 * 7 = 3.5, so currentSize is (3.5, 3.5, 1); any
            // size above 4096 is clamped to scale 7.
            float scale = Mathf.Clamp(size, 0, 4096) / 4096 * 7;
            currentSize = new Vector3(scale, scale, 1);
            if (delegate_func != null)
                delegate_func(currentSize);
        }
    }

    private void IconFlush()
    {
        firstOpen = !firstOpen;
        if (iconRefresh != null)
            iconRefresh(firstOpen);
    }

    private void FlushCoolDown()
    {
        coolDownFlush();
    }

    public void SyncTransforms()
    {
        // Pushes pending transform changes to the 2D physics scene so queries made right after see
        // moved colliders.
        Physics2D.SyncTransforms();
    }

    //隐藏/显示已标记点位
    public void SwitchPOIVisible(bool isVisible)
    {
        poiVisible = isVisible;
        // Each pooled marker recomputes its alpha from the new flag.
        ReSetPOIOpacity();
    }

    public void ReSetPOIOpacity()
    {
        foreach (var poi in POIPoolManager.Instance._dic_poi.Values)
        {
            poi.GetComponent<POIObj>().SetAlpha();
        }
    }

    public void initDefaultCount()
    {
        // POIs recheck their marks first, so marks dropped by auto refresh are gone before the
        // counts are rebuilt.
        coolDownFlush();
        initDefaultCount2();
    }

    public void initDefaultCount2()
    {
        // One set copy for the whole recount gives constant-time lookups per POI; the union counts
        // an item listed in both filter lists only once.
        HashSet<string> selected = new HashSet<string>(itemSelected);
        HashSet<int> ids = new HashSet<int>(itemSelectObj.Keys);
        ids.UnionWith(bxSelectObj.Keys);
        foreach (int itemId in ids)
        {
            ReCount(itemId, selected);
        }
        if (InitCpmplete != null)
            InitCpmplete();
    }

    public void ReCount(int itemId)
    {
        // Builds a new set on every call, so recounting many items at once is cheaper through
        // initDefaultCount2.
        ReCount(itemId, new HashSet<string>(itemSelected));
    }

    //已标记数 = 已标记点位中该物品的数量之和
    private void ReCount(int itemId, HashSet<string> selected)
    {
        int count = 0;
        List<int> poiIds;
        if (MonoController.Instance.itemId_poiIds.TryGetValue(itemId, out poiIds))
        {
            foreach (int poiId in poiIds)
            {
                // Marks are stored as POI id strings, so the lookup uses the id's text.
                if (!selected.Contains(poiId.ToString()))
                    continue;
                foreach (var item in MonoController.Instance.id_poi[poiId]["itemList"])
                {
                    if ((int)item["itemId"] == itemId)
                        count += (int?)item["count"] ?? 1;
                }
            }
        }
        ItemSelect select;
        // The null check also skips entries whose Unity object has been destroyed, since Unity's
        // == treats those as null.
        if (itemSelectObj.TryGetValue(itemId, out select) && select != null)
        {
            select.currentIndex = count;
            select.ReSetIndexText();
        }
        if (bxSelectObj.TryGetValue(itemId, out select) && select != null)
        {
            select.currentIndex = count;
            select.ReSetIndexText();
        }
    }

    public void SaveJson()
    {
        Save(webSaveMode);
    }

    public void SaveWebJsonToLocal()
    {
        // Always writes the in-memory marks to the local files, whatever webSaveMode is.
        Save(false);
    }

    private void Save(bool web)
    {
        string root = Application.persistentDataPath + "/Resources/";
        // Snapshot folders are yyyyMMdd/HHmm/, so saves within the same minute overwrite one
        // snapshot.
        string snapshot = DateTime.Now.ToString("yyyyMMdd") + "/" + DateTime.Now.ToString("HHmm") + "/";
        // Serialized as JSON, so the save-time file holds a quoted string.
        string saveTime = JsonConvert.SerializeObject(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        if (web)
        {
            string id = PlayerPref.GetString("CurrentFileId");
            // The cloud cache and its snapshot both get <id>.json, <id>_time.json and
            // <id>_saveTime.json.
            Write(root + "WebFile/", id, id + "_time", id + "_saveTime", saveTime);
            Write(root + "WebFile/" + snapshot, id, id + "_time", id + "_saveTime", saveTime);
        }
        else
        {
            // The local root gets no save-time file; only the local snapshot writes
            // item_saveTime.json.
            Write(root, "item_selected", "item_time_selected", null, saveTime);
            Write(root + "LocalFile/" + snapshot, "item_selected", "item_time_selected", "item_saveTime", saveTime);
        }
    }

    private void Write(string dir, string selectedName, string timeName, string saveTimeName, string saveTime)
    {
        // CreateDirectory does nothing for an existing folder, and WriteAllText replaces any
        // existing file.
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + selectedName + ".json", JsonConvert.SerializeObject(itemSelected));
        File.WriteAllText(dir + timeName + ".json", JsonConvert.SerializeObject(itemTime));
        if (saveTimeName != null)
            File.WriteAllText(dir + saveTimeName + ".json", saveTime);
    }

    //数据更新前：销毁所有点位（弹窗随点位销毁），等待重新生成
    public void ResetAllState()
    {
        POIPoolManager.Instance.DestroyAll();
        foreach (var island in QDController.Instance.Name_ID_State_OBJ.Values)
        {
            foreach (var list in island.Values)
                list.Clear();
        }
        // Replacing the delegate drops the handlers of the destroyed POIs, which would otherwise
        // run on the next flush.
        coolDownFlush = delegate { };
        itemIndex = loadedIndex = 0;
    }
}
