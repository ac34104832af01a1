/*
 * Builds and refreshes the item selectors for one mono or bx type across every Area, using lookup
 * tables held by MonoController. Request_API runs at start and after each MonoController update.
 * It resolves the typeId, collects item ids per area, reuses or creates ItemSelect objects,
 * records them in itemDictionary and the shared GameController dictionaries, and destroys those no
 * longer listed. Each kept item raises GameController.itemIndex and starts CheckLoad, which
 * advances loadedIndex. Once both counts match, CheckLoad finishes the loading slider and either
 * completes the first load or waits for the default-count init on later refreshes.
 */
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ItemController : SerializedMonoBehaviour
{
    /// <summary>
    /// Per area, maps item id to its selector object; after the first Request_API run every Area
    /// value has an entry.
    /// </summary>
    public Dictionary<Area, Dictionary<int, GameObject>> itemDictionary = new Dictionary<Area, Dictionary<int, GameObject>>();
    public Image image;
    public Image textImage;
    public Text text;
    public Transform Content;
    public Transform hideTransform;
    public ItemAreaController itemAreaController;

    public bool isDefault;
    public ItemModule itemModule;
    public MonoType monoType;
    public BxType bxType;
    int typeId;

    public GameObject cancelContent;
    public CanvasGroup cancelContentCanvas;
    public RectTransform areaOther;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Collects ReShow of the selectors created or reused here; reset at each refresh so handlers
    /// are not subscribed twice.
    /// </summary>
    public Action<Area, bool, bool> itemAction;
    private void Start()
    {
        Request_API();
        // Rebuilds again whenever MonoController finishes updating its data.
        MonoController.Instance.ReUpdateComplete += Request_API;
    }

    private static T ParseJson<T>(string filename)
    {
        // Reads from POI_JSON under persistentDataPath; a missing file or a parse error yields
        // default(T) instead of throwing, and a parse error is logged.
        string jsonPath = Application.persistentDataPath+"/Resources/POI_JSON/" + filename + ".json";
        try
        {
            if (!File.Exists(jsonPath))
                return default(T);
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(jsonPath));
        }
        catch(Exception e)
        {
            Debug.Log("File Parse"+e.Message);
            return default(T);
        }
    }

    private void Request_API()
    {
        Dictionary<Area, Dictionary<int, GameObject>> destroy = new Dictionary<Area, Dictionary<int, GameObject>>();
        // Snapshot of the current selectors per area: entries still listed after the scan are
        // taken out of it, and whatever remains is destroyed at the end. Indexing every Area
        // relies on an earlier run having filled the dictionary for each one.
        if (itemDictionary.Count > 0)
        {
            foreach (Area area in Enum.GetValues(typeof(Area)))
            {
                destroy.Add(area, new Dictionary<int, GameObject>(itemDictionary[area]));
            }
        }
        
        itemAction = null;

        if (itemModule == ItemModule.mono)
        {
            // The chosen enum, mono or bx, maps to the numeric type id used by the area tables.
            typeId = MonoController.Instance.MonoType_typeId[monoType];
        }
        else
        {
            typeId = MonoController.Instance.BxType_typeId[bxType];
        }

        foreach (Area area in Enum.GetValues(typeof(Area)))
        {
            if (!itemDictionary.ContainsKey(area))
            {
                itemDictionary.Add(area, new Dictionary<int, GameObject>());
            }

            List<int> ids = new List<int>();
            try
            {
                // A missing area or type key throws and is swallowed, leaving ids empty.
                ids = MonoController.Instance.areaId_typeId_itemIds[MonoController.Instance.area_areaId[area]][typeId];
            }
            catch
            {
            }

            if (ids.Count() == 0)
            {
                // An area with no ids dims this controller's button to half alpha and blocks
                // input, but only when it is the controller's own area.
                if (area == itemAreaController.area)
                {
                    try
                    {
                        canvasGroup.alpha = 0.5f;
                        canvasGroup.interactable = false;
                        canvasGroup.blocksRaycasts = false;
                    }
                    catch
                    {
                    }
                }
                continue;
            }
            int n = 0;

            for (int i = 0; i < ids.Count(); i++)
            {
                // Items with a nonzero specialFlag and items with no POI ids are skipped and not
                // counted.
                if (Utils.GetValueByKey<int>(MonoController.Instance.id_item[ids[i]], "specialFlag") != 0)
                    continue;
                int length = 0;

                if (MonoController.Instance.itemId_poiIds.ContainsKey(ids[i]))
                {
                    length = MonoController.Instance.itemId_poiIds[ids[i]].Count();
                }
                if (length == 0)
                    continue;
                ItemSelect itemSelect;

                if (itemDictionary[area].ContainsKey(ids[i]) && itemDictionary[area][ids[i]] != null)
                {
                    itemSelect = itemDictionary[area][ids[i]].GetComponent<ItemSelect>();

                    // Still listed, so it is taken out of the destroy snapshot and reinitialised
                    // in place.
                    if (destroy[area].ContainsKey(ids[i]))
                    {
                        destroy[area].Remove(ids[i]);
                    }

                    itemSelect.areaId = MonoController.Instance.area_areaId[area];
                    itemSelect.itemId = ids[i];
                    itemSelect.Init_API(itemModule == ItemModule.bx ? true : false);
                    itemAction += itemSelect.ReShow;
                }
                else
                {
                    // A selector already registered in the shared dictionary for this module is
                    // reused; otherwise the prefab is instantiated under hideTransform and wired
                    // to the shared cancel bar objects.
                    if (itemModule == ItemModule.mono && GameController.Instance.itemSelectObj.ContainsKey(ids[i]) && GameController.Instance.itemSelectObj[ids[i]] != null)
                    {
                        itemSelect = GameController.Instance.itemSelectObj[ids[i]];
                    }
                    else if (itemModule == ItemModule.bx && GameController.Instance.bxSelectObj.ContainsKey(ids[i]) && GameController.Instance.bxSelectObj[ids[i]] != null)
                    {
                        itemSelect = GameController.Instance.bxSelectObj[ids[i]];
                    }
                    else
                    {
                        itemSelect = Instantiate(JEngine.Core.JResource.LoadRes<GameObject>("筛选项.prefab", JEngine.Core.JResource.MatchMode.AutoMatch), hideTransform).GetComponent<ItemSelect>();
                        itemSelect.areaId = MonoController.Instance.area_areaId[area];
                        itemSelect.itemId = ids[i];
                        itemSelect.itemArea = area;
                        itemSelect.cancelContent = cancelContent;
                        itemSelect.cancelContentCanvas = cancelContentCanvas;
                        itemSelect.itemAreaController = itemAreaController;
                        itemSelect.areaOther = areaOther;
                        itemSelect.Content = Content;
                        itemSelect.hideTransform = hideTransform;
                        itemSelect.Init_API(itemModule == ItemModule.bx ? true : false);
                        itemAction += itemSelect.ReShow;
                    }
                    
                    // Remove then Add replaces any stale or null entry for this id without a
                    // duplicate-key error.
                    itemDictionary[area].Remove(ids[i]);
                    itemDictionary[area].Add(ids[i], itemSelect.gameObject);
                }

                if (itemModule == ItemModule.mono)
                {
                    // Records the selector in the shared dictionary that ItemCancel uses to link
                    // mono and bx counterparts.
                    Utils.AddUniKey(GameController.Instance.itemSelectObj, ids[i], itemSelect);
                }
                else
                {
                    Utils.AddUniKey(GameController.Instance.bxSelectObj, ids[i], itemSelect);
                }
                n++;
                // Each counted item raises the expected total and starts one CheckLoad, which
                // raises the loaded count a frame later.
                GameController.Instance.itemIndex++;
                StartCoroutine(CheckLoad());
            }
            if (n == 0)
            {
                // No usable item in this area, so its map is cleared and, for the own area, the
                // button is dimmed as above.
                itemDictionary[area].Clear();
                if (area == itemAreaController.area)
                {
                    try
                    {
                        canvasGroup.alpha = 0.5f;
                        canvasGroup.interactable = false;
                        canvasGroup.blocksRaycasts = false;
                    }
                    catch
                    {
                    }
                }
            }
        }

        foreach (var item in destroy)
        {
            // Destroys leftovers one at a time, removing each key from both dictionaries so the
            // loop ends once the snapshot is empty.
            while (item.Value.Values.Count>0)
            {
                var di = item.Value.First();
                DestroyImmediate(di.Value.gameObject);
                

                itemDictionary[item.Key].Remove(di.Key);
                item.Value.Remove(di.Key);
            }
        }
        if (isDefault)
        {
            // Only the default controller fires ReShow for its own area, passing true and false.
            itemAction?.Invoke(itemAreaController.area, true, false);
        }
    }

    public IEnumerator CheckLoad()
    {
        // Waiting to the end of the frame means itemIndex already includes every item counted
        // earlier in the same frame before this one is marked loaded.
        yield return new WaitForEndOfFrame();
        
        GameController.Instance.loadedIndex++;
        if (GameController.Instance.loadedIndex == GameController.Instance.itemIndex)
        {
            // Since loadedIndex equals itemIndex here, the slider target works out to 0.9435 +
            // 0.0565 = 1, reached over 1 second.
            DOTweenModuleUI.DOValue(JumpScene.Instance.slider, 0.9435f + (GameController.Instance.loadedIndex / GameController.Instance.itemIndex) * 0.0565f, 1).OnComplete(() =>
            {
                // The first completion on this instance ends the loading screen; later ones start
                // GameController's default-count init and close JumpScene in InitCpmplete.
                if(!isUpdate)
                {
                    isUpdate = true;
                    JumpScene.Instance.LoadingComplete();
                }
                else
                {
                    GameController.Instance.InitCpmplete += InitCpmplete;
                    GameController.Instance.initDefaultCount();
                }
                
            });
            // The progress label shows loaded / total through the localised format key.
            JumpScene.Instance.text.key = "正在生成点位：{0}";
            JumpScene.Instance.text.args = GameController.Instance.loadedIndex + " / " + GameController.Instance.itemIndex;
            JumpScene.Instance.text.ReSetText();
        }
    }

    private void InitCpmplete()
    {
        // Unsubscribes itself so it handles a single init completion per refresh.
        GameController.Instance.InitCpmplete -= InitCpmplete;
        JumpScene.Instance.Close();
    }
    /// <summary>
    /// Per-instance flag that separates the first load from later refreshes.
    /// </summary>
    private bool isUpdate;
    public void Click()
    {
        // Passes this controller's mono type to TypeChoose.
        TypeChoose.Instance.Clicked(monoType);
    }
}
