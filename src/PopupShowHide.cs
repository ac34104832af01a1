/*
 * Runs one world-space POI popup: Start fades it in and links the POI's cooldown to a progress bar
 * and countdown text, and ShowHide(false) fades it out and destroys it when the fade ends.
 * GetImage fills and expands the image panel. The selection-button handlers update
 * GameController's selected-id list and, once the current time arrives, the time map, PlayerPref
 * entries and saved JSON. Every DOTween animation is tied to a target so OnDestroy can kill them
 * all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PopupShowHide : MonoBehaviour
{
    public Text titleText;
    public Text idText;
    public Text contentText;
    public CanvasGroup canvasGroup;

    public RectTransform popupTransform;
    public RectTransform popupTextTransform;
    public RectTransform popupTextBar;
    public Image popupTextBarImage;
    public Button popupTextBarButton;
    public CanvasGroup buttonNormal;
    public CanvasGroup buttonSelected;
    public RectTransform buttonNormalTransform;
    public RectTransform buttonSelectedTransform;
    public Image image;



    /// <summary>
    /// Must be set before Start, which reads its coolDown and hands it coolDownAction.
    /// </summary>
    public POIObj pOIObj;

    private bool isImageShow;
    /// <summary>
    /// Mirrors the selection button's look; ButtonSelect animates only when the value changes,
    /// while the two switch methods flip it on every call.
    /// </summary>
    private bool isButtonSelected;

    /// <summary>
    /// Holds ShowHide's last state; CloseThis acts only while it is true.
    /// </summary>
    private bool Lock;

    // 音频
    public AudioClip audioClipOn;
    public AudioClip audioClipOff;

    //倒计时
    // 进度条
    public Scrollbar scrollbar;
    public CanvasGroup scrollbarCanvasGroup;

    public Text coolDownText;

    //按钮
    public GameObject mediaButton;
    public Sprite onlyMediaImg;
    // ======================================
    public Action hideCallBack;
    public RectTransform popupContent;
    void Start()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        canvasGroup.alpha = 0;
        // Scrollbar.size clamps to 0–1, so a coolDown of -1 gives an empty bar, which the branch
        // below also hides.
        scrollbar.size = pOIObj.coolDown;
        // The POI pushes later progress values through coolDown; OnDestroy clears this link again.
        pOIObj.coolDownAction = coolDown;
        RefreshCDText();
        if (pOIObj.coolDown == -1)
        {
            scrollbarCanvasGroup.alpha = 0;
        }
        else
        {
            scrollbarCanvasGroup.alpha = 1;
        }
        ShowHide(true);
    }

    private void OnEnable()
    {
        // Language changes re-render the countdown text; OnDisable unsubscribes, guarding against
        // Ins being null.
        LanguageManager.Ins.ReSetLanguage += RefreshCDText;
    }

    private void OnDisable()
    {
        hideCallBack?.Invoke();
        if (LanguageManager.Ins != null)
        {
            LanguageManager.Ins.ReSetLanguage -= RefreshCDText;
        }
    }

    private void OnDestroy()
    {
        //Kill掉动画 防止回收池问题
        popupTransform.DOKill();
        popupTextBar.DOKill();
        buttonNormalTransform.DOKill();
        buttonSelectedTransform.DOKill();
        popupTextBarImage.DOKill();
        scrollbarCanvasGroup.DOKill();
        buttonNormal.DOKill();
        buttonSelected.DOKill();
        scrollbar.DOKill();
        canvasGroup.DOKill();
        this.DOKill();
        StopAllCoroutines();
        pOIObj.coolDownAction = null;
        // Releases ClickPOI's click lock and passes true to the camera controller's SetCanDo2.
        SetCanDo(false);
    }

    /// <summary>
    /// Three cases: no time left, under a minute, or a composed string where days, hours and
    /// minutes appear only when non-zero and seconds are dropped, so 1 d 0 h 30 min 45 s shows only
    /// the day and minute parts. At least a minute remains in that last case, so at least one part
    /// is always present.
    /// </summary>
    public void RefreshCDText()
    {
        if (pOIObj.coolDownTimeSpan.TotalMilliseconds<=0)
        {
            coolDownText.text = CommonTools.SetTranslation("已刷新");
        }
        else if (pOIObj.coolDownTimeSpan.TotalMinutes<1)
        {
            coolDownText.text = CommonTools.SetTranslation("即将刷新");
        }
        else
        {
            string days = (pOIObj.coolDownTimeSpan.Days!=0)?(pOIObj.coolDownTimeSpan.Days + CommonTools.SetTranslation("天")):("");
            string hours = (pOIObj.coolDownTimeSpan.Hours!=0)?(pOIObj.coolDownTimeSpan.Hours + CommonTools.SetTranslation("小时")):("");
            string minutes = (pOIObj.coolDownTimeSpan.Minutes!=0)?(pOIObj.coolDownTimeSpan.Minutes + CommonTools.SetTranslation("分钟")):("");
            coolDownText.text = CommonTools.SetTranslation("{0}后刷新",days+hours+minutes);
        }
    }
    /// <summary>
    /// timeSpan becomes the bar size, tweened over 0.33 s. With coolDown -1 the button turns
    /// unselected and the bar fades out; otherwise the button turns selected and the bar fades in.
    /// </summary>
    public void coolDown(float timeSpan)
    {
        //剩余时间倒数的动画滚动条
        DOTween.To(() => scrollbar.size,x => scrollbar.size = x, timeSpan,0.33f).SetTarget(scrollbar);
        RefreshCDText();
        if (pOIObj.coolDown==-1)
        {
            ButtonSelect(false,0.33f);
            scrollbarCanvasGroup.DOFade(0,0.33f);
        }
        else
        {
            ButtonSelect(true,0.33f);
            scrollbarCanvasGroup.DOFade(1,0.33f);
        }

    }

    public void PlayAudioOnce(AudioClip audioClip)
    {
        if(!ClickPOI.Instance.isDraged)
            AudioManager.Instance.PlayAudioOnce(audioClip);
    }

    /// <summary>
    /// Every ".png" in the URL becomes ".jpg". After the download it acts only if the popup is
    /// still active: a texture expands the panel, enables and tints the bar button and shows a
    /// centred-pivot sprite of the whole texture, with the media button shown only when a video
    /// path exists. If the try throws, a video path expands the panel with onlyMediaImg, otherwise
    /// the panel collapses. A null texture without an exception changes nothing.
    /// </summary>
    public IEnumerator GetImage(string url)
    {
        url = url.Replace(".png", ".jpg");
        using UnityWebRequest uwr = new UnityWebRequest( url );
        DownloadHandlerTexture textureHandler = new DownloadHandlerTexture(true);
        uwr.downloadHandler = textureHandler;
        yield return uwr.SendWebRequest();
        //获取贴图
        
        if (isActiveAndEnabled)
        {
            try
            {
                if (textureHandler.texture)
                {
                    ImageShowHide(true);
                    popupTextBarButton.interactable = true;
                    popupTextBarImage.DOColor(new Color(0.1647059f, 0.1960784f, 0.3764706f, 1)
                    , 0.33f);
                    Texture2D texture2d = textureHandler.texture;
                    //贴图转图片
                    Sprite sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
                    image.sprite = sprite;
                    mediaButton.SetActive(pOIObj.videoPath != "");
                }
            }
            catch
            {
                if (pOIObj.videoPath != "")
                {
                    ImageShowHide(true);
                    popupTextBarButton.interactable = true;
                    popupTextBarImage.DOColor(new Color(0.1647059f, 0.1960784f, 0.3764706f, 1)
                    , 0.33f);
                    image.sprite = onlyMediaImg;
                    mediaButton.SetActive(true);
                }
                else
                {
                    ImageShowHide(false);
                    mediaButton.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Runs when ShowHide's fade ends; only a false state destroys, so hiding ends in destruction.
    /// </summary>
    public void isDestory(bool a)
    {
        if(!a)Destroy(gameObject);
    }
    /// <summary>
    /// On hide the POI's size multiplier tweens back to 1 over 0.1 s with ReUpdate on each step,
    /// through FixSizeStatic for static POIs and fixSize otherwise; then the canvas fades over 0.33
    /// s.
    /// </summary>
    public void ShowHide(bool state)
    {
        Debug.Log(state);
        Lock = state;

        if (!state && pOIObj.isStatic)
        {
            FixSizeStatic pOIObjFixSizeStatic = pOIObj.GetComponent<FixSizeStatic>();
            DOTween.To(
                () => pOIObjFixSizeStatic.sizeDeltaMulti,
                x =>
                {
                    pOIObjFixSizeStatic.sizeDeltaMulti = x;
                },
                1,
                0.1f
            ).OnUpdate(
                () =>
                {
                    pOIObjFixSizeStatic.ReUpdate();
                })
                .SetTarget(pOIObjFixSizeStatic); ;
        }
        else if (!state)
        {
            DOTween.To(
                () => pOIObj.fixSize.sizeDeltaMulti,
                x =>
                {
                    pOIObj.fixSize.sizeDeltaMulti = x;
                },
                1,
                0.1f
            ).OnUpdate(
                () =>
                {
                    pOIObj.fixSize.ReUpdate();
                })
                .SetTarget(pOIObj.fixSize);
        }
        
        canvasGroup.DOFade((state) ? 1 : 0, 0.33f).onComplete = delegate() {
            isDestory(state);
        };
        // Input switches immediately rather than after the fade, so a fading-out popup takes no
        // clicks.
        canvasGroup.interactable = state;
        canvasGroup.blocksRaycasts = state;
    }

    public void Hide()
    {
        ClickPOI.Instance.Click(pOIObj, false,false);
    }

    /// <summary>
    /// Skipped when inactive. Height is the text height times its vertical scale plus a fixed
    /// extra, larger when expanded: text 200 high at scale 1 gives 714.69 expanded or 392.84
    /// collapsed, while the width stays 353.
    /// </summary>
    public void ImageShowHide(bool state)
    {
        if (isActiveAndEnabled)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(popupContent);
            isImageShow = state;
            if (isImageShow)
            {
                popupTransform.DOSizeDelta(new Vector2(353, popupTextTransform.sizeDelta.y * popupTextTransform.localScale.y + 514.69f), 0.33f);
                popupTextBar.DORotate(Vector3.forward * 180, 0.33f);
            }
            else
            {
                popupTransform.DOSizeDelta(new Vector2(353, popupTextTransform.sizeDelta.y * popupTextTransform.localScale.y + 192.84f), 0.33f);
                popupTextBar.DORotate(Vector3.zero, 0.33f);
            }
        }
    }
    /// <summary>
    /// Like ImageShowHide, but it flips the current state, plays a clip, skips the layout rebuild
    /// and the active check, and ignores clicks that end a drag.
    /// </summary>
    public void ImageShowHideSwitch()
    {
        if(!ClickPOI.Instance.isDraged){
            if (!isImageShow)
            {
                isImageShow = true;
                AudioManager.Instance.audioSource.PlayOneShot(audioClipOn);

                popupTransform.DOSizeDelta(new Vector2(353, popupTextTransform.sizeDelta.y * popupTextTransform.localScale.y + 514.69f), 0.33f);
                popupTextBar.DORotate(Vector3.forward * 180, 0.33f);
            }
            else
            {
                isImageShow = false;
                AudioManager.Instance.audioSource.PlayOneShot(audioClipOff);

                popupTransform.DOSizeDelta(new Vector2(353, popupTextTransform.sizeDelta.y * popupTextTransform.localScale.y + 192.84f), 0.33f);
                popupTextBar.DORotate(Vector3.zero, 0.33f);
            }

        }
    }

    /// <summary>
    /// A no-op when already in the requested state, so coolDown's repeated calls don't restart the
    /// tweens; a time of 0 jumps straight to the end state.
    /// </summary>
    public void ButtonSelect(bool state, float time = 0)
    {
        if(isButtonSelected != state)
        {
            isButtonSelected = state;

            buttonNormal.DOFade((state) ? 0 : 1, time);
            buttonSelected.DOFade((state) ? 1 : 0, time);
            buttonNormalTransform.DOPivotX((state) ? 0 : 1, time);
            buttonSelectedTransform.DOPivotX((state) ? 0 : 1, time);
        }
    }

    /// <summary>
    /// Runs at the end of the switch methods' button tween.
    /// </summary>
    public void CloseThis(){
        if (Lock)
        {
            ClickPOI.Instance.Click(pOIObj,true,false);
            SetCanDo(false);
        }
    }

    /// <summary>
    /// Ignored during a drag. The id string joins or leaves itemSelected behind a Contains check,
    /// so it is never listed twice; RecordSelectTime reads isButtonSelected when the time callback
    /// fires, not at the click.
    /// </summary>
    public void ButtonSelectSwitch()
    {
        if(!ClickPOI.Instance.isDraged){
            isButtonSelected = !isButtonSelected;

            buttonNormal.DOFade((isButtonSelected) ? 0 : 1, 0.33f);
            buttonSelected.DOFade((isButtonSelected) ? 1 : 0, 0.33f);
            buttonNormalTransform.DOPivotX((isButtonSelected) ? 0 : 1, 0.33f);
            buttonSelectedTransform.DOPivotX((isButtonSelected) ? 0 : 1, 0.33f).onComplete = CloseThis;
            if(isButtonSelected)
            {
                if(!GameController.Instance.itemSelected.Contains(pOIObj.poiId.ToString())){
                    GameController.Instance.itemSelected.Add(pOIObj.poiId.ToString());
                }
                AudioManager.Instance.audioSource.PlayOneShot(audioClipOn);

            }else{

                if (GameController.Instance.itemSelected.Contains(pOIObj.poiId.ToString()))
                {
                    GameController.Instance.itemSelected.Remove(pOIObj.poiId.ToString());
                }
                AudioManager.Instance.audioSource.PlayOneShot(audioClipOff);
            }
            pOIObj.SetSelect(isButtonSelected);

            GitFunction.Instance.GetCurrentTime((res) => {
                RecordSelectTime(res);
            });

            
        }
    }

    /// <summary>
    /// Changes only the button look and sound; RightSelectObjects calls it and updates the
    /// selection data itself.
    /// </summary>
    public void ButtonSelectOnlySwitch()
    {
        if(!ClickPOI.Instance.isDraged){
            isButtonSelected = !isButtonSelected;

            buttonNormal.DOFade((isButtonSelected) ? 0 : 1, 0.33f);
            buttonSelected.DOFade((isButtonSelected) ? 1 : 0, 0.33f);
            buttonNormalTransform.DOPivotX((isButtonSelected) ? 0 : 1, 0.33f);
            buttonSelectedTransform.DOPivotX((isButtonSelected) ? 0 : 1, 0.33f).onComplete = CloseThis;
            AudioManager.Instance.audioSource.PlayOneShot((isButtonSelected) ? audioClipOn : audioClipOff);
        }
    }

    /// <summary>
    /// The two flags always get opposite values.
    /// </summary>
    public void SetCanDo(bool b){
        Debug.Log("防止穿透:" + b);
        //防止穿透
        ClickPOI.Instance.lockClick = b;
        cameraController.Instance.SetCanDo2(!b);
    }

    /// <summary>
    /// Does nothing when the video path is empty.
    /// </summary>
    public void PlayMedia(){
        if(pOIObj.videoPath != ""){
            Utils.DoubleTips("将打开浏览器访问，确认吗？",() => {Application.OpenURL(pOIObj.videoPath);});
        }
    }

    /// <summary>
    /// The target is the current multiplier plus twice the wheel delta, clamped to 1–2: 1.5 with a
    /// delta of 0.1 gives 1.7, and 1.8 with 0.4 gives 2. Non-static POIs use fixSize and return
    /// early; static ones use FixSizeStatic.
    /// </summary>
    public void scroll(){
        
        Debug.Log(Input.GetAxis("Mouse ScrollWheel"));
        if (!pOIObj.isStatic)
        {
            //缩放至1-2
            DOTween.To(
                () => pOIObj.fixSize.sizeDeltaMulti,
                x =>
                {
                    pOIObj.fixSize.sizeDeltaMulti = x;
                },
                Mathf.Clamp(pOIObj.fixSize.sizeDeltaMulti + Input.GetAxis("Mouse ScrollWheel")*2,1,2),
                0.1f
            ).OnUpdate(
                () =>
                {
                    pOIObj.fixSize.ReUpdate();
                })
                .SetTarget(pOIObj.fixSize);
            return;
        }
        FixSizeStatic pOIObjFixSizeStatic = pOIObj.GetComponent<FixSizeStatic>();
        //缩放至1-2
        DOTween.To(
            () => pOIObjFixSizeStatic.sizeDeltaMulti,
            x =>
            {
                pOIObjFixSizeStatic.sizeDeltaMulti = x;
            },
            Mathf.Clamp(pOIObjFixSizeStatic.sizeDeltaMulti + Input.GetAxis("Mouse ScrollWheel")*2,1,2),
            0.1f
        ).OnUpdate(
            () =>
            {
                pOIObjFixSizeStatic.ReUpdate();
            })
            .SetTarget(pOIObjFixSizeStatic);
    }

    /// <summary>
    /// When selected, res is stored for the id unless RefreshTime is 0 or -2; when deselected, the
    /// id's entry is removed. CurrentTime is written here and CurrentDate inside the web-time
    /// callback, then the POI runs CheckSelect and the JSON is saved.
    /// </summary>
    void RecordSelectTime(string res){
        if(isButtonSelected)
        {
            if(pOIObj.RefreshTime != 0 && pOIObj.RefreshTime!= -2){
                if(!GameController.Instance.itemTime.ContainsKey(pOIObj.poiId.ToString())){
                    GameController.Instance.itemTime.Add(pOIObj.poiId.ToString(),res);
                }else{
                    GameController.Instance.itemTime[pOIObj.poiId.ToString()] = res;
                }
            }

        }else{

            if (GameController.Instance.itemTime.ContainsKey(pOIObj.poiId.ToString()))
            {
                GameController.Instance.itemTime.Remove(pOIObj.poiId.ToString());
            }
        }
        //勾选时，记录时间
        //先获取当前网络时间再记录
        GitFunction.Instance.GetCurrentWebTime((res2)=>{
            //存储当前时间
            PlayerPref.SetString("CurrentDate",res2);
        });

        PlayerPref.SetString("CurrentTime", res);
        pOIObj.CheckSelect();

        GameController.Instance.SaveJson();
        
        
    }
    
}
