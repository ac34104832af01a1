/*
 * Drives one selectable entry in a map item list. Init_API reads the entry's JSON record from
 * MonoController by itemId, resolves its icon from the sprite atlas or by downloading it, and
 * creates or retargets a POI canvas whose polymerization component shows the item's points. Click
 * toggles selection: it restyles the button, adds or removes the entry in GameController's
 * selected dictionaries (the bx set or the normal set, chosen by isBX), opens or closes the
 * canvas, and creates or reuses an ItemCancel chip. SetSelect and SetNormal change the same look
 * and registry without sound or chip handling. Init_API must run before Click, CheckSprite or the
 * Set methods, because they all use the POI canvas it creates.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Security;
using DG.Tweening;
using JEngine.Core;
using Malee;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ILRuntime.Runtime;
using ILRuntime.Runtime.Intepreter;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.U2D;

/// <summary>
/// Pointer presses on this entry arrive through IPointerDownHandler; selection itself happens only
/// when Click is called.
/// </summary>
public class ItemSelect : MonoBehaviour, IPointerDownHandler
{
    public Area itemArea; // item区域
    public int areaId; // 区域id
    public int itemId; // item本身Id
    public bool isStatic;
    public int layerId;
    public bool isPol;
    /// <summary>
    /// True while the entry is selected. Click, SetSelect, SetNormal and ReUpdate read and flip it,
    /// and CheckSprite only updates the chip while it is true.
    /// </summary>
    public bool isClcked;
    /// <summary>
    /// Created from a prefab on the first Init_API call and kept for later calls, which only
    /// retarget it.
    /// </summary>
    private GameObject POICanvas;
    public Image image; //按钮背景
    public Image icon;
    public Text title; //标题
    public GameObject cancelContent; // 二级拓展管理父物体
    public CanvasGroup cancelContentCanvas;
    public ItemAreaController itemAreaController; //管理物体
    public RectTransform areaOther; //item解除后的回归地点
    public Text indexText;
    /// <summary>
    /// Total shown by ReSetIndexText. A value of 0 makes that method destroy the entry.
    /// </summary>
    public int maxIndex; //最大值
    public int currentIndex; // 当前值
    public Scrollbar scrollbar;
    public ItemCancel itemCancel;
    public Text[] texts;
    public CanvasGroup text_revert;
    public Image text_line;
    /// <summary>
    /// Last resolved icon. Click copies it onto a newly built chip, and CheckSprite copies it onto
    /// the chip while the entry is selected.
    /// </summary>
    private Sprite sprite;
    /// <summary>
    /// Chooses between the bx dictionaries and the normal dictionaries in GameController throughout
    /// this class.
    /// </summary>
    public bool isBX;

    public AudioClip audioClipOn;
    public AudioClip audioClipOff;

    public Sprite spriteNormal;
    public Sprite spriteSelected;

    public POIs pois;

    /// <summary>
    /// True when the normal or selected sprite differs by name from the atlas "-1" placeholder.
    /// Each change of this flag triggers ResetImage on the canvas.
    /// </summary>
    public bool hasSprite;

    /// <summary>
    /// Any press calls SetCanDo1(false) on the main camera's cameraController, so Camera.main must
    /// exist and carry that component.
    /// </summary>
    public void OnPointerDown(PointerEventData e)
    {
        Camera.main.GetComponent<cameraController>().SetCanDo1(false);
    }

    /// <summary>
    /// Acts only when area matches itemArea. The entry is reparented under Content or hideTransform
    /// with worldPositionStays false, so it keeps its local layout. With checkIdle, the key is the
    /// enum name, an underscore and the layer name (MD and "X" give "MD_X"). If that key is in
    /// IdleSave for the current map, the entry is clicked silently. Click toggles, so an entry that
    /// is already selected would be deselected.
    /// </summary>
    public void ReShow(Area area,bool isShow,bool checkIdle = false)
    {
        if (area == itemArea)
        {
            gameObject.transform.SetParent(isShow ? Content : hideTransform,false);
            if (checkIdle && MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Contains(itemArea.ToString() + "_" + item.layer_name))
            {
                // Setting this to false mutes the next Click once, and Click turns it back to
                // true.
                ClickAudio = false;
                Click();
            }
        }
    }

    /// <summary>
    /// Returns null when the file is absent from persistentDataPath/Resources/POI_ICON_API. The
    /// file's bytes are read whole into a buffer.
    /// </summary>
    public static Sprite LoadByIo(string name)
    {
        Debug.Log("读取本地图片：" + name);
        string path = Application.persistentDataPath + "/Resources/POI_ICON_API/" + name;
        if (!File.Exists(path))
        {
            return null;
        }
        FileStream files = new FileStream(path, FileMode.Open, FileAccess.Read);
        byte[] bty = new byte[files.Length];
        files.Read(bty, 0, (int)files.Length);
        files.Close();
        files.Dispose();
        files = null;
        // LoadImage replaces the 30x30 starting size with the image's own size, which is why the
        // sprite rect reads t2d.width and t2d.height after loading.
        int width = 30, height = 30;
        Texture2D t2d = new Texture2D(width, height);
        t2d.LoadImage(bty);
        return Sprite.Create(t2d,new Rect(0,0,t2d.width,t2d.height),new Vector2(.5f,.5f));
    }

    /// <summary>
    /// Removes this itemId from bxSelectObj or itemSelectObj, following isBX, and drops the
    /// ReUpdate handler. All of this is skipped when GameController.Instance is null.
    /// </summary>
    private void OnDestroy()
    {
        if (GameController.Instance != null)
        {
            if (isBX) GameController.Instance.bxSelectObj.Remove(itemId);
            else GameController.Instance.itemSelectObj.Remove(itemId);
            GameController.Instance.InitCpmplete -= ReUpdate;
        }
    }
    /// <summary>
    /// Holds the layer name, id, show flag and refresh time that Init_API fills from the JSON
    /// record.
    /// </summary>
    public ITEM item = new ITEM();
    string iconURL = "";
    string iconUrl_ID = "";
    private SpriteAtlas atlas;
    public Transform hideTransform;
    public Transform Content;
    public JObject Json = new JObject();
    private string iconTag;
    /// <summary>
    /// True when defaultRefreshTime is non-zero. RevertClick then asks a second question before
    /// resetting.
    /// </summary>
    private bool needThreeCheck;
    public void Init_API(bool inBXList)
    {
        // Clears the cached sprites so CheckSprite resolves them again for the current itemId
        // rather than keeping those of an earlier init.
        spriteSelected = spriteNormal = sprite = null;
        currentIndex = 0;
        isBX = inBXList;
        atlas = JResource.LoadRes<SpriteAtlas>("SpriteAtlas.spriteatlas");
        Json = MonoController.Instance.id_item[itemId];
        item.layer_name = Utils.GetValueByKey<string>(Json, "name");
        item.layer_id = itemId;
        item.layer_show = true;
        item.layer_time = Utils.GetValueByKey<int>(Json,"defaultRefreshTime");
        iconTag = Utils.GetValueByKey<string>(Json, "iconTag");
        needThreeCheck = item.layer_time != 0;
        // Icons are looked up in this order: the atlas by iconTag, then by layer name, then by an
        // id taken from the iconTag URL, and last by downloading. A miss leaves the sprite null,
        // which moves the lookup to the next step.
        icon.sprite = atlas.GetSprite(iconTag);
        if (icon.sprite == null)
        {
            icon.sprite = atlas.GetSprite(item.layer_name);
        }
        if (icon.sprite == null && MonoController.Instance.iconTag_url.TryGetValue(iconTag, out var tempUrl))
        {
            iconURL = UnityEngine.Networking.UnityWebRequest.UnEscapeURL(tempUrl);
            // The atlas key is the unescaped URL with the fixed icon prefix and ".png" removed. A
            // URL ending in that prefix plus "abc.png" gives "abc".
            iconUrl_ID = iconURL.Replace("https://assets.map.example/icons/", "").Replace(".png", "");
            icon.sprite = atlas.GetSprite(iconUrl_ID);
            if (icon.sprite == null)
            {
                string name = iconURL.Split('/').Last();
                // The "-1" placeholder is shown while the download runs, and the file is saved
                // under its last URL segment.
                icon.sprite = atlas.GetSprite("-1");
                // A successful download is read back from disk. A DataProcessingError also reads
                // the existing file, guarded by try because LoadByIo can throw. Any other result
                // keeps the placeholder. Each path then calls CheckSprite so the chip and canvas
                // pick up the final icon.
                MyUnityWebRequest.Instance.DownloadFile(iconURL,Application.persistentDataPath + "/Resources/POI_ICON_API/" + name,res =>
                {
                    if (res.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
                    {
                        icon.sprite = LoadByIo(name);
                        if (icon.sprite == null)
                        {
                            icon.sprite = atlas.GetSprite("-1");
                        }
                    }
                    //已下载过
                    else if (res.result == UnityEngine.Networking.UnityWebRequest.Result.DataProcessingError)
                    {
                        try
                        {
                            icon.sprite = LoadByIo(name);
                        }
                        catch
                        {
                            icon.sprite = atlas.GetSprite("-1");
                        }
                        if (icon.sprite == null)
                        {
                            icon.sprite = atlas.GetSprite("-1");
                        }
                    }
                    else
                    {
                        icon.sprite = atlas.GetSprite("-1");
                    }
                    CheckSprite();
                },true);
            }
        }
        // Every icon is forced to 33x33, whatever the source size.
        icon.rectTransform.sizeDelta = new Vector2(33, 33);
        title.text = Utils.GetValueByKey<string>(MonoController.Instance.id_item[itemId], "name");
        // A newly added TranslationText is left as it is. An existing one gets the new name as its
        // key and refreshes, so a reused entry shows the right translated title.
        if (title.gameObject.GetComponent<TranslationText>() == null)
        {
            title.gameObject.AddComponent<TranslationText>();
        }
        else
        {
            title.gameObject.GetComponent<TranslationText>().key = title.text;
            title.gameObject.GetComponent<TranslationText>().ReSetText();
        }

        // Uses "count" from the record, falling back to the number of POI ids listed for this item
        // when reading that key throws.
        try
        {
            maxIndex = Utils.GetValueByKey<int>(Json, "count");
        }
        catch
        {
            maxIndex = MonoController.Instance.itemId_poiIds[itemId].Count;
        }
        
        

        // On the first init the canvas is instantiated and linked to this entry. Later inits only
        // retarget itemId, clear POIObjs and update isBX. They also subscribe ReUpdate, so a
        // selection is applied again once GameController raises InitCpmplete.
        if (POICanvas == null)
        {
            POICanvas = Instantiate(JResource.LoadRes<GameObject>("POICanvasSP.prefab"));
            
            POICanvas.GetComponent<polymerization>().canPol = false;
            POICanvas.GetComponent<polymerization>().itemSelect = this;
            POICanvas.GetComponent<polymerization>().itemId = itemId;
            POICanvas.GetComponent<polymerization>().isBX = isBX;
        }
        else
        {
            POICanvas.GetComponent<polymerization>().itemId = itemId;
            POICanvas.GetComponent<polymerization>().POIObjs.Clear();
            POICanvas.GetComponent<polymerization>().isBX = isBX;
            GameController.Instance.InitCpmplete += ReUpdate;
        }
        
        // Runs now with the current icon, which may still be the placeholder. The download
        // callback runs CheckSprite again later.
        CheckSprite();


    }

    /// <summary>
    /// Unsubscribes first, so each subscription fires once. A selected entry has its flag cleared
    /// and is clicked silently, which runs the select branch again: it reopens the canvas and
    /// relinks the chip for the new itemId.
    /// </summary>
    private void ReUpdate()
    {
        GameController.Instance.InitCpmplete -= ReUpdate;
        if (isClcked)
        {
            isClcked = false;
            ClickAudio = false;
            Click();
        }
    }

    private void CheckSprite()
    {
        // The chip is updated only while the entry is selected, because an unselected entry may
        // not have a chip yet.
        sprite = icon.sprite;
        if (isClcked && itemCancel != null)
        {
            itemCancel.image.sprite = sprite;
        }

        // iconStyleType 2 and 3 use separate normal and selected sprites. Every other value makes
        // all three sprites the same.
        switch (Utils.GetValueByKey<int>(Json,"iconStyleType"))
        {
            case 2:
            case 3:
                // The normal sprite is looked up as iconTag+"_normal", then layer_name+"_normal".
                // If both miss, it falls back to the base icon and a download is started if the
                // URL table has that key.
                if (spriteNormal == null)
                {
                    spriteNormal = atlas.GetSprite(iconTag + "_normal");
                }
                if (spriteNormal == null)
                {
                    spriteNormal = atlas.GetSprite(item.layer_name + "_normal");
                }
                if (spriteNormal == null)
                {
                    spriteNormal = sprite;
                    if (MonoController.Instance.iconTag_url.TryGetValue(iconTag + "_normal", out var tempUrl))
                    {
                        MyUnityWebRequest.Instance.GetTexture(tempUrl, tex =>
                        {
                            if (tex != null)
                            {
                                // When the selected sprite had fallen back to the very same object
                                // as the normal sprite, both are replaced so they stay equal.
                                // Otherwise only the normal one changes.
                                if (spriteSelected == spriteNormal)
                                {
                                    spriteSelected = spriteNormal = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                                }
                                else
                                {
                                    spriteNormal = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                                }

                                hasSprite = true;
                                POICanvas.GetComponent<polymerization>().ResetImage();
                            }
                        });
                    }
                }
                // The selected sprite uses the same search with "_done", and its last fallback is
                // the normal sprite.
                if (spriteSelected == null)
                {
                    spriteSelected = atlas.GetSprite(iconTag + "_done");
                }
                if (spriteSelected == null)
                {
                    spriteSelected = atlas.GetSprite(item.layer_name + "_done");
                }
                if (spriteSelected == null)
                {
                    spriteSelected = spriteNormal;
                    if (MonoController.Instance.iconTag_url.TryGetValue(iconTag + "_done", out var tempUrl))
                    {
                        MyUnityWebRequest.Instance.GetTexture(tempUrl, tex =>
                        {
                            if (tex != null)
                            {
                                spriteSelected = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                                hasSprite = true;
                                POICanvas.GetComponent<polymerization>().ResetImage();
                            }
                        });
                    }
                }
                // ResetImage runs only when the computed flag changes. With both sprites named
                // like the placeholder the flag is false; a download replacing either one makes it
                // true. A null sprite gives a null name, which also counts as different.
                if (hasSprite != (spriteNormal?.name != atlas.GetSprite("-1").name || spriteSelected?.name != atlas.GetSprite("-1").name))
                {
                    hasSprite = spriteNormal?.name != atlas.GetSprite("-1").name || spriteSelected?.name != atlas.GetSprite("-1").name;
                    POICanvas.GetComponent<polymerization>().ResetImage();
                    Debug.Log("iconChange");
                }

                break;
            default:
                // The base icon is used for both states, so only that icon is compared with the
                // placeholder.
                spriteNormal = spriteSelected = sprite;
                if (hasSprite != (sprite?.name != atlas.GetSprite("-1").name))
                {
                    hasSprite = sprite?.name != atlas.GetSprite("-1").name;
                    POICanvas.GetComponent<polymerization>().ResetImage();
                }
                break;
                

        }

        

        
    }

    /// <summary>
    /// The chip container accepts input and raycasts only while it has at least one child.
    /// </summary>
    private void SetCancelEnable()
    {
        if (cancelContent.transform.childCount != 0)
        {
            cancelContentCanvas.interactable = true;
            cancelContentCanvas.blocksRaycasts = true;
        }
        else
        {
            cancelContentCanvas.interactable = false;
            cancelContentCanvas.blocksRaycasts = false;
        }
    }

    /// <summary>
    /// When false, the next Click plays no sound and turns this back to true.
    /// </summary>
    public bool ClickAudio = true;
    /// <summary>
    /// Plays the on or off clip unless muted, then runs the select branch or the deselect branch.
    /// The atlas is loaded into a local variable that hides the field.
    /// </summary>
    public void Click()
    {
        if (!isClcked)
        {
            if (ClickAudio)
            {
                AudioManager.Instance.audioSource.PlayOneShot(audioClipOn);
            }
            else
            {
                ClickAudio = true;
            }

            var atlas = JResource.LoadRes<SpriteAtlas>("SpriteAtlas.spriteatlas");
            image.sprite = atlas.GetSprite("item_selected");
            foreach (var text in texts)
            {
                // Text and the underline fade to the light selected colour over 0.33 seconds.
                text.DOColor(new Color(240 / 255f, 233 / 255f, 226 / 255f), 0.33f);
            }

            text_line.DOColor(new Color(240 / 255f, 233 / 255f, 226 / 255f), 0.33f);
            if (isBX)
            {
                GameController.Instance.bxSelectSelected.AddUniKey(itemId, this);
            }
            else
            {
                GameController.Instance.itemSelectSelected.AddUniKey(itemId, this);
            }
            POICanvas.GetComponent<polymerization>().open();
            // An existing chip for this itemId in itemCancelDic is reused. Otherwise a new chip is
            // instantiated under cancelContent and filled in here.
            if (GameController.Instance.itemCancelDic.ContainsKey(itemId))
            {
                itemCancel = GameController.Instance.itemCancelDic[itemId];
            }
            else
            {
                itemCancel = Instantiate(JResource.LoadRes<GameObject>("选中物品.prefab"), cancelContent.transform).GetComponent<ItemCancel>();
                itemCancel.itemId = itemId;
                string areaName = "";
                // An area not listed leaves an empty label. The raw names are stored as
                // translation keys and translated by ReSetText.
                switch (itemArea)
                {
                    case Area.MD:
                        areaName = "(蒙德)";
                        break;
                    case Area.LY:
                        areaName = "(璃月)";
                        break;
                    case Area.TCQD:
                        areaName = "(退潮群岛)";
                        break;
                    case Area.ZCQD:
                        areaName = "(涨潮群岛)";
                        break;
                    case Area.DQ:
                        areaName = "(稻妻)";
                        break;
                    case Area.DQ2:
                        areaName = "(稻妻2)";
                        break;
                    case Area.DQ3:
                        areaName = "(鹤观)";
                        break;
                    case Area.YXG:
                        areaName = "(渊下宫)";
                        break;
                    case Area.SJLXJ:
                        areaName = "(三界路飨祭)";
                        break;
                    case Area.CYJY:
                        areaName = "(层岩巨渊)";
                        break;
                    case Area.DXKQ:
                        areaName = "(地下矿区)";
                        break;
                    case Area.QD28:
                        areaName = "(金苹果群岛)";
                        break;
                    case Area.LJXS:
                        areaName = "(龙脊雪山)";
                        break;
                    case Area.XM:
                        areaName = "(雨林)";
                        break;
                    case Area.SM:
                        areaName = "(沙漠)";
                        break;
                    case Area.SD:
                        areaName = "(千壑沙地)";
                        break;
                    case Area.SY:
                        areaName = "(苍漠囿土)";
                        break;
                    case Area.LXSJ:
                        areaName = "(琉形蜃境)";
                        break;
                }

                itemCancel.area = itemArea;
                itemCancel.text1.key = areaName;
                itemCancel.text1.ReSetText();
                itemCancel.text2.key = item.layer_name;
                itemCancel.text2.ReSetText();
                itemCancel.showName = item.layer_name;
                itemCancel.FixTextSize();
                itemCancel.image.sprite = sprite;
                itemCancel.cancelContent = cancelContent;
                itemCancel.itemAreaController = itemAreaController;
                itemCancel.areaOther = areaOther;
                itemCancel.cancelContentCanvas = cancelContentCanvas;
                // init is called only after every field above has been assigned.
                itemCancel.init();
            }

            // The chip keeps a back-reference to this entry in the bx slot or the normal slot,
            // following isBX.
            if (isBX)
            {
                itemCancel.bxSelect = this;
            }
            else
            {
                itemCancel.itemSelect = this;
            }

            itemCancel.SetOtherSelect(this);

            isClcked = true;
        }
        else // 二次点击
        {
            if (ClickAudio)
            {
                AudioManager.Instance.audioSource.PlayOneShot(audioClipOff);
            }
            else
            {
                ClickAudio = true;
            }
            
            // The deselect branch uses the chip assigned by an earlier select branch, so
            // itemCancel must already be set here.
            itemCancel.SetOtherNornal(this);

            var atlas = JResource.LoadRes<SpriteAtlas>("SpriteAtlas.spriteatlas");
            image.sprite = atlas.GetSprite("item_normal");
            foreach (var text in texts)
            {
                // Text and the underline fade back to the darker default colour over 0.33 seconds.
                DOTween.To(() => text.color, x => text.color = x, new Color(141 / 255.0f, 128 / 255.0f, 125 / 255.0f), 0.33f);
            }
            DOTween.To(() => text_line.color, x => text_line.color = x, new Color(141 / 255.0f, 128 / 255.0f, 125 / 255.0f), 0.33f);

            if (isBX)
            {
                GameController.Instance.bxSelectSelected.Remove(itemId);
            }
            else
            {
                GameController.Instance.itemSelectSelected.Remove(itemId);
            }

            POICanvas.GetComponent<polymerization>().close();
            isClcked = false;

        }
        // For bx entries, CheckAll runs after either branch so the select-all state follows this
        // change.
        if (isBX)
        {
            SelectAll.Instance.CheckAll();
        }
    }
    //设置物品为被选中状态（能否互斥存疑）
    public void SetSelect()
    {
        // Does nothing if the entry is already selected. Unlike Click it plays no sound, does not
        // open the canvas and does not touch the chip.
        if (!isClcked)
        {
            var atlas = JResource.LoadRes<SpriteAtlas>("SpriteAtlas.spriteatlas");
            image.sprite = atlas.GetSprite("item_selected");
            foreach (var text in texts)
            {
                text.DOColor(new Color(240 / 255f, 233 / 255f, 226 / 255f), 0.33f);
            }
            text_line.DOColor(new Color(240 / 255f, 233 / 255f, 226 / 255f), 0.33f);
            if (isBX)
            {
                GameController.Instance.bxSelectSelected.AddUniKey(itemId, this);
            }
            else
            {
                GameController.Instance.itemSelectSelected.AddUniKey(itemId, this);
            }

            isClcked = true;
        }
        // For bx entries, CheckAll runs even when nothing changed.
        if (isBX)
        {
            SelectAll.Instance.CheckAll();
        }
    }

    //设置物品为非选中状态（能否互斥存疑）
    public void SetNormal()
    {
        // Does nothing if the entry is not selected. Unlike SetSelect it does close the POI
        // canvas.
        if (isClcked)
        {
            var atlas = JResource.LoadRes<SpriteAtlas>("SpriteAtlas.spriteatlas");
            image.sprite = atlas.GetSprite("item_normal");
            foreach (var text in texts)
            {
                DOTween.To(() => text.color, x => text.color = x, new Color(141 / 255.0f, 128 / 255.0f, 125 / 255.0f), 0.33f);
            }
            DOTween.To(() => text_line.color, x => text_line.color = x, new Color(141 / 255.0f, 128 / 255.0f, 125 / 255.0f), 0.33f);
            POICanvas.GetComponent<polymerization>().close();
            if (isBX)
            {
                GameController.Instance.bxSelectSelected.Remove(itemId);
            }
            else
            {
                GameController.Instance.itemSelectSelected.Remove(itemId);
            }
            isClcked = false;
        }
        if (isBX)
        {
            SelectAll.Instance.CheckAll();
        }
    }

    //重置
    public void RevertAll(bool all = true)
    {
        Debug.LogError("重置item:" + itemId);
        
        
        // With all set, every POI id of this item is removed from itemSelected. Otherwise only
        // POIs whose refreshTime is non-zero are removed: POI 10 with refreshTime 0 stays, and POI
        // 11 with 3600 is removed as "11".
        foreach (var poiId in MonoController.Instance.itemId_poiIds[itemId])
        {
            if (all)
            {
                GameController.Instance.itemSelected.Remove(poiId.ToString());
            }
            else
            {
                if (Utils.GetValueByKey<int>(MonoController.Instance.id_poi[poiId], "refreshTime") != 0)
                {
                    GameController.Instance.itemSelected.Remove(poiId.ToString());
                }
            }
        }
        // Cooldowns are refreshed and counts rebuilt before SaveJson writes the result.
        GameController.Instance.coolDownFlush();
        GameController.Instance.initDefaultCount2();
        GameController.Instance.SaveJson();
    }

    //清除已点击信息
    public void RevertClick()
    {
        // Unlike Click, the area name is translated right away, because it goes straight into
        // dialog text.
        String areaName = "";
        switch (itemArea)
        {
            case Area.MD:
                areaName = "(" + CommonTools.SetTranslation("蒙德") + ")";
                break;
            case Area.LY:
                areaName = "(" + CommonTools.SetTranslation("璃月") + ")";
                break;
            case Area.TCQD:
                areaName = "(" + CommonTools.SetTranslation("退潮群岛") + ")";
                break;
            case Area.ZCQD:
                areaName = "(" + CommonTools.SetTranslation("涨潮群岛") + ")";
                break;
            case Area.DQ:
                areaName = "(" + CommonTools.SetTranslation("稻妻") + ")";
                break;
            case Area.DQ2:
                areaName = "(" + CommonTools.SetTranslation("稻妻2") + ")";
                break;
            case Area.DQ3:
                areaName = "(" + CommonTools.SetTranslation("鹤观") + ")";
                break;
            case Area.YXG:
                areaName = "(" + CommonTools.SetTranslation("渊下宫") + ")";
                break;
            case Area.SJLXJ:
                areaName = "(" + CommonTools.SetTranslation("三界路飨祭") + ")";
                break;
            case Area.CYJY:
                areaName = "(" + CommonTools.SetTranslation("层岩巨渊") + ")";
                break;
            case Area.DXKQ:
                areaName = "(" + CommonTools.SetTranslation("地下矿区") + ")";
                break;
            case Area.QD28:
                areaName = "(" + CommonTools.SetTranslation("金苹果群岛") + ")";
                break;
            case Area.LJXS:
                areaName = "(" + CommonTools.SetTranslation("龙脊雪山") + ")";
                break;
            case Area.XM:
                areaName = "(" + CommonTools.SetTranslation("雨林") + ")";
                break;
            case Area.SM:
                areaName = "(" + CommonTools.SetTranslation("沙漠") + ")";
                break;
            case Area.SD:
                areaName = "(" + CommonTools.SetTranslation("千壑沙地") + ")";
                break;
            case Area.SY:
                areaName = "(" + CommonTools.SetTranslation("苍漠囿土") + ")";
                break;
            case Area.LXSJ:
                areaName = "(" + CommonTools.SetTranslation("琉形蜃境") + ")";
                break;
        }

        // The {0} in the message is filled with the area label and the translated layer name. The
        // callback runs only when the user confirms.
        var doubletips = Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab")).GetComponent<DoubleTipsController>();
        doubletips.SetText(CommonTools.SetTranslation("您确定要将\n\"{0}\"\n的所有已标记点位重置吗？\n(操作不可逆)",areaName + CommonTools.SetTranslation(item.layer_name)));
        doubletips.callback = () =>
        {
            //这时候调用需要再次判定
            if (needThreeCheck)
            {
                // Confirming this second dialog resets everything. Cancelling it calls
                // RevertAll(false), which keeps POIs whose refreshTime is 0.
                var doubletips2 = Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab")).GetComponent<DoubleTipsController>();
                doubletips2.SetText(CommonTools.SetTranslation("需要重置一次性点位吗？"));
                doubletips2.SetComfirmText("重置");
                doubletips2.SetCancelText("不重置");
                doubletips2.callback = () =>
                {
                    RevertAll();
                };
                doubletips2.CancelCallback = () =>
                {
                    RevertAll(false);
                };
            }
            else
            {
                RevertAll();
            }
            
        };
    }


    /// <summary>
    /// Returns default both when the file is missing from persistentDataPath/Resources/POI_JSON and
    /// when reading or deserializing throws.
    /// </summary>
    private static T ParseJson<T>(string filename)
    {
        try
        {
            string path = Application.persistentDataPath + "/Resources/POI_JSON/" + filename + ".json";
            if (!File.Exists(path))
            {
                return default;
            }
            var json = File.ReadAllText(path);
            return JsonConvert.DeserializeObject<T>(json);
        }
        catch (Exception e)
        {
            Debug.Log("File Parse" + e.Message);
            return default;
        }
    }

    public void ReSetIndexText()
    {
        // An entry with maxIndex 0 is destroyed, which also keeps the division below from ever
        // having a zero divisor.
        if (maxIndex == 0)
        {
            Destroy(gameObject);
        }
        else
        {
            if (currentIndex < 0)
            {
                currentIndex = 0;
            }

            // The label shows current/max, and the scrollbar grows to their ratio. For example, 3
            // of 12 gives "3/12" and a size of 0.25.
            indexText.text = currentIndex.ToString() + "/" + maxIndex.ToString();
            DOTween.To(() => scrollbar.size, x => scrollbar.size = x, currentIndex * 1.0f / maxIndex, 0.33f);
            // blocksRaycasts doubles as the shown state, so the revert button fades in only the
            // first time the count rises above 0 and fades out only when it returns to 0.
            if (!text_revert.blocksRaycasts && currentIndex > 0)
            {
                DOTween.To(() => text_revert.alpha, x => text_revert.alpha = x, 1, 0.33f);
                text_revert.blocksRaycasts = text_revert.interactable = true;
            }
            else if (text_revert.blocksRaycasts && currentIndex == 0)
            {
                DOTween.To(() => text_revert.alpha, x => text_revert.alpha = x, 0, 0.33f);
                text_revert.blocksRaycasts = text_revert.interactable = false;
            }
        }
    }
}
