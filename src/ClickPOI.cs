/*
 * Handles clicks on map POIs and on empty map space, and keeps at most one POI selected through
 * lastPOI. Each call to Click either deselects or selects. It deselects on cancel, on a repeat
 * click on the selected POI, or on a repeat click at an empty-space marker's spot. To select, it
 * closes any open popup, spawns a click-marker prefab and, for most POIs, opens a popup filled
 * from MonoController's id_poi data. Selecting multiplies the POI's FixSize or FixSizeStatic
 * sizeDelta by 1.2 and calls ReUpdate, and every deselect path divides by 1.2 again. State shared
 * across calls lives in clickEffect, isClicked, popup and lastPOI.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using JEngine.Core;
using UnityEngine;
using UnityEngine.Analytics;

public class ClickPOI : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; Awake overwrites it with whichever ClickPOI wakes, including one
    /// added by the Instance getter.
    /// </summary>
    private static ClickPOI instance;

    /// <summary>
    /// Marker for the current click, or null; parented to the POI when one was clicked, destroyed
    /// on deselect.
    /// </summary>
    private GameObject clickEffect;
    private bool isClicked;
    /// <summary>
    /// When true, Click drops plain selects so a drag is not taken as a click; cancel or force
    /// still go through.
    /// </summary>
    public bool isDraged;
    public bool lockClick;

    /// <summary>
    /// The POI currently carrying the 1.2 sizeDelta enlargement, or null.
    /// </summary>
    public POIObj lastPOI;
    /// <summary>
    /// The open popup, if any; only created for non-static POIs or static ones flagged
    /// isStaticPopup.
    /// </summary>
    public GameObject popup;

    public AudioClip audioClipClick;
    public AudioClip audioClipClickNull;
    public AudioClip audioClipUnClick;

    public string imageUrlPre = "https://poimap.example/comment_png/";
    public string imageUrlPex = ".jpg";

    /// <summary>
    /// Lazy singleton: if no ClickPOI exists yet, creates a GameObject and adds one, whose Awake
    /// also assigns instance.
    /// </summary>
    public static ClickPOI Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("ClickPOI");
                instance = go.AddComponent<ClickPOI>();
            }

            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public void Click(POIObj poi = null, bool cancel = false, bool force = false, Action hideCallBack = null)
    {
        // The analytics event below is sent only for clicks that pass this check.
        if (!force && isDraged && !cancel) return;
        
        if (poi != null)
        {            
            AnalyticsEvent.Custom("POI_Click", new Dictionary<string, object>
            {
                {"poi_id", poi.poiId},
                {"click_mode", "leftClick"}
            });
        }
            
        // Unity's == treats a destroyed object as null, so a marker destroyed outside Click also
        // resets isClicked.
        if (clickEffect == null) isClicked = false;

        // Deselect branch. The position test matches only when the mouse has not moved since an
        // empty-space marker was placed at its world point, so a second click there clears it;
        // clicking the selected POI again does the same.
        if (isClicked)
            if (cancel || clickEffect.transform.position == Camera.main.ScreenToWorldPoint(Input.mousePosition) ||
                lastPOI && poi && lastPOI == poi)
            {
                // The catch still clears popup if hiding throws, for example when the popup has no
                // PopupShowHide, so no stale reference remains.
                try
                {
                    if (popup != null)
                    {
                        popup.transform.localScale *= 1.2f;
                        popup.GetComponent<PopupShowHide>().ShowHide(false);
                        popup = null;
                    }
                }
                catch
                {
                    popup = null;
                }

                // Undo the 1.2 enlargement from select; static POIs keep it in FixSizeStatic,
                // others in fixSize, and non-static ones also get OnMouseExit to drop hover state.
                if (lastPOI != null && lastPOI.isStatic)
                {
                    lastPOI.GetComponent<FixSizeStatic>().sizeDelta /= 1.2f;
                    lastPOI.GetComponent<FixSizeStatic>().ReUpdate();
                    lastPOI.isClicked = false;
                    lastPOI = null;
                }
                else if (lastPOI != null)
                {
                    lastPOI.fixSize.sizeDelta /= 1.2f;
                    lastPOI.fixSize.ReUpdate();
                    lastPOI.isClicked = false;
                    lastPOI.GetComponent<SpriteClick>().OnMouseExit();
                    lastPOI = null;
                }

                DestroyImmediate(clickEffect);
                AudioManager.Instance.audioSource.PlayOneShot(audioClipUnClick);
                clickEffect = null;
                isClicked = false;

                return;
            }

        // Select branch. With cancel true and nothing selected, Click does nothing beyond the
        // analytics event.
        if (!cancel)
        {
            try
            {
                if (popup != null)
                {
                    popup.transform.localScale *= 1.2f;
                    popup.GetComponent<PopupShowHide>().ShowHide(false);
                    popup = null;
                }
            }
            catch
            {
                popup = null;
            }

            // A marker from the previous selection is replaced, not kept.
            if (isClicked)
            {
                DestroyImmediate(clickEffect);
                AudioManager.Instance.audioSource.PlayOneShot(audioClipUnClick);
                clickEffect = null;
            }

            // Set before branching; the empty-space path clears it again when that click only
            // deselects.
            isClicked = true;

            if (poi != null)
            {
                if (!poi.isStatic || poi.isStaticPopup)
                {
                    // The marker sits at the POI position raised by the collider's y offset in
                    // world units, e.g. offset.y 10 with localScale.y 0.5 gives +5.
                    clickEffect = Instantiate(JResource.LoadRes<GameObject>("ClickedPOI.prefab"),
                        new Vector3(poi.transform.position.x, poi.transform.position.y +
                                                              poi.GetComponent<BoxCollider2D>().offset.y *
                                                              poi.transform.localScale.y, 0), Quaternion.identity,
                        poi.transform);
                    // Disabling it right after Instantiate keeps FixClick.Start from running, and
                    // its OnEnable skipped subscribing because mainCamera was still null, so the
                    // marker just scales with its POI parent.
                    clickEffect.GetComponent<FixClick>().enabled = false;
                    if (poi.GetComponent<BoxCollider2D>().offset.y != 0)
                        clickEffect.transform.Find("Center").gameObject.SetActive(false);

                    popup = Instantiate(JResource.LoadRes<GameObject>("弹窗.prefab"), poi.transform, false);
                    var popupShowHide = popup.GetComponent<PopupShowHide>();
                    if (!poi.isStatic)
                    {
                        // Divides by the POI's sizeDelta times 1.2, the value sizeDelta is set to
                        // a few lines below; e.g. sizeDelta 1 leaves the popup at 1/1.2 of its
                        // prefab scale.
                        popup.transform.localScale /= poi.fixSize.sizeDelta * 1.2f;
                    }
                    else
                    {
                        popup.transform.localScale /= poi.GetComponent<FixSizeStatic>().sizeDelta * 1.2f;
                    }

                    popupShowHide.pOIObj = poi;
                    // Title, content and picture are read from MonoController's id_poi entry keyed
                    // by poiId.
                    popupShowHide.titleText.text = MonoController.Instance.id_poi[poi.poiId]["markerTitle"].ToString();
                    popupShowHide.contentText.text = MonoController.Instance.id_poi[poi.poiId]["content"].ToString();
                    popupShowHide.idText.text = poi.poiId.ToString();
                    popupShowHide.hideCallBack += hideCallBack;
                    // The coroutine runs on the popup's own component, so it ends when the popup
                    // object is destroyed.
                    popupShowHide.StartCoroutine(
                        popupShowHide.GetImage(
                            MonoController.Instance.id_poi[poi.poiId]["picture"].ToString()));
                    popupShowHide.ImageShowHide(false);
                    if (!poi.isStatic)
                    {
                        // Non-static POIs size the marker and place the popup by style; static
                        // ones put the popup at half the collider's height in local y.
                        if (poi.style == 0)
                        {
                            clickEffect.transform.localScale = new Vector3(0.825f, 0.825f, 1);
                            popupShowHide.popupTransform.localPosition = new Vector3(0, 52, 0);
                        }
                        else
                        {
                            clickEffect.transform.localScale = new Vector3(0.6f, 0.6f, 1);
                            popupShowHide.popupTransform.localPosition = new Vector3(0, 17, 0);
                        }
                    }
                    else
                    {
                        popupShowHide.popupTransform.localPosition = new Vector3(0,
                            poi.GetComponent<BoxCollider2D>().size.y / 2, 0);
                    }

                    if (poi.isSelected)
                        popupShowHide.ButtonSelect(true, 0);
                }
                else
                {
                    // Static POIs without isStaticPopup get only the marker, no popup.
                    clickEffect = Instantiate(JResource.LoadRes<GameObject>("ClickedPOI.prefab"),
                        new Vector3(poi.transform.position.x, poi.transform.position.y +
                                                              poi.GetComponent<BoxCollider2D>().offset.y *
                                                              poi.transform.localScale.y, 0), Quaternion.identity,
                        poi.transform);
                    clickEffect.GetComponent<FixClick>().enabled = false;
                }

                // Read before lastPOI changes; it sets the marker size below.
                var size = poi.Outside.size;
                // Shrink the previous selection before enlarging the new one; if the same POI
                // arrives here after its marker was destroyed elsewhere, the /1.2 and *1.2 cancel
                // out.
                if (lastPOI != null)
                {
                    if (lastPOI.isStatic)
                    {
                        lastPOI.GetComponent<FixSizeStatic>().sizeDelta /= 1.2f;
                        lastPOI.GetComponent<FixSizeStatic>().ReUpdate();
                        lastPOI.isClicked = false;
                    }
                    else
                    {
                        lastPOI.fixSize.sizeDelta /= 1.2f;
                        lastPOI.fixSize.ReUpdate();
                        lastPOI.isClicked = false;
                        lastPOI.GetComponent<SpriteClick>().OnMouseExit();
                    }
                }

                lastPOI = poi;
                if (lastPOI.isStatic)
                {
                    lastPOI.GetComponent<FixSizeStatic>().sizeDelta *= 1.2f;
                    lastPOI.GetComponent<FixSizeStatic>().ReUpdate();
                    lastPOI.isClicked = true;
                }
                else
                {
                    lastPOI.fixSize.sizeDelta *= 1.2f;
                    lastPOI.fixSize.ReUpdate();
                    lastPOI.isClicked = true;
                }
                
                // Small POIs get a larger ring relative to their size: Outside size (20, 30) gives
                // max 30, under 35, so 58.5 square if non-static or 48 if static; (50, 40) gives
                // 65 square.
                var max = (Mathf.Max(size.y, size.x));
                if (max < 35)
                {
                    if (lastPOI.isStatic)
                    {
                        clickEffect.GetComponentInChildren<SpriteRenderer>().size = new Vector2((max), (max)) * 1.6f;
                    }
                    else
                    {
                        clickEffect.GetComponentInChildren<SpriteRenderer>().size = new Vector2((max), (max)) * 1.95f;
                    }
                }
                else
                {
                    clickEffect.GetComponentInChildren<SpriteRenderer>().size = new Vector2((max), (max)) * 1.3f;
                }

                clickEffect.GetComponent<Animator>().SetTrigger("Click");
                AudioManager.Instance.audioSource.PlayOneShot(audioClipClick);
            }
            else
            {
                // Empty-space click: the marker is created unparented at the prefab's default
                // position.
                clickEffect = Instantiate(JResource.LoadRes<GameObject>("ClickedPOI.prefab"));
                // If a POI was selected, this click only deselects it, destroying the marker just
                // made and clearing isClicked.
                if (lastPOI != null)
                {
                    if (lastPOI.isStatic)
                    {
                        lastPOI.GetComponent<FixSizeStatic>().sizeDelta /= 1.2f;
                        lastPOI.GetComponent<FixSizeStatic>().ReUpdate();
                        lastPOI.isClicked = false;
                    }
                    else
                    {
                        lastPOI.fixSize.sizeDelta /= 1.2f;
                        lastPOI.fixSize.ReUpdate();
                        lastPOI.isClicked = false;
                        lastPOI.GetComponent<SpriteClick>().OnMouseExit();
                    }

                    lastPOI = null;
                    DestroyImmediate(clickEffect);
                    AudioManager.Instance.audioSource.PlayOneShot(audioClipUnClick);
                    clickEffect = null;
                    isClicked = false;
                }
                else
                {
                    // Otherwise the marker stays at the mouse's world point with an 80 by 80
                    // sprite; isClicked stays true, so the next click replaces it or, at the same
                    // point, removes it.
                    clickEffect.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    clickEffect.GetComponentInChildren<SpriteRenderer>().size = new Vector2(80, 80);
                    clickEffect.GetComponent<Animator>().SetTrigger("Click");
                    AudioManager.Instance.audioSource.PlayOneShot(audioClipClickNull, 0.3f);
                }
            }
        }
    }
}
