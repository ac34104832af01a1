/*
 * One map marker of "PointSP.prefab" (pooled by POIPoolManager, set up by polymerization). It
 * holds the POI record, the items it belongs to with their icons, and its state: found or not
 * (isSelected), the refresh countdown of a found POI (coolDown: remaining fraction, -1 when not
 * found), island form and underground flags, hover and click state. ResetImage hands the icons of
 * the current state to IconRefresh; SetAlpha dims found markers (hidden while marks are hidden, unless
 * hovered), markers of another island form and underground markers while the underground layer is
 * off. SetSelect shows a new found state and recounts its items; SetSelected is the right-click
 * mark: it also updates GameController's marks and times and saves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class POIObj : MonoBehaviour
{
    public int poiId;
    public JObject json;
    public string UID;
    public int RefreshTime;
    public string videoPath;
    public Vector3 xyz;
    public int style;

    public Dictionary<int, ItemSelect> itemId_itemSelect = new Dictionary<int, ItemSelect>();
    public Dictionary<int, ItemSelect> itemId_bxSelect = new Dictionary<int, ItemSelect>();
    public Dictionary<int, int> itemId_count = new Dictionary<int, int>();
    public Dictionary<int, Sprite> spriteNormal = new Dictionary<int, Sprite>();
    public Dictionary<int, Sprite> spriteSelected = new Dictionary<int, Sprite>();

    public JObject ExtraJson;
    public bool hasExtra;
    public bool isUnderground;

    //岛屿形态
    public KeyValuePair<string, List<string>> QDname_state;
    public bool isQDExtra;
    public bool isQD_bd_has_0;
    public bool QD_bd_L_0;
    public string QD_bd_state;
    public bool isQDHide;

    public bool isSelected;
    public bool isHovered;
    public bool isClicked;
    public bool isStatic;
    public bool isStaticPopup;
    public bool poi_visible = true;
    public bool forceAlphaOne;
    public float alphaMulti = 1;
    public bool staticTime;

    //冷却：剩余比例，未标记为-1
    public float coolDown = -1;
    public TimeSpan coolDownTimeSpan;
    public Action<float> coolDownAction;

    public FixSize fixSize;
    public IconRefresh iconRefresh;
    public SpriteRenderer Outside;

    public void SetStyle(int iconStyleType)
    {
        style = iconStyleType;
    }

    public void InitUnderground()
    {
        isUnderground = hasExtra && ExtraJson["underground"] != null;
    }

    //"0-b" / "a-0"：0 表示该侧任意形态
    public void InitQDState()
    {
        isQD_bd_has_0 = false;
        foreach (var state in QDname_state.Value)
        {
            string[] ab = state.Split('-');
            if (ab[0] == "0" || ab[1] == "0")
            {
                isQD_bd_has_0 = true;
                QD_bd_L_0 = ab[0] == "0";
                QD_bd_state = QD_bd_L_0 ? ab[1] : ab[0];
                return;
            }
        }
    }

    public void CheckQDState()
    {
        string state;
        isQDHide = isQDExtra && QDController.Instance.Name_State.TryGetValue(QDname_state.Key, out state)
            && !QDController.Instance.Name_ID_State_OBJ[QDname_state.Key][state].Contains(gameObject);
        SetAlpha();
    }

    //按已保存的标记与时间重算状态和冷却
    public void CheckSelect()
    {
        GameController gc = GameController.Instance;
        string id = poiId.ToString();
        bool selected = gc.itemSelected.Contains(id);
        coolDown = selected ? 0 : -1;
        coolDownTimeSpan = TimeSpan.Zero;
        bool refreshed = false;
        string time;
        DateTime date;
        if (selected && RefreshTime != 0 && RefreshTime != -2 && gc.itemTime.TryGetValue(id, out time)
            && (DateTime.TryParse(time, out date) || DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)))
        {
            coolDownTimeSpan = date.AddMilliseconds(RefreshTime) - DateTime.Now;
            if (coolDownTimeSpan.TotalMilliseconds > 0)
            {
                coolDown = (float)(coolDownTimeSpan.TotalMilliseconds / RefreshTime);
            }
            else if (PlayerPref.GetBool("AutoRefresh"))
            {
                //自动刷新：取消标记，稍后统一保存
                gc.itemSelected.Remove(id);
                gc.itemTime.Remove(id);
                coolDown = -1;
                refreshed = true;
                gc.CancelInvoke("SaveJson");
                gc.Invoke("SaveJson", 1);
            }
        }
        if (refreshed)
        {
            SetSelect(false);
        }
        else
        {
            isSelected = selected;
            ResetImage();
        }
        if (coolDownAction != null)
            coolDownAction(coolDown);
    }

    public void SetSelect(bool b)
    {
        isSelected = b;
        foreach (var item in itemId_count)
        {
            GameController.Instance.ReCount(item.Key);
        }
        ResetImage();
    }

    //右键标记：同弹窗的标记按钮
    public void SetSelected(bool b)
    {
        GameController gc = GameController.Instance;
        string id = poiId.ToString();
        gc.itemSelected.Remove(id);
        if (b)
            gc.itemSelected.Add(id);
        SetSelect(b);
        GitFunction.Instance.GetCurrentTime(res =>
        {
            if (!b)
                gc.itemTime.Remove(id);
            else if (RefreshTime != 0 && RefreshTime != -2)
                gc.itemTime[id] = res;
            GitFunction.Instance.GetCurrentWebTime(res2 =>
            {
                PlayerPref.SetString("CurrentDate", res2);
            });
            PlayerPref.SetString("CurrentTime", res);
            CheckSelect();
            gc.SaveJson();
        });
    }

    public void ResetImage()
    {
        iconRefresh.LoadImage(new Queue<Sprite>((isSelected ? spriteSelected : spriteNormal).Values));
        SetAlpha();
    }

    public void SetAlpha()
    {
        poi_visible = !isSelected || GameController.Instance.poiVisible;
        float alpha = alphaMulti;
        if (!forceAlphaOne)
        {
            if (isSelected)
                alpha *= poi_visible || isHovered ? 0.5f : 0;
            if (isQDExtra && isQDHide)
                alpha *= 0.4f;
            if (isUnderground && !UndergroundSwitch.Instance.isOpen)
                alpha *= 0.5f;
        }
        if (staticTime)
        {
            staticTime = false;
            iconRefresh.SetVisible(new Color(1, 1, 1, alpha));
        }
        else
        {
            iconRefresh.SetVisible(alpha);
        }
    }
}
