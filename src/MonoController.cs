/*
 * Holds the map data that DownloadJson downloads into LocalFilePath (POI_JSON_API/): areas, item
 * types, items, icon URLs and POIs, read from the files area.json, type.json, item.json, icon.json
 * and poi.json. StartInit reads them before the map scene
 * loads (its Awake/Start read the tables); ReStartInit reads them again after a data update and
 * raises ReUpdateComplete so the filter lists rebuild. GetID maps a saved POI key (a current id or
 * an older uid) to the current POI id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MonoController : MonoBehaviour
{
    private static MonoController instance;
    /// <summary>
    /// Created on first access and kept across scene loads, so the tables read before the map scene
    /// stay available.
    /// </summary>
    public static MonoController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("MonoController");
                instance = obj.AddComponent<MonoController>();
                DontDestroyOnLoad(obj);
            }
            return instance;
        }
    }

    public Dictionary<Area, int> area_areaId = new Dictionary<Area, int>();
    public Dictionary<MonoType, int> MonoType_typeId = new Dictionary<MonoType, int>();
    public Dictionary<BxType, int> BxType_typeId = new Dictionary<BxType, int>();
    public Dictionary<int, JObject> id_item = new Dictionary<int, JObject>();
    public Dictionary<int, JObject> id_poi = new Dictionary<int, JObject>();
    /// <summary>
    /// Reverse index built from each POI's itemList; a POI listing the same item twice appears
    /// twice in that item's list.
    /// </summary>
    public Dictionary<int, List<int>> itemId_poiIds = new Dictionary<int, List<int>>();
    /// <summary>
    /// Area id, then type id, then item ids; an item with several type ids appears under each of
    /// them.
    /// </summary>
    public Dictionary<int, Dictionary<int, List<int>>> areaId_typeId_itemIds = new Dictionary<int, Dictionary<int, List<int>>>();
    public Dictionary<string, string> iconTag_url = new Dictionary<string, string>();
    /// <summary>
    /// Filled only for POIs that have a uid; GetID uses it for saves keyed by uid.
    /// </summary>
    private Dictionary<string, int> uid_id = new Dictionary<string, int>();

    public Action ReUpdateComplete;

    public void StartInit()
    {
        Load();
    }

    public void ReStartInit()
    {
        // Subscribers run after every table has been replaced, so they see only the new data.
        Load();
        if (ReUpdateComplete != null)
            ReUpdateComplete();
    }

    private void Load()
    {
        // Parsed once and read twice, once for the mono types and once for the BX types.
        JArray types = JArray.Parse(Read("type.json", "[]"));
        area_areaId = Ids<Area>(JArray.Parse(Read("area.json", "[]")), null);
        MonoType_typeId = Ids<MonoType>(types, "mono");
        BxType_typeId = Ids<BxType>(types, "bx");
        iconTag_url = JsonConvert.DeserializeObject<Dictionary<string, string>>(Read("icon.json", "{}"));

        // New instances instead of Clear: code still holding the old dictionaries keeps the old
        // data.
        id_item = new Dictionary<int, JObject>();
        areaId_typeId_itemIds = new Dictionary<int, Dictionary<int, List<int>>>();
        foreach (JObject item in JArray.Parse(Read("item.json", "[]")))
        {
            int id = (int)item["id"];
            int areaId = (int)item["areaId"];
            id_item[id] = item;
            if (!areaId_typeId_itemIds.ContainsKey(areaId))
                areaId_typeId_itemIds[areaId] = new Dictionary<int, List<int>>();
            foreach (int typeId in item["typeIdList"].Values<int>())
            {
                if (!areaId_typeId_itemIds[areaId].ContainsKey(typeId))
                    areaId_typeId_itemIds[areaId][typeId] = new List<int>();
                areaId_typeId_itemIds[areaId][typeId].Add(id);
            }
        }

        id_poi = new Dictionary<int, JObject>();
        itemId_poiIds = new Dictionary<int, List<int>>();
        uid_id = new Dictionary<string, int>();
        foreach (JObject poi in JArray.Parse(Read("poi.json", "[]")))
        {
            int id = (int)poi["id"];
            id_poi[id] = poi;
            if (poi["uid"] != null)
                uid_id[(string)poi["uid"]] = id;
            foreach (JObject item in poi["itemList"])
            {
                int itemId = (int)item["itemId"];
                if (!itemId_poiIds.ContainsKey(itemId))
                    itemId_poiIds[itemId] = new List<int>();
                itemId_poiIds[itemId].Add(id);
            }
        }
    }

    private static string Read(string name, string empty)
    {
        string path = DownloadJson.Instance.LocalFilePath + name;
        // A missing file reads as an empty JSON array or object, so its tables come out empty
        // instead of Load failing.
        return File.Exists(path) ? File.ReadAllText(path) : empty;
    }

    //code = 枚举名，module = mono/bx（只对类型）
    private static Dictionary<T, int> Ids<T>(JArray list, string module) where T : struct
    {
        Dictionary<T, int> dic = new Dictionary<T, int>();
        foreach (JObject o in list)
        {
            T key;
            // The code must match an enum name exactly (case-sensitive); unknown codes are skipped
            // and a repeated code keeps the last id. Example: {"code": "MD", "id": 3} sets Area.MD
            // to 3. A numeric code such as "2" also parses, as the enum value 2.
            if ((module == null || (string)o["module"] == module) && Enum.TryParse((string)o["code"], out key))
                dic[key] = (int)o["id"];
        }
        return dic;
    }

    //存档里的点位键：当前id或旧uid；未知返回-1
    public int GetID(string key)
    {
        int id;
        // Example: "123" that is a current POI id returns 123; a numeric key not in id_poi falls
        // through to the uid table, and a key found in neither returns -1.
        if (int.TryParse(key, out id) && id_poi.ContainsKey(id))
            return id;
        return uid_id.TryGetValue(key, out id) ? id : -1;
    }

    public string GetUID(int poiId)
    {
        // An unknown poiId throws KeyNotFoundException; a POI without a uid returns null.
        return (string)id_poi[poiId]["uid"];
    }
}
