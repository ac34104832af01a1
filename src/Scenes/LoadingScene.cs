/*
 * The "Loading" scene: the data download screen. InitDownLoad hands its slider and text to
 * DownloadJson and starts the download, which ends by loading "YSDT".
 */
using UnityEngine;
using UnityEngine.UI;

public static class LoadingScene
{
    public static void Build()
    {
        SceneKit.EventSystem();
        Canvas canvas = SceneKit.Canvas("Canvas");
        SceneKit.Image("Background", canvas.transform, "loading_bg");
        TimeHide banner = SceneKit.Image("限时背景", canvas.transform, "loading_event_bg").gameObject.AddComponent<TimeHide>();
        banner.image = banner.GetComponent<Image>();
        InitDownLoad init = canvas.gameObject.AddComponent<InitDownLoad>();
        init.slider = SceneKit.Slider("Slider", canvas.transform);
        init.text = SceneKit.Text("Text", canvas.transform, "正在检查数据更新…", true).GetComponent<TranslationText>();
    }
}
