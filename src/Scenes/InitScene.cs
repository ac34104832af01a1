/*
 * The "Init" scene: the resource check screen. Updater checks the resources and reports to
 * UpdateScreen; on completion it loads "Loading".
 */
using libx;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build lays out the scene in code: a root Updater object, and an UpdateScreen on the canvas whose
/// fields receive the progress widgets created below.
/// </summary>
public static class InitScene
{
    public static void Build()
    {
        SceneKit.EventSystem();
        SceneKit.Obj("Updater").AddComponent<Updater>();
        Canvas canvas = SceneKit.Canvas("Canvas");
        Image background = SceneKit.Image("Background", canvas.transform, "init_bg");
        // The background is sized to the CanvasScaler's reference resolution; GetComponent returns
        // null unless SceneKit.Canvas put a scaler on the canvas.
        background.rectTransform.sizeDelta = canvas.GetComponent<CanvasScaler>().referenceResolution;
        background.gameObject.AddComponent<BackgroundAdapter>();
        GameObject safeArea = SceneKit.Stretch("SafeArea", canvas.transform);
        safeArea.AddComponent<NorchSafe>();
        ScrollRect notice = SceneKit.UI("公告", safeArea.transform).AddComponent<ScrollRect>();
        // The notice ScrollRect is its own viewport, with a 100×300 Text as content; ScrollContent
        // receives that ScrollRect and a speed of 50 through SceneKit.Field.
        notice.viewport = (RectTransform)notice.transform;
        notice.content = SceneKit.Text("Content", notice.transform).rectTransform;
        notice.content.sizeDelta = new Vector2(100, 300);
        ScrollContent autoScroll = notice.gameObject.AddComponent<ScrollContent>();
        SceneKit.Field(autoScroll, "scroll", notice);
        SceneKit.Field(autoScroll, "speed", 50f);
        UpdateScreen screen = canvas.gameObject.AddComponent<UpdateScreen>();
        screen.progressBar = SceneKit.Slider("ProgressBar", canvas.transform);
        screen.progressBar.gameObject.AddComponent<Animator>();
        screen.progressText = SceneKit.UI("ProgressText", canvas.transform).AddComponent<TextMeshProUGUI>();
        screen.progressTextSpeed = SceneKit.UI("ProgressTextSpeed", canvas.transform).AddComponent<TextMeshProUGUI>();
        screen.progressTextPersent = SceneKit.UI("ProgressTextPersent", canvas.transform).AddComponent<TextMeshProUGUI>();
        screen.version = SceneKit.UI("Version", canvas.transform).AddComponent<TextMeshProUGUI>();
        screen.StartAnim = SceneKit.UI("StartAnim", canvas.transform, false).AddComponent<Animator>();
        // buttonStart is a child of StartAnim, so it is moved, shown and hidden with that object.
        screen.buttonStart = SceneKit.Button("ButtonStart", screen.StartAnim.transform);
    }
}
