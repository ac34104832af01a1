/*
 * Represents one selected item as a removable chip in the cancel bar, tied to up to two ItemSelect
 * counterparts (itemSelect and bxSelect) for the same itemId. Chips register in
 * GameController.itemCancelDic through init and leave it when disabled. The first registration
 * fades the bar in and the last removal fades it out, each time updating itemAreaController.
 * Selecting or deselecting on one side is mirrored onto the other through SetOtherSelect and
 * SetOtherNornal, and language changes resize the chip text.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemCancel : MonoBehaviour
{
    public ItemSelect itemSelect;
    public ItemSelect bxSelect;
    public Image image;
    public RectTransform rectTransformChild;
    public RectTransform rectTransformChild2;
    public RectTransform rectTransformText;
    public int itemId;
    public Area area;
    public string showName;
    public TranslationText text1;
    public TranslationText text2;
    public GameObject cancelContent;
    public CanvasGroup cancelContentCanvas;
    public ItemAreaController itemAreaController;
    public RectTransform areaOther;
    private void OnEnable()
    {
        // Subscribed while enabled so a language switch re-measures the chip; paired with the
        // removal in OnDisable.
        LanguageManager.Ins.ReSetLanguage += FixTextSize;
    }

    public void init()
    {
        GameController.Instance.itemCancelDic.Add(itemId, this);
        // Only the first chip reveals the bar: it becomes clickable, fades to full alpha and
        // areaOther slides to (100, 0) over 0.33 s.
        if (GameController.Instance.itemCancelDic.Count == 1)
        {
            cancelContentCanvas.interactable = true;
            cancelContentCanvas.blocksRaycasts = true;
            DOTweenModuleUI.DOFade(cancelContentCanvas, 1, 0.33f);
            DOTweenModuleUI.DOAnchorPos(areaOther, new Vector2(100, 0), 0.33f);
            itemAreaController.hasCancelItem = true;
            itemAreaController.CheckChildArea();
        }
    }

    private void OnDisable()
    {
        // Both singletons are null-checked because OnDisable also runs during teardown, when they
        // may already be gone.
        if (LanguageManager.Ins != null)
        {
            LanguageManager.Ins.ReSetLanguage -= FixTextSize;
        }
        if (GameController.Instance != null)
        {
            GameController.Instance.itemCancelDic.Remove(itemId);
            // When the last chip leaves, the bar is reversed: input is turned off, alpha goes to 0
            // and areaOther moves back to (0, -98).
            if (GameController.Instance.itemCancelDic.Count == 0)
            {
                cancelContentCanvas.interactable = false;
                cancelContentCanvas.blocksRaycasts = false;
                DOTween.To(() => cancelContentCanvas.alpha, x => cancelContentCanvas.alpha = x, 0, 0.33f);
                DOTweenModuleUI.DOAnchorPos(areaOther, new Vector2(0, -98), 0.33f);
                itemAreaController.hasCancelItem = false;
                itemAreaController.CheckChildArea();
            }
        }
    }

    public void FixTextSize()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransformChild);
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransformChild2);
        // Width is both children's widths times the first child's x scale, plus 25, and height is
        // fixed at 28; for example, scale 1 with widths 40 and 60 gives 125 by 28.
        rectTransformText.sizeDelta = new Vector2(rectTransformChild.localScale.x * (rectTransformChild.rect.size.x + rectTransformChild2.rect.size.x) + 25, 28);

    }

    public void Click()
    {
        // Clicking the chip forwards to itemSelect when it is set, else to bxSelect, so the select
        // side handles deselection.
        if (itemSelect != null)
        {
            itemSelect.Click();
        }
        else if (bxSelect != null)
        {
            bxSelect.Click();
        }
    }

    public void SetOtherNornal(ItemSelect select)
    {
        // Resets whichever linked select is not the caller and restores its click sound; the chip
        // is then destroyed immediately, which runs OnDisable and removes it from itemCancelDic.
        if (itemSelect != select && itemSelect != null)
        {
            itemSelect.SetNormal();
            itemSelect.ClickAudio = true;
        }
        else if (bxSelect != select && bxSelect != null)
        {
            bxSelect.SetNormal();
            bxSelect.ClickAudio = true;
        }
        DestroyImmediate(gameObject);
    }
    public void SetOtherSelect(ItemSelect select)
    {
        // Looks up the counterpart in the dictionary of the opposite kind, then marks it selected
        // and points its itemCancel back to this chip so either side can later remove it.
        if (select.isBX == true && GameController.Instance.itemSelectObj.ContainsKey(itemId))
        {
            itemSelect = GameController.Instance.itemSelectObj[itemId];
        }
        else if (select.isBX == false && GameController.Instance.bxSelectObj.ContainsKey(itemId))
        {
            bxSelect = GameController.Instance.bxSelectObj[itemId];
        }
        if (itemSelect != select && itemSelect != null)
        {
            itemSelect.SetSelect();
            itemSelect.itemCancel = this;
        }
        else if (bxSelect != select && bxSelect != null)
        {
            bxSelect.SetSelect();
            bxSelect.itemCancel = this;
        }
    }
}
