/*
 * Runs a loading overlay built from three canvas groups. Close fades all three out over one second
 * and then stops the main group from blocking input. ReStartUpdate resets progress, fades them
 * back in over half a second and runs its callback once the main group is visible. The isClose
 * flag lets each of these run only from the opposite state. LoadingComplete updates the text,
 * notifies GitFunction, any registered callback and AudioManager, and hands its slider and text to
 * DownloadJson.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;


public class JumpScene : MonoBehaviour
{
    private static JumpScene instance;
    public CanvasGroup canvasGroup, canvasGroup2, canvasGroup3;
    public Slider slider;
    public TranslationText text;
    public Action LoadingCompleteCallBack;
    bool isClose;
    public static JumpScene Instance
    {
        get
        {
            // When used before any instance has awoken, this creates a bare JumpScene whose canvas
            // groups, slider and text are unassigned.
            if (instance == null)
            {//判断是否为空，为空执行如下

                GameObject obj = new GameObject("JumpScene");
                instance = obj.AddComponent<JumpScene>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Closes the overlay after 20 seconds even if loading has not finished; a later Close call
        // then does nothing.
        Invoke("Close", 20f);
    }

    public void ReStartUpdate(Action callback = null)
    {
        if (isClose)
        {
            isClose = false;
            canvasGroup.blocksRaycasts = canvasGroup.interactable = true;
            slider.value = 0f;
            text.key = "正在进行数据更新…";
            text.ReSetText();
            canvasGroup2.DOFade(1f, 0.5f);
            canvasGroup3.DOFade(1f, 0.5f);
            canvasGroup.DOFade(1f, 0.5f).OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });
        }

    }

    public void LoadingComplete()
    {
        text.key = "正在进入场景…";
        text.ReSetText();
        Debug.Log("LoadingComplete");
        GitFunction.Instance.LoadingComplete();
        if (LoadingCompleteCallBack != null)
            LoadingCompleteCallBack();
        AudioManager.Instance.EnableSound();

        DownloadJson.Instance.text = text;
        DownloadJson.Instance.slider = slider;
    }

    public void Close()
    {
        if (!isClose)
        {
            isClose = true;
            canvasGroup2.DOFade(0f, 1f);
            canvasGroup3.DOFade(0f, 1f);
            canvasGroup.DOFade(0f, 1f).onComplete = delegate
            {
                canvasGroup.blocksRaycasts = canvasGroup.interactable = false;
            };
        }
    }

}
