/*
 * Switches the item list of the current area between two sets, FS and ZL: the chosen set's item
 * objects move under Content and every other ItemSelect is parked under hideTransform. AreaOpen
 * stores each area's open state as the string True or False. When the area or map changes, ReClick
 * and ReMapClick bring isOpen and the animation back in line with the stored value. After each
 * change isLock is set and Switch2 runs 0.33 s later to clear it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BXSwitch : MonoBehaviour
{
    public static BXSwitch Instance;
    public bool isOpen = false;
    /// <summary>
    /// Set for 0.33 s after every state change; Switch2 clears it.
    /// </summary>
    private bool isLock;

    /// <summary>
    /// Values are bool.ToString() results, compared as strings with isOpen.ToString().
    /// </summary>
    public Dictionary<Area, string> AreaOpen = new Dictionary<Area, string>();

    public FixContentSize fixContentSize;

    private Animator animator;

    public Text text;
    public RectTransform Content;
    public ItemController ZL;
    public ItemController FS;
    public ItemAreaController areaController;

    public AudioClip audioClipOn;
    public AudioClip audioClipOff;

    public SelectAll selectAll;

    public Transform hideTransform;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Invoked by name after each change. If the lock is still set it only clears it; if something
    /// already cleared it, it performs a Switch instead.
    /// </summary>
    private void Switch2()
    {
        if (isLock)
        {
            isLock = false;
        }
        else
        {
            Switch();
        }
    }

    public void Switch()
    {
        // A click while the last switch is still locked changes nothing, the area's state included.
        if (isLock)
            return;
        // Stores the state the area is about to enter, before isOpen itself flips.
        if (!AreaOpen.ContainsKey(areaController.area))
        {
            AreaOpen.Add(areaController.area, (!isOpen).ToString());
        }
        else
        {
            AreaOpen[areaController.area] = (!isOpen).ToString();
        }

        if (!isOpen && !isLock)
        {
            FS.isDefault = true;
            ZL.isDefault = false;
            AudioManager.Instance.audioSource.PlayOneShot(audioClipOn);
            isOpen = true;

            isLock = true;

            // Invoke looks the method up by name, so renaming Switch2 would leave the lock set.
            Invoke("Switch2", 0.33f);

            animator.SetTrigger("BXSwitch");
            fixContentSize.OpenClose23();
            // Moves every shown item out of view first, then brings in this area's FS items; null
            // entries are skipped.
            foreach (var item in Content.GetComponentsInChildren<ItemSelect>())
            {
                item.gameObject.transform.SetParent(hideTransform, false);
            }
            foreach (var item in FS.itemDictionary[areaController.area].Values)
            {
                if (item != null)
                {
                    item.transform.SetParent(Content, false);
                }
            }
            // Runs after the items are in place so selectAll sees the new contents.
            selectAll.CheckAll();
        }
        else
        {
            if (!isLock)
            {
                FS.isDefault = false;
                ZL.isDefault = true;
                AudioManager.Instance.audioSource.PlayOneShot(audioClipOff);
                isOpen = false;

                isLock = true;

                Invoke("Switch2", 0.33f);

                animator.SetTrigger("BXClose");
                fixContentSize.OpenClose23();
                foreach (var item in Content.GetComponentsInChildren<ItemSelect>())
                {
                    item.gameObject.transform.SetParent(hideTransform, false);
                }
                foreach (var item in ZL.itemDictionary[areaController.area].Values)
                {
                    if (item != null)
                    {
                        item.transform.SetParent(Content, false);
                    }
                }
                selectAll.CheckAll();
            }
        }
    }

    /// <summary>
    /// Restores the stored state for the current area without sound; an area seen for the first
    /// time is stored as False. If the stored value differs from isOpen, the state flips with its
    /// animation and lock. FS items are shown when the stored value is True, otherwise ZL items.
    /// </summary>
    public void ReClick()
    {
        Debug.Log("FastMode");

        foreach (var item in Content.GetComponentsInChildren<ItemSelect>())
        {
            item.gameObject.transform.SetParent(hideTransform, false);
        }

        if (!AreaOpen.ContainsKey(areaController.area))
        {
            AreaOpen.Add(areaController.area, false.ToString());
        }
        // With True stored and isOpen false, the strings differ, so the list opens with the
        // BXSwitch trigger.
        if (AreaOpen[areaController.area] != isOpen.ToString())
        {
            isLock = true;

            Invoke("Switch2", 0.33f);

            fixContentSize.OpenClose23();
            if (!isOpen)
            {
                FS.isDefault = true;
                ZL.isDefault = false;

                isOpen = true;

                animator.SetTrigger("BXSwitch");
            }
            else
            {
                FS.isDefault = false;
                ZL.isDefault = true;

                isOpen = false;
                animator.SetTrigger("BXClose");
            }
        }

        if (AreaOpen[areaController.area] == true.ToString())
        {
            foreach (var item in FS.itemDictionary[areaController.area].Values)
            {
                if (item != null)
                {
                    item.transform.SetParent(Content, false);
                }
            }
        }
        else
        {
            foreach (var item in ZL.itemDictionary[areaController.area].Values)
            {
                if (item != null)
                {
                    item.transform.SetParent(Content, false);
                }
            }
        }
        selectAll.CheckAll();
    }

    /// <summary>
    /// Does the same state restore as ReClick, but then walks every area of the selected map.
    /// </summary>
    public void ReMapClick()
    {
        Debug.Log("SlowMode");

        foreach (var item in Content.GetComponentsInChildren<ItemSelect>())
        {
            item.gameObject.transform.SetParent(hideTransform, false);
        }

        if (!AreaOpen.ContainsKey(areaController.area))
        {
            AreaOpen.Add(areaController.area, false.ToString());
        }
        if (AreaOpen[areaController.area] != isOpen.ToString())
        {
            isLock = true;

            Invoke("Switch2", 0.33f);

            fixContentSize.OpenClose23();
            if (!isOpen)
            {
                FS.isDefault = true;
                ZL.isDefault = false;

                isOpen = true;

                animator.SetTrigger("BXSwitch");
            }
            else
            {
                FS.isDefault = false;
                ZL.isDefault = true;

                isOpen = false;
                animator.SetTrigger("BXClose");
            }
        }

        // Only the current area's items from the set matching isOpen go under Content. Any item
        // from either set in any area of the map is clicked silently if it is not yet clicked and
        // its area_layer key is saved in IdleSave.
        foreach (var area in MapSelect.Instance.MapArea[areaController.map])
        {
            foreach (var item in FS.itemDictionary[area].Values)
            {
                if (item != null)
                {
                    ItemSelect select = item.GetComponent<ItemSelect>();
                    
                    if(areaController.area == area && isOpen)
                    {
                        item.transform.SetParent(Content, false);
                    }

                    if (!select.isClcked && MapSelect.Instance.IdleSave[areaController.map].Contains(select.itemArea.ToString() + "_" + select.item.layer_name))
                    {
                        select.ClickAudio = false;
                        select.Click();
                    }
                }
            }
            foreach (var item in ZL.itemDictionary[area].Values)
            {
                if (item != null)
                {
                    ItemSelect select = item.GetComponent<ItemSelect>();

                    if (areaController.area == area && !isOpen)
                    {
                        item.transform.SetParent(Content, false);
                    }

                    if (!select.isClcked && MapSelect.Instance.IdleSave[areaController.map].Contains(select.itemArea.ToString() + "_" + select.item.layer_name))
                    {
                        select.ClickAudio = false;
                        select.Click();
                    }
                }
            }
        }
        selectAll.CheckAll();
    }

    /// <summary>
    /// Updates the translation key and redraws the text in the current language.
    /// </summary>
    public void SetText(string Str)
    {
        text.GetComponent<TranslationText>().key = Str;
        text.GetComponent<TranslationText>().ReSetText();
    }
}
