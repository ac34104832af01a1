/*
 * Filters map markers by category for the current area. The category buttons in images are
 * restyled with DOTween colour tweens, the chosen category's markers for areaController.area are
 * moved under Content, and markers shown before are parked under hideTransform. AreaType remembers
 * the chosen category name per area: Clicked records a choice, ReClicked reapplies it for the
 * current area, and ReMapClicked also restores saved selections across every area of the current
 * map. When the chosen category has no markers in the area, the code falls back to images[0] by
 * calling Clicked recursively.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TypeChoose : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one reached.
    /// </summary>
    public static TypeChoose Instance;

    /// <summary>
    /// Category currently shown; assigned whenever a button is restyled as chosen.
    /// </summary>
    public MonoType monoType;

    /// <summary>
    /// Category buttons; index 0 is the fallback category used when a choice or an area has nothing
    /// to show.
    /// </summary>
    public ItemController[] images;

    public RectTransform Content;

    public ItemAreaController areaController;
    public Transform hideTransform;

    private void Awake()
    {
        Instance = this;
    }
    public void Clicked(MonoType type)
    {
        // Hides every marker currently shown before the new set moves in; passing false to
        // SetParent keeps local values rather than world position.
        foreach (var item in Content.GetComponentsInChildren<ItemSelect>())
        {
            item.gameObject.transform.SetParent(hideTransform, false);
        }
        // Records the choice for this area, adding or overwriting the entry; the value is the enum
        // name string that ReClicked and ReMapClicked compare against.
        if (!AreaType.ContainsKey(areaController.area))
        {
            AreaType.Add(areaController.area, type.ToString());
        }
        else
        {
            AreaType[areaController.area] = type.ToString();
        }
        foreach (var item in images)
        {
            // Unchosen buttons take the idle colours, and their text background fades to alpha 0.
            if (item.monoType != type)
            {
                item.isDefault = false;
                // DOTween.To tweens each colour through getter and setter lambdas over 0.33 s;
                // foreach gives each iteration its own item, so every tween updates its own
                // button.
                DOTween.To(() => item.image.color, x => item.image.color = x, new Color(183/255f, 169 / 255f, 139 / 255f), 0.33f);
                DOTween.To(() => item.textImage.color, x => item.textImage.color = x, new Color(74 / 255f, 83 / 255f, 102 / 255f, 0), 0.33f);
                DOTween.To(() => item.text.color, x => item.text.color = x, new Color(141 / 255f, 128 / 255f, 125 / 255f), 0.33f);

                // A category with no markers in this area is dimmed to half alpha and made
                // unclickable.
                if (item.itemDictionary[areaController.area].Count() == 0)
                {
                    // The empty catch skips a button without a CanvasGroup, where GetComponent
                    // yields null and the property access throws.
                    try
                    {
                        item.GetComponent<CanvasGroup>().alpha = 0.5f;
                        item.GetComponent<CanvasGroup>().interactable = false;
                        item.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    try
                    {
                        item.GetComponent<CanvasGroup>().alpha = 1;
                        item.GetComponent<CanvasGroup>().interactable = true;
                        item.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                // isDefault marks the chosen button and is cleared on the others.
                item.isDefault = true;
                monoType = item.monoType;
                DOTween.To(() => item.image.color, x => item.image.color = x, new Color(74 / 255f, 83 / 255f, 102 / 255f), 0.33f);
                DOTween.To(() => item.textImage.color, x => item.textImage.color = x, new Color(74 / 255f, 83 / 255f, 102 / 255f, 1), 0.33f);
                DOTween.To(() => item.text.color, x => item.text.color = x, new Color(240 / 255f, 233 / 255f, 226 / 255f), 0.33f);

                if (item.itemDictionary[areaController.area].Count() != 0)
                {
                    // Null entries are skipped, so they do not stop the rest from being shown.
                    foreach (var itemObject in item.itemDictionary[areaController.area].Values)
                    {
                        if (itemObject != null)
                        {
                            itemObject.transform.SetParent(Content, false);
                        }
                    }
                }
                // Choosing a category with no markers here reruns Clicked with images[0], which
                // overwrites this area's AreaType entry. Inside that call images[0] is the chosen
                // type, so the condition fails and recursion stops after one level. If images[0]
                // is itself empty, it stays enabled with nothing shown.
                if (item.itemDictionary[areaController.area].Count() == 0 && type != images[0].monoType)
                {
                    Clicked(images[0].monoType);
                }
                else
                {
                    try
                    {
                        item.GetComponent<CanvasGroup>().alpha = 1;
                        item.GetComponent<CanvasGroup>().interactable = true;
                        item.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    }
                    catch
                    {

                    }
                }
            }
        }
    }

    /// <summary>
    /// Reapplies the remembered category for the current area. Unlike Clicked, it matches by name
    /// string and changes the stored entry only on a first visit or through the fallback.
    /// </summary>
    public void ReClicked()
    {
        foreach (var item in Content.GetComponentsInChildren<ItemSelect>())
        {
            item.gameObject.transform.SetParent(hideTransform, false);
        }
        // A first visit to an area defaults to images[0]; an existing entry is kept.
        if (!AreaType.ContainsKey(areaController.area))
        {
            AreaType.Add(areaController.area, images[0].monoType.ToString());
        }
        foreach (var item in images)
        {
            // Compared as strings because AreaType stores enum names.
            if (item.monoType.ToString() != AreaType[areaController.area])
            {
                item.isDefault = false;
                DOTween.To(() => item.image.color, x => item.image.color = x, new Color(183 / 255f, 169 / 255f, 139 / 255f), 0.33f);
                DOTween.To(() => item.textImage.color, x => item.textImage.color = x, new Color(74 / 255f, 83 / 255f, 102 / 255f, 0), 0.33f);
                DOTween.To(() => item.text.color, x => item.text.color = x, new Color(141 / 255f, 128 / 255f, 125 / 255f), 0.33f);

                // Here the try also covers the itemDictionary lookup, so an exception from it
                // leaves this button's CanvasGroup unchanged.
                try
                {
                    if (item.itemDictionary[areaController.area].Count() == 0)
                    {
                        item.GetComponent<CanvasGroup>().alpha = 0.5f;
                        item.GetComponent<CanvasGroup>().interactable = false;
                        item.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    }
                    else
                    {
                        item.GetComponent<CanvasGroup>().alpha = 1;
                        item.GetComponent<CanvasGroup>().interactable = true;
                        item.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    }
                }
                catch
                {

                }
            }
            else
            {
                item.isDefault = true;
                monoType = item.monoType;
                DOTween.To(() => item.image.color, x => item.image.color = x, new Color(74 / 255f, 83 / 255f, 102 / 255f), 0.33f);
                DOTween.To(() => item.textImage.color, x => item.textImage.color = x, new Color(74 / 255f, 83 / 255f, 102 / 255f, 1), 0.33f);
                DOTween.To(() => item.text.color, x => item.text.color = x, new Color(240 / 255f, 233 / 255f, 226 / 255f), 0.33f);

                if (item.itemDictionary[areaController.area].Count() != 0)
                {
                    foreach (var itemObject in item.itemDictionary[areaController.area].Values)
                    {
                        if (itemObject != null)
                        {
                            itemObject.transform.SetParent(Content, false);
                        }
                    }
                }

                // monoType was just set to this button's category, so this matches the fallback
                // test in Clicked. For example, an area remembered as a category that now has no
                // markers switches to images[0] and records it.
                if (item.itemDictionary[areaController.area].Count() == 0 && monoType != images[0].monoType)
                {
                    Clicked(images[0].monoType);
                }
                else
                {
                    try
                    {
                        item.GetComponent<CanvasGroup>().alpha = 1;
                        item.GetComponent<CanvasGroup>().interactable = true;
                        item.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    }
                    catch
                    {

                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-area memory of the chosen category, stored as its enum name. Clicked writes it, and
    /// ReClicked and ReMapClicked add first-visit defaults.
    /// </summary>
    public Dictionary<Area, string> AreaType = new Dictionary<Area, string>();


    /// <summary>
    /// For every area of areaController.map it restores saved selections; for the current area it
    /// also restyles the buttons and shows markers as ReClicked does.
    /// </summary>
    public void ReMapClicked()
    {
        Debug.Log("ReMapClicked");
        foreach (var item in Content.GetComponentsInChildren<ItemSelect>())
        {
            item.gameObject.transform.SetParent(hideTransform, false);
        }
        if (!AreaType.ContainsKey(areaController.area))
        {
            AreaType.Add(areaController.area, images[0].monoType.ToString());
        }

        // The outer loop runs over the map's areas and the inner one over categories, so the
        // current area's buttons are styled only during that area's pass.
        foreach (var area in MapSelect.Instance.MapArea[areaController.map])
        {
            foreach (var item in images)
            {
                // Other areas only get their selections restored; their markers are not moved.
                if (areaController.area != area)
                {
                    if (item.itemDictionary[area].Count() != 0)
                    {
                        foreach (var itemObject in item.itemDictionary[area].Values)
                        {
                            if (itemObject != null)
                            {
                                ItemSelect select = itemObject.GetComponent<ItemSelect>();
                                // Silently restores a selection when the item is unselected and
                                // its key is in the map's IdleSave; for example, itemArea A and
                                // layer_name B give "A_B". Selected items are never clicked, so
                                // this only adds selections.
                                if (!select.isClcked && MapSelect.Instance.IdleSave[areaController.map].Contains(select.itemArea + "_" + select.item.layer_name))
                                {
                                    select.ClickAudio = false;
                                    select.Click();
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (item.monoType.ToString() != AreaType[areaController.area])
                    {
                        item.isDefault = false;
                        DOTween.To(() => item.image.color, x => item.image.color = x, new Color(183 / 255f, 169 / 255f, 139 / 255f), 0.33f);
                        DOTween.To(() => item.textImage.color, x => item.textImage.color = x, new Color(74 / 255f, 83 / 255f, 102 / 255f, 0), 0.33f);
                        DOTween.To(() => item.text.color, x => item.text.color = x, new Color(141 / 255f, 128 / 255f, 125 / 255f), 0.33f);

                        if (item.itemDictionary[area].Count() == 0)
                        {
                            try
                            {
                                item.GetComponent<CanvasGroup>().alpha = 0.5f;
                                item.GetComponent<CanvasGroup>().interactable = false;
                                item.GetComponent<CanvasGroup>().blocksRaycasts = false;
                            }
                            catch
                            {

                            }
                        }
                        else
                        {
                            // Unchosen categories in the current area still get their saved
                            // selections restored, though their markers stay hidden.
                            foreach (var itemObject in item.itemDictionary[area].Values)
                            {
                                if (itemObject != null)
                                {
                                    ItemSelect select = itemObject.GetComponent<ItemSelect>();
                                    if (!select.isClcked && MapSelect.Instance.IdleSave[areaController.map].Contains(select.itemArea + "_" + select.item.layer_name))
                                    {
                                        select.ClickAudio = false;
                                        select.Click();
                                    }
                                }
                            }
                            // The button stays enabled because this area has markers of its
                            // category.
                            try
                            {
                                item.GetComponent<CanvasGroup>().alpha = 1;
                                item.GetComponent<CanvasGroup>().interactable = true;
                                item.GetComponent<CanvasGroup>().blocksRaycasts = true;
                            }
                            catch
                            {

                            }
                        }
                    }
                    else
                    {
                        item.isDefault = true;
                        monoType = item.monoType;
                        DOTween.To(() => item.image.color, x => item.image.color = x, new Color(74 / 255f, 83 / 255f, 102 / 255f), 0.33f);
                        DOTween.To(() => item.textImage.color, x => item.textImage.color = x, new Color(74 / 255f, 83 / 255f, 102 / 255f, 1), 0.33f);
                        DOTween.To(() => item.text.color, x => item.text.color = x, new Color(240 / 255f, 233 / 255f, 226 / 255f), 0.33f);

                        if (item.itemDictionary[area].Count() != 0)
                        {
                            foreach (var itemObject in item.itemDictionary[area].Values)
                            {
                                if (itemObject != null)
                                {
                                    ItemSelect select = itemObject.GetComponent<ItemSelect>();
                                    // Moved into Content before the restore, so chosen markers are
                                    // shown whether or not they get clicked.
                                    itemObject.transform.SetParent(Content, false);
                                    if (!select.isClcked && MapSelect.Instance.IdleSave[areaController.map].Contains(select.itemArea + "_" + select.item.layer_name))
                                    {
                                        select.ClickAudio = false;
                                        select.Click();
                                    }
                                }
                            }
                        }

                        // The fallback runs mid-loop: Clicked re-hides everything under Content
                        // and rebuilds this area's view, and the remaining iterations of both
                        // loops continue afterwards.
                        if (item.itemDictionary[area].Count() == 0 && monoType != images[0].monoType)
                        {
                            Clicked(images[0].monoType);
                        }
                        else
                        {
                            try
                            {
                                item.GetComponent<CanvasGroup>().alpha = 1;
                                item.GetComponent<CanvasGroup>().interactable = true;
                                item.GetComponent<CanvasGroup>().blocksRaycasts = true;
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
        }
    }
}
