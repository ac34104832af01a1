/*
 * The "YSDT" scene, continued: the area picker, the settings switches, the account button, the
 * drawing panel, the auto-tracking panel, the save manager, the small overlays and the loading
 * overlay (JumpScene).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class YSDTScene
{
    /// <summary>The area names the code shows (ItemSelect's area switch), in the order of Area.</summary>
    static readonly string[] AreaNames = { "蒙德", "璃月", "退潮群岛", "涨潮群岛", "稻妻", "稻妻2", "鹤观", "渊下宫", "三界路飨祭", "层岩巨渊", "地下矿区", "金苹果群岛", "龙脊雪山", "雨林", "沙漠", "千壑沙地", "苍漠囿土", "琉形蜃境" };

    /// <summary>
    /// Groups every Area into AreaList entries and adds one button per area. The four areas in maps
    /// each get their own list, mapped to their own Map. All the others go into the first list and
    /// map to 提瓦特大陆. For example, YXG gets a list {YXG → 渊下宫}, while MD is added to the first list.
    /// </summary>
    static ItemAreaController AreaPicker(Transform canvas)
    {
        ItemAreaController areas = SceneKit.UI("地区", canvas).AddComponent<ItemAreaController>();
        areas.area = Area.MD;
        areas.map = Map.提瓦特大陆;
        areas.childArea = (RectTransform)SceneKit.UI("列表", areas.transform).transform;
        var maps = new Dictionary<Area, Map> { { Area.YXG, Map.渊下宫 }, { Area.SJLXJ, Map.三界路飨祭 }, { Area.DXKQ, Map.地下矿区 }, { Area.LXSJ, Map.琉形蜃境 } };
        var world = new ItemAreaController.AreaList();
        // The first list is added before the loop fills it. Because listArea holds the reference,
        // the entries added later still appear in it, and it stays at index 0.
        areas.listArea.Add(world);
        foreach (Area area in Enum.GetValues(typeof(Area)))
        {
            if (maps.ContainsKey(area))
                areas.listArea.Add(new ItemAreaController.AreaList { areaMapList = { { area, maps[area] } } });
            else
                world.areaMapList.Add(area, Map.提瓦特大陆);
            // name is declared inside the loop, so each button's lambda captures the name of its
            // own area when it calls Click.
            string name = area.ToString();
            // AreaNames is indexed by the enum's integer value. Area's values must therefore run
            // from 0 through 17 in the array's order, or the label is wrong or the index is out of
            // range.
            SceneKit.Button(name, areas.childArea, () => areas.Click(name), AreaNames[(int)area]);
        }
        return areas;
    }

    /// <summary>An on/off switch: a button with its ButtonTrigger look (image, slider) and a label.</summary>
    static ButtonTrigger Switch(string name, Transform parent, bool isOpen, out Button button)
    {
        button = SceneKit.Button(name, parent, null, name);
        ButtonTrigger trigger = button.gameObject.AddComponent<ButtonTrigger>();
        trigger.isOpen = isOpen;
        trigger.image = button.GetComponent<Image>();
        // The starting color comes from the trigger's own enableColor and disbleColor field values
        // at the moment the component is added.
        trigger.image.color = isOpen ? trigger.enableColor : trigger.disbleColor;
        // The slider child shows the state as 1 for open and 0 for closed, matching isOpen.
        trigger.slider = SceneKit.Slider("Slider", button.transform, isOpen ? 1 : 0);
        return trigger;
    }

    /// <summary>A switch that ButtonSwitch saves under key.</summary>
    static ButtonSwitch KeySwitch(string name, Transform parent, string key, bool isOpen)
    {
        ButtonTrigger trigger = Switch(name, parent, isOpen, out Button button);
        ButtonSwitch buttonSwitch = button.gameObject.AddComponent<ButtonSwitch>();
        // isOpen is set on both the ButtonSwitch and its ButtonTrigger so that the two start in
        // the same state.
        buttonSwitch.isOpen = isOpen;
        buttonSwitch.buttonTrigger = trigger;
        buttonSwitch.saveKey = key;
        return buttonSwitch;
    }

    /// <summary>A whole-number slider from min to max for one of WinSetting's frame rates.</summary>
    static void FrameSlider(string name, Transform parent, int min, int max, int value, UnityEngine.Events.UnityAction<float> onChanged)
    {
        Slider slider = SceneKit.Slider(name, parent);
        // The range is set before the value because SceneKit.Slider has already clamped the value
        // into 0–1. Setting max and min first lets the starting value, for example 60 within
        // 30–240, survive unchanged. The listener is added last, so the initial value does not
        // call the setter.
        slider.wholeNumbers = true;
        slider.maxValue = max;
        slider.minValue = min;
        slider.value = value;
        slider.onValueChanged.AddListener(onChanged);
        // The label is the slider's name and is translated.
        SceneKit.Text("Text", slider.transform, name, true);
    }

    /// <summary>
    /// Builds the 设置 panel. It creates nine ButtonTrigger switches, and each click calls Switch on
    /// the component added beside it. It also adds three saved KeySwitch switches, two frame-rate
    /// sliders, a vsync toggle and the language dropdown. The 传送点 and 地下 switches also create their
    /// layers under map.
    /// </summary>
    static void Settings(Transform canvas, Transform map)
    {
        Transform panel = SceneKit.UI("设置", canvas).transform;
        // b is reused for each switch in turn and is reassigned by each Switch call.
        Button b;

        ButtonTrigger t = Switch("显示标记", panel, false, out b);
        POIVisible poi = b.gameObject.AddComponent<POIVisible>();
        poi.isVisible = false;
        poi.buttonTrigger = t;
        b.onClick.AddListener(poi.Switch);

        t = Switch("传送点", panel, true, out b);
        TeleportSwitch teleport = b.gameObject.AddComponent<TeleportSwitch>();
        teleport.buttonTrigger = t;
        teleport.canvas = new[] { (RectTransform)SceneKit.UI("传送点", map).transform };
        b.onClick.AddListener(teleport.Switch);

        t = Switch("地下", panel, false, out b);
        UndergroundSwitch under = b.gameObject.AddComponent<UndergroundSwitch>();
        under.isOpen = false;
        under.buttonTrigger = t;
        under.canvas = new[] { (RectTransform)SceneKit.UI("地下", map).transform };
        // The map root sits at the origin and the camera sits at z -400 with a far plane of 1000.
        // At z 1000, this layer is 1400 units in front of the camera, so it is not drawn until it
        // is moved nearer.
        under.canvas[0].localPosition = new Vector3(0, 0, 1000);
        b.onClick.AddListener(under.Switch);
        // The layer toggles go into the panel, while their canvases go under the underground
        // layer.
        UndergroundLayers(panel, under.canvas[0]);
        Image underArea = SceneKit.Image("地下区域", under.canvas[0]);
        OverlayClick overlay = underArea.gameObject.AddComponent<OverlayClick>();
        overlay.material = new Material(Shader.Find("Map/Overlay")) { name = "OverlayMaterial" };
        overlay.color = new Color(1, 0.8f, 0.3f, 1);
        // All three entries share one EventTrigger on the image. Enter and exit switch the hover
        // state on and off, and a click calls Click.
        SceneKit.Trigger(underArea.gameObject, EventTriggerType.PointerEnter, e => overlay.Hover(true));
        SceneKit.Trigger(underArea.gameObject, EventTriggerType.PointerExit, e => overlay.Hover(false));
        SceneKit.Trigger(underArea.gameObject, EventTriggerType.PointerClick, e => overlay.Click());

        t = Switch("声音", panel, true, out b);
        SoundSwitch sound = b.gameObject.AddComponent<SoundSwitch>();
        sound.buttonTrigger = t;
        b.onClick.AddListener(sound.Switch);

        t = Switch("跟随", panel, true, out b);
        AutoMapEx1 follow = b.gameObject.AddComponent<AutoMapEx1>();
        follow.buttonTrigger = t;
        b.onClick.AddListener(follow.Switch);

        t = Switch("置顶", panel, false, out b);
        WinTopSwitch top = b.gameObject.AddComponent<WinTopSwitch>();
        top.buttonTrigger = t;
        b.onClick.AddListener(top.Switch);

        t = Switch("窗口模式", panel, false, out b);
        WinSwitch win = b.gameObject.AddComponent<WinSwitch>();
        win.buttonTrigger = t;
        b.onClick.AddListener(win.Switch);

        t = Switch("后台运行", panel, false, out b);
        BackgroundSwitch background = b.gameObject.AddComponent<BackgroundSwitch>();
        background.buttonTrigger = t;
        b.onClick.AddListener(background.Switch);

        t = Switch("鼠标提示", panel, true, out b);
        MouseTipSwitch mouseTip = b.gameObject.AddComponent<MouseTipSwitch>();
        mouseTip.buttonTrigger = t;
        b.onClick.AddListener(mouseTip.Switch);

        // This switch is saved under "AutoRefresh" by its ButtonSwitch, and its click also calls
        // AutoRefresh.SwitchRefresh.
        ButtonSwitch refresh = KeySwitch("自动刷新", panel, "AutoRefresh", false);
        AutoRefresh autoRefresh = refresh.gameObject.AddComponent<AutoRefresh>();
        autoRefresh.buttonSwitch = refresh;
        refresh.GetComponent<Button>().onClick.AddListener(autoRefresh.SwitchRefresh);
        ButtonSwitch underDK = KeySwitch("地下洞口", panel, "AutoUnderDK", true);
        // Unlike the switches above, these two call their own ButtonSwitch.Switch on click.
        underDK.GetComponent<Button>().onClick.AddListener(underDK.Switch);
        ButtonSwitch underLayer = KeySwitch("地下分层", panel, "AutoUnderLayer", false);
        underLayer.GetComponent<Button>().onClick.AddListener(underLayer.Switch);

        // WinSetting lives on its own root object. The two sliders and the toggle read its maxFPS,
        // minFPS and isVsync fields right after AddComponent, as their starting values.
        WinSetting winSetting = SceneKit.Obj("WinSetting").AddComponent<WinSetting>();
        // Because the sliders are whole-number sliders, the (int) cast loses nothing. For example,
        // 144.0 becomes 144.
        FrameSlider("帧率上限", panel, 30, 240, winSetting.maxFPS, v => winSetting.SetMaxFPS((int)v));
        FrameSlider("后台帧率", panel, 1, 60, winSetting.minFPS, v => winSetting.SetMinFPS((int)v));
        Toggle vSync = SceneKit.Toggle("垂直同步", panel, winSetting.isVsync, winSetting.SetVSync);
        SceneKit.Text("Text", vSync.transform, "垂直同步", true);

        Dropdown dropdown = SceneKit.Dropdown("语言", panel);
        TranslationSelect language = dropdown.gameObject.AddComponent<TranslationSelect>();
        language.dropdown = dropdown;
        language.ratioTranslated = SceneKit.Text("翻译进度", dropdown.transform);
        dropdown.onValueChanged.AddListener(language.OnLanguageChanged);
        // Both the caption and the progress text get a FontSetting, beside the dropdown's
        // TranslationSelect.
        dropdown.captionText.gameObject.AddComponent<FontSetting>();
        language.ratioTranslated.gameObject.AddComponent<FontSetting>();
        b = SceneKit.Button("翻译说明", panel, null, "翻译说明");
        // The component is added and its Open is bound as the click listener in one expression.
        b.onClick.AddListener(b.gameObject.AddComponent<OpenLanguageSetting>().Open);
    }

    /// <summary>The underground layers (canvases under the underground map) and their toggles, one on top at a time.</summary>
    static void UndergroundLayers(Transform panel, Transform underground)
    {
        GameObject group = SceneKit.UI("地下层", panel);
        // With allowSwitchOff set, the group lets every layer toggle be off at once, as well as at
        // most one on.
        group.AddComponent<ToggleGroup>().allowSwitchOff = true;
        group.AddComponent<UndergroundSwitchParent>();
        foreach (string name in new[] { "层1", "层2" })
        {
            // Each layer is a world-space Canvas under the underground layer, drawn at sorting
            // order -9999, and paired with one toggle in the group.
            Canvas layer = SceneKit.UI(name, underground).AddComponent<Canvas>();
            layer.renderMode = RenderMode.WorldSpace;
            layer.sortingOrder = -9999;
            Toggle toggle = SceneKit.Toggle(name, group.transform);
            toggle.group = group.GetComponent<ToggleGroup>();
            UndergroundSwitchChild child = toggle.gameObject.AddComponent<UndergroundSwitchChild>();
            child.layer = layer;
            child.hideIndex = -95;
            toggle.onValueChanged.AddListener(child.Top);
        }
    }

    static GitFunction Account(Transform canvas)
    {
        // Builds the account button. GitFunction and LoginOrLogout share the same name text,
        // avatar image and logout text through chained assignments.
        Button button = SceneKit.Button("账号", canvas);
        GitFunction git = button.gameObject.AddComponent<GitFunction>();
        LoginOrLogout login = button.gameObject.AddComponent<LoginOrLogout>();
        button.onClick.AddListener(login.LogInOut);
        git.UserName = login.text = SceneKit.Text("用户名", button.transform, "注册/登录");
        git.UserAvatar = login.avatar = SceneKit.Image("头像", button.transform, "avatar");
        // DefaltAvatar keeps the blank "avatar" sprite that was created just above.
        login.DefaltAvatar = login.avatar.sprite;
        git.UserLogout = login.logout = SceneKit.Text("登出", button.transform, "登出", true);
        // The logout text starts hidden.
        login.logout.gameObject.SetActive(false);
        SceneKit.Button("存档", button.transform, git.SavePopup, "存档");
        Button history = SceneKit.Button("存档回溯", button.transform, null, "存档回溯");
        history.onClick.AddListener(ArgCall.Of(history.gameObject, git, "SaveRevert", false));
        LinkButton("官网", button.transform, git.MainHtml);
        LinkButton("反馈", button.transform, git.Feedback);
        LinkButton("教程", button.transform, git.Course);
        LinkButton("注册", button.transform, git.Register);
        LinkButton("账号设置", button.transform, () => git.OpenWeb("https://gitee.com/profile/account_information"));
        LinkButton("悬浮窗", button.transform, git.nullFunction);
        // canvas.Find depends on Settings and AutoTracking having already built "设置/窗口模式" and
        // "自动追踪". Build calls both before Account. If either were missing, Find would return null
        // and the button would land at the scene root.
        LinkButton("窗口模式说明", canvas.Find("设置/窗口模式"), git.MaskMode);
        LinkButton("自动追踪说明", canvas.Find("自动追踪"), git.AutoMode);
        return git;
    }

    /// <summary>An icon button whose name fades in while the pointer is on it (showText).</summary>
    static void LinkButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        Button button = SceneKit.Button(name, parent, onClick, name);
        // Find("Text") depends on SceneKit.Button naming the label "Text". The label's CanvasGroup
        // starts at alpha 0, so it is invisible and passes clicks through.
        button.gameObject.AddComponent<showText>().text = SceneKit.Group(button.transform.Find("Text").gameObject, 0);
    }

    static void Drawing(Transform canvas, Transform map)
    {
        GameObject panel = SceneKit.UI("绘制", canvas);
        DrawController draw = panel.AddComponent<DrawController>();
        // The drawing panel starts invisible and non-interactive through its alpha 0 group.
        draw.canvasGroup = SceneKit.Group(panel, 0);
        // The drawing layer is a plain object under the map root, apart from the UI panel.
        draw.canvasGrandParent = SceneKit.Obj("画布", map).transform;
        draw.content = SceneKit.UI("Content", panel.transform).transform;
        draw.EditOff = SceneKit.Blank("edit_off");
        draw.EditOn = SceneKit.Blank("edit_on");
        // the edit toolbar slides up in edit mode and stays while the panel is closed to draw on the map
        draw.EditCanvas = (RectTransform)SceneKit.UI("编辑", canvas).transform;
        draw.Edit = SceneKit.Button("编辑模式", panel.transform, draw.EditMode).GetComponent<Image>();
        // The edit button starts with the EditOff sprite.
        draw.Edit.sprite = draw.EditOff;
        SceneKit.Button("导入", panel.transform, draw.LoadFileName, "导入画布");
        SceneKit.Button("关闭", panel.transform, () => draw.Close());
        SceneKit.Button("打开绘制", canvas, draw.Open, "绘制");

        DrawCurveManager curves = draw.EditCanvas.gameObject.AddComponent<DrawCurveManager>();
        curves.AltImage = SceneKit.Button("Alt", draw.EditCanvas, curves.SwitchAltDown).GetComponent<Image>();
        // GetComponent<TranslationText> finds the component because SceneKit.Text added it when
        // translate was true.
        curves.AltText = SceneKit.Text("Text", curves.AltImage.transform, "新建线段", true).GetComponent<TranslationText>();
        curves.CtrlImage = SceneKit.Button("Ctrl", draw.EditCanvas, curves.SwitchCtrlDown).GetComponent<Image>();
        curves.CompleteLineGameobj = SceneKit.Button("完成", draw.EditCanvas, curves.Complete, "完成").gameObject;
        // The complete button starts hidden.
        curves.CompleteLineGameobj.SetActive(false);
        SceneKit.Button("删除", draw.EditCanvas, curves.DeleteCurve, "删除");
    }

    static AutoMapSwitch AutoTracking(Transform canvas, Transform map)
    {
        Transform panel = SceneKit.UI("自动追踪", canvas).transform;
        // Builds the auto-tracking panel and its map objects. The switch starts off.
        ButtonTrigger t = Switch("开关", panel, false, out Button b);
        AutoMapSwitch auto = b.gameObject.AddComponent<AutoMapSwitch>();
        auto.buttonTrigger = t;
        b.onClick.AddListener(auto.Switch);
        auto.UID = SceneKit.Text("UID", panel);
        // The UID text starts hidden.
        auto.UID.gameObject.SetActive(false);
        auto.autoMap = SceneKit.Obj("自动追踪", map).transform;
        // The tracked position object starts inactive. Its rotation and direction children follow
        // it because they are parented to it.
        auto.selfPosition = SceneKit.Obj("位置", auto.autoMap, false);
        auto.selfPosition.AddComponent<SpriteRenderer>().sprite = SceneKit.Blank("self");
        auto.selfRotation = SceneKit.Obj("朝向", auto.selfPosition.transform);
        auto.selfDirection = SceneKit.Obj("视角", auto.selfPosition.transform);
        // STmarkers lives under the map root. Maps later adds ShowByZoom and the static points to
        // it, so AutoTracking has to run first, as it does in Build.
        auto.STmarkers = SceneKit.Obj("静态点位", map).transform;
        SceneKit.Button("截图", panel, auto.Capture, "截图");
        SceneKit.Button("日志文件夹", panel, auto.OpenLogDictionary, "日志文件夹");
        SceneKit.Button("截图文件夹", panel, auto.OpenCaptureDictionary, "截图文件夹");
        // This call must follow the position and direction objects above, because the pointer
        // reads their transforms.
        PlayerPointer(auto);

        Dropdown versions = SceneKit.Dropdown("版本", panel);
        AutoMapVersion version = versions.gameObject.AddComponent<AutoMapVersion>();
        version.dropdown = versions;
        versions.onValueChanged.AddListener(version.SwitchVersion);
        SceneKit.Button("检查更新", panel, version.CheckUpdate, "检查更新");
        SceneKit.Button("删除资源", panel, version.DeleteRes, "删除资源");
        SceneKit.Button("删除缓存", panel, version.DeleteCache, "删除缓存");

        Dropdown capture = SceneKit.Dropdown("截图模式", panel);
        capture.options.Add(new Dropdown.OptionData("BitBlt"));
        // The options take indexes 0 and 1 in the order they are added. onValueChanged passes that
        // index to OnAutoMapTypeChanged.
        capture.options.Add(new Dropdown.OptionData("DirectX"));
        AutoMapTypeSwitch type = capture.gameObject.AddComponent<AutoMapTypeSwitch>();
        capture.onValueChanged.AddListener(type.OnAutoMapTypeChanged);
        SceneKit.Trigger(capture.gameObject, EventTriggerType.PointerClick, type.OnClick);
        return auto;
    }

    /// <summary>The arrow at the screen's edge that points to the tracked player while off screen; a click flies there.</summary>
    static void PlayerPointer(AutoMapSwitch auto)
    {
        // The canvas is built as a root canvas sized to the screen and then switched to camera
        // space. This needs an object tagged MainCamera. Build creates it in MainCamera before
        // AutoTracking runs.
        Canvas canvas = SceneKit.Canvas("玩家指示", 10);
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = Camera.main;
        userRotation pointer = canvas.gameObject.AddComponent<userRotation>();
        // The pointer starts hidden through its alpha 0 group.
        pointer.canvasGroup = SceneKit.Group(canvas.gameObject, 0);
        pointer.canvas = (RectTransform)canvas.transform;
        pointer.maincamera = Camera.main;
        pointer.mainCamera = Camera.main.transform;
        pointer.currentLoc = auto.selfPosition.transform;
        pointer.currentRot = auto.selfDirection.transform;
        // The pointer's position is a button that calls pointer.Move. The direction and facing
        // images sit under it.
        pointer.LocPosition = (RectTransform)SceneKit.Button("位置", canvas.transform, pointer.Move).transform;
        pointer.LocRotation = (RectTransform)SceneKit.Image("指向", pointer.LocPosition, "pointer").transform;
        pointer.image = (RectTransform)SceneKit.Image("朝向", pointer.LocPosition, "self").transform;
    }

    static void Saves(Transform canvas)
    {
        GameObject window = SceneKit.UI("存档", canvas);
        SaveController saves = window.AddComponent<SaveController>();
        // The save window starts hidden through its alpha 0 group.
        saves.canvasGroup = SceneKit.Group(window, 0);
        saves.userName = SceneKit.Text("用户名", window.transform);
        saves.content = SceneKit.UI("Content", window.transform).transform;
        // GitFunction.Instance is read when the button is clicked, not while the scene is being
        // built.
        saves.syncNow = SceneKit.Button("新建存档", window.transform, () => GitFunction.Instance.AddGistFile(), "新建存档").gameObject;
        // At alpha 1, this group leaves the button visible and interactive.
        SceneKit.Group(saves.syncNow);
        saves.fileItem = SaveFileItem(window.transform);
        // The template row is built once and then deactivated.
        saves.fileItem.gameObject.SetActive(false);
        SceneKit.Button("关闭", window.transform, () => saves.OpenClose(false), "关闭");
    }

    /// <summary>One row of the save list (the template SaveController clones).</summary>
    static SaveFile SaveFileItem(Transform parent)
    {
        Button row = SceneKit.Button("存档项", parent);
        SaveFile file = row.gameObject.AddComponent<SaveFile>();
        row.onClick.AddListener(file.SelectFileWithSync);
        file.background = row.GetComponent<Image>();
        file.background2 = SceneKit.Image("背景2", row.transform);
        file.description = SceneKit.Text("描述", row.transform);
        file.date = SceneKit.Text("日期", row.transform);
        file.line = SceneKit.Image("线", row.transform);
        file.line2 = SceneKit.Image("线2", row.transform);
        // the button is its own text, so the copy limit's CanvasGroup on deleteOrCopy disables it
        file.deleteOrCopy = SceneKit.Text("删除或复制", row.transform, "删除");
        file.deleteOrCopy.gameObject.AddComponent<Button>().onClick.AddListener(file.DeleteOrCopy);
        SceneKit.Group(file.deleteOrCopy.gameObject);
        SceneKit.Button("重命名", row.transform, file.UpdateDescription);
        // alltext collects the row's three texts: description, date and delete-or-copy.
        file.alltext = new[] { file.description, file.date, file.deleteOrCopy };
        return file;
    }

    static void Overlays(Transform canvas, GitFunction git)
    {
        GameObject update = SceneKit.UI("数据更新", canvas);
        DataUpdate dataUpdate = update.AddComponent<DataUpdate>();
        dataUpdate.trans = (RectTransform)update.transform;
        Button click = SceneKit.Button("更新", update.transform, dataUpdate.Click);
        // The update text is created with an empty string as its TranslationText key.
        dataUpdate.text = SceneKit.Text("Text", click.transform, "", true).GetComponent<TranslationText>();

        // The root canvases are sorted by sortingOrder: MapCanvas -98, main Canvas 0, pointer 10,
        // JumpScene 100, AutoLoading 150 and MouseTips 200. The tips are drawn above all of them.
        Canvas tipsCanvas = SceneKit.Canvas("MouseTips", 200);
        MouseTips tips = tipsCanvas.gameObject.AddComponent<MouseTips>();
        tips.canvasGroup = SceneKit.Group(tipsCanvas.gameObject, 0);
        tips.canvasGroup.blocksRaycasts = false;
        tips.text = SceneKit.Text("Text", tipsCanvas.transform);
        tips.text.gameObject.AddComponent<DUIRayIgnore>();

        Canvas autoCanvas = SceneKit.Canvas("AutoLoading", 150);
        AutoLoadingController auto = autoCanvas.gameObject.AddComponent<AutoLoadingController>();
        auto.canvasGroup = SceneKit.Group(autoCanvas.gameObject, 0);
        auto.slider = SceneKit.Slider("Slider", autoCanvas.transform);
        // The closing message is a child of the AutoLoading canvas, is assigned to git.Close, and
        // starts hidden.
        git.Close = SceneKit.Text("正在关闭", autoCanvas.transform, "正在同步存档，即将关闭…", true).gameObject;
        git.Close.SetActive(false);
    }

    static void JumpOverlay()
    {
        // Builds the loading overlay. Its groups are created at alpha 1, so the overlay is visible
        // and blocks input when the scene starts.
        Canvas canvas = SceneKit.Canvas("JumpScene", 100);
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = Camera.main;
        canvas.gameObject.AddComponent<CanvasToOverLay>();
        JumpScene jump = canvas.gameObject.AddComponent<JumpScene>();
        jump.canvasGroup = SceneKit.Group(canvas.gameObject);
        GameObject background = SceneKit.Image("背景", canvas.transform, "loading_bg").gameObject;
        jump.canvasGroup2 = SceneKit.Group(background);
        GameObject bar = SceneKit.UI("进度", canvas.transform);
        jump.canvasGroup3 = SceneKit.Group(bar);
        // The progress slider starts at 0.9 on its 0–1 range.
        jump.slider = SceneKit.Slider("Slider", bar.transform, 0.9f);
        jump.text = SceneKit.Text("Text", bar.transform, "正在进入场景…", true).GetComponent<TranslationText>();
    }
}
