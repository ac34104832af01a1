/*
 * The prefabs and sprite atlases the scripts load by name (JResource.LoadRes), built in code.
 * Handlers are wired as method groups on the prefab's own components (or through ArgCall), so each
 * clone calls its own copy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// Each builder returns the root object of one asset, and Registry.RegisterAsset receives the
/// builder function itself rather than a built object.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Keys are matched exactly as written, spaces included as in "PointSP 1.prefab", so a key can
    /// change only together with every load that names it.
    /// </summary>
    public static void Register()
    {
        // Each atlas is built from its own name and the list of sprite names it holds.
        Registry.RegisterAsset("SpriteAtlas.spriteatlas", () => new SpriteAtlas("SpriteAtlas", new[] { "-1", "item_normal", "item_selected" }));
        Registry.RegisterAsset("Content_Atlas.spriteatlas", () => new SpriteAtlas("Content_Atlas", new[] { "icon_find", "icon_not" }));
        Registry.RegisterAsset("Tips.prefab", Tips);
        Registry.RegisterAsset("DoubleTips.prefab", DoubleTips);
        Registry.RegisterAsset("DownloadTips.prefab", DownloadTips);
        // The Loading asset is a bare canvas, with no children or controller added here.
        Registry.RegisterAsset("Loading.prefab", () => SceneKit.Canvas("Loading", 500).gameObject);
        Registry.RegisterAsset("Login.prefab", Login);
        Registry.RegisterAsset("Input.prefab", InputDialog);
        Registry.RegisterAsset("TanslationTip.prefab", TranslationTip);
        Registry.RegisterAsset("存档回溯UI.prefab", HistoryWindow);
        Registry.RegisterAsset("历史存档.prefab", HistoryRow);
        Registry.RegisterAsset("某个存档.prefab", HistoryGroup);
        Registry.RegisterAsset("筛选项.prefab", FilterEntry);
        Registry.RegisterAsset("选中物品.prefab", Chip);
        Registry.RegisterAsset("POICanvasSP.prefab", PoiCanvas);
        Registry.RegisterAsset("PointSP.prefab", Point);
        Registry.RegisterAsset("PointSP 1.prefab", ClusterPoint);
        Registry.RegisterAsset("ClickedPOI.prefab", ClickedPoi);
        Registry.RegisterAsset("ClickedNull.prefab", ClickedNullEffect);
        Registry.RegisterAsset("弹窗.prefab", Popup);
        Registry.RegisterAsset("画布.prefab", DrawCanvasEntry);
        // The button gets a label and a null handler, so any click behaviour has to be added to
        // the clone.
        Registry.RegisterAsset("AddNewDraw.prefab", () => SceneKit.Button("AddNewDraw", null, null, "新建画布").gameObject);
        Registry.RegisterAsset("DrawCurve.prefab", Curve);
        // Point.prefab is a plain Image using the "point" sprite name, separate from the PointSP
        // map marker.
        Registry.RegisterAsset("Point.prefab", () => SceneKit.Image("Point", null, "point").gameObject);
    }

    static GameObject Tips()
    {
        // TipsController, the CanvasGroup and DestroyDelayTime all sit on the canvas root, so they
        // belong to the same cloned object.
        Canvas canvas = SceneKit.Canvas("Tips", 1000);
        TipsController tips = canvas.gameObject.AddComponent<TipsController>();
        canvas.gameObject.AddComponent<CanvasGroup>();
        canvas.gameObject.AddComponent<DestroyDelayTime>();
        tips.canvas = canvas;
        tips.text = SceneKit.UI("Text", canvas.transform).AddComponent<TextEx>();
        // Best fit lets Unity shrink the font until the tip text fits its rect instead of
        // overflowing it.
        tips.text.resizeTextForBestFit = true;
        tips.text.gameObject.AddComponent<NonBreakingSpaceTextComponent>();
        return canvas.gameObject;
    }

    static GameObject DoubleTips()
    {
        Canvas canvas = SceneKit.Canvas("DoubleTips", 1000);
        GameObject go = canvas.gameObject;
        DoubleTipsController tips = go.AddComponent<DoubleTipsController>();
        tips.canvas = canvas;
        // canvasScaler is read back from the canvas object, so it stays null if SceneKit.Canvas
        // added no CanvasScaler.
        tips.canvasScaler = go.GetComponent<CanvasScaler>();
        tips.canvasGroup = SceneKit.Group(go);
        tips.text = SceneKit.Text("Text", go.transform);
        tips.textTitle = SceneKit.Text("Title", go.transform, "提示", true).GetComponent<TranslationText>();
        Button ok = SceneKit.Button("确认", go.transform, null, "确认");
        // ArgCall.Of adds one ArgCall to each button, so confirm calls Close(true) and cancel
        // calls Close(false). Close(bool) is looked up by name at click time, so renaming it makes
        // the click throw instead of failing to compile.
        ok.onClick.AddListener(ArgCall.Of(ok.gameObject, tips, "Close", true));
        // GetComponentInChildren searches the button and then its children and returns the first
        // TranslationText it finds, so the label must be the only one under the button.
        tips.textComfirm = ok.GetComponentInChildren<TranslationText>();
        Button cancel = SceneKit.Button("取消", go.transform, null, "取消");
        cancel.onClick.AddListener(ArgCall.Of(cancel.gameObject, tips, "Close", false));
        tips.textCancel = cancel.GetComponentInChildren<TranslationText>();
        return go;
    }

    /// <summary>The tracker library download popup: version, message, progress and the cancel button.</summary>
    static GameObject DownloadTips()
    {
        Canvas canvas = SceneKit.Canvas("DownloadTips", 1000);
        GameObject go = canvas.gameObject;
        DownloadTipController tips = go.AddComponent<DownloadTipController>();
        tips.canvas = canvas;
        tips.canvasScaler = go.GetComponent<CanvasScaler>();
        tips.canvasGroup = SceneKit.Group(go);
        tips.text = SceneKit.Text("版本", go.transform);
        // The field reads back the TranslationText on the text object; if SceneKit.Text added
        // none, GetComponent returns null and tips stays empty.
        tips.tips = SceneKit.Text("提示", go.transform, "", true).GetComponent<TranslationText>();
        tips.text2 = SceneKit.Text("进度", go.transform);
        // CancelDownload is wired as a method group of this clone's controller, so each copy
        // cancels through its own component.
        SceneKit.Button("取消下载", go.transform, tips.CancelDownload, "取消下载");
        return go;
    }

    static GameObject Login()
    {
        Canvas canvas = SceneKit.Canvas("Login", 900);
        GameObject go = canvas.gameObject;
        LoginController login = go.AddComponent<LoginController>();
        login.canvasScaler = go.GetComponent<CanvasScaler>();
        login.canvasGroup = SceneKit.Group(go);
        login.account = SceneKit.Input("账号", go.transform);
        login.password = SceneKit.Input("密码", go.transform);
        // The Password content type makes the field show masked characters instead of the typed
        // text.
        login.password.contentType = InputField.ContentType.Password;
        SceneKit.Button("登录", go.transform, login.Login, "登录");
        SceneKit.Button("注册", go.transform, login.Register, "注册");
        SceneKit.Button("登录问题", go.transform, login.LoginQuest, "登录问题");
        // TabInputField receives the account object first and the password object second.
        go.AddComponent<TabInputField>().inputList.AddRange(new[] { login.account.gameObject, login.password.gameObject });
        Button close = SceneKit.Button("关闭", go.transform);
        // The close button has no label argument and calls OpenClose(false) on LoginController
        // through ArgCall, resolved by reflection at click time.
        close.onClick.AddListener(ArgCall.Of(close.gameObject, login, "OpenClose", false));
        return go;
    }

    static GameObject InputDialog()
    {
        Canvas canvas = SceneKit.Canvas("Input", 900);
        GameObject go = canvas.gameObject;
        InputController input = go.AddComponent<InputController>();
        input.canvasGroup = SceneKit.Group(go);
        input.inputField = SceneKit.Input("InputField", go.transform);
        // InputField.placeholder is typed as Graphic, so this cast throws InvalidCastException
        // unless SceneKit.Input made the placeholder a Text.
        input.placeholder = (Text)input.inputField.placeholder;
        Button ok = SceneKit.Button("确认", go.transform, null, "确认");
        // As in DoubleTips, Close(bool) on InputController receives true from confirm and false
        // from cancel.
        ok.onClick.AddListener(ArgCall.Of(ok.gameObject, input, "Close", true));
        Button cancel = SceneKit.Button("取消", go.transform, null, "取消");
        cancel.onClick.AddListener(ArgCall.Of(cancel.gameObject, input, "Close", false));
        return go;
    }

    static GameObject TranslationTip()
    {
        Canvas canvas = SceneKit.Canvas("TanslationTip", 900);
        GameObject go = canvas.gameObject;
        TranslationTipsController tip = go.AddComponent<TranslationTipsController>();
        tip.canvasGroup = SceneKit.Group(go);
        tip.text = SceneKit.Text("Text", go.transform);
        tip.text.gameObject.AddComponent<FontSetting>();
        TextMeshProUGUI title = SceneKit.UI("Title", go.transform).AddComponent<TextMeshProUGUI>();
        title.text = "翻译说明";
        // The key is copied from title.text after the text is set, so the source string "翻译说明"
        // also serves as the translation key.
        title.gameObject.AddComponent<TranslationTextMeshPro>().key = title.text;
        title.gameObject.AddComponent<FontSettingMeshPro>();
        // Close takes no argument, so it is wired as a plain method group rather than through
        // ArgCall.
        SceneKit.Button("关闭", go.transform, tip.Close, "关闭");
        return go;
    }

    static GameObject HistoryWindow()
    {
        Canvas canvas = SceneKit.Canvas("存档回溯UI", 800);
        GameObject go = canvas.gameObject;
        SaveHistoryController history = go.AddComponent<SaveHistoryController>();
        history.canvasGroup = SceneKit.Group(go, 0);
        // This cast and the RectTransform casts below throw InvalidCastException if SceneKit.UI
        // returns an object with a plain Transform.
        history.saveContent = (RectTransform)SceneKit.UI("Content", go.transform).transform;
        history.toggle = SceneKit.Toggle("仅本存档", go.transform);
        SceneKit.Button("关闭", go.transform, history.Close, "关闭");
        return go;
    }

    static GameObject HistoryRow()
    {
        Button row = SceneKit.Button("历史存档", null);
        SaveHistory history = row.gameObject.AddComponent<SaveHistory>();
        // A click on a history row runs Revert on that same clone's SaveHistory; time and count
        // are the row's two text fields.
        row.onClick.AddListener(history.Revert);
        history.time = SceneKit.Text("时间", row.transform);
        history.count = SceneKit.Text("数量", row.transform);
        return row.gameObject;
    }

    static GameObject HistoryGroup()
    {
        GameObject go = SceneKit.UI("某个存档", null);
        SaveHistoryList list = go.AddComponent<SaveHistoryList>();
        list.selfRect = (RectTransform)go.transform;
        // The expand handle carries the save name and runs SwitchShow, while content is a sibling
        // of the handle rather than its child.
        Button handle = SceneKit.Button("展开", go.transform, list.SwitchShow);
        list.handle = (RectTransform)handle.transform;
        list.saveName = SceneKit.Text("存档名", handle.transform);
        list.content = (RectTransform)SceneKit.UI("Content", go.transform).transform;
        return go;
    }

    /// <summary>One filter entry: icon, name, found count with its bar, and the reset button.</summary>
    static GameObject FilterEntry()
    {
        Button button = SceneKit.Button("筛选项", null);
        GameObject go = button.gameObject;
        ItemSelect item = go.AddComponent<ItemSelect>();
        button.onClick.AddListener(item.Click);
        // item.image is the Image on the button itself, while icon is a separate child Image.
        item.image = button.GetComponent<Image>();
        item.icon = SceneKit.Image("Icon", go.transform);
        item.title = ScrollingName(go.transform);
        item.indexText = SceneKit.Text("Index", go.transform);
        item.scrollbar = SceneKit.UI("Scrollbar", go.transform).AddComponent<Scrollbar>();
        item.text_line = SceneKit.Image("Line", go.transform);
        // The reset button is kept only through the CanvasGroup stored in text_revert; no Button
        // field holds it.
        Button revert = SceneKit.Button("重置", go.transform, item.RevertClick, "重置");
        item.text_revert = SceneKit.Group(revert.gameObject, 0);
        // texts holds the scrolling title first and the index text second.
        item.texts = new[] { item.title, item.indexText };
        return go;
    }

    /// <summary>A name in a narrow box: the text takes its preferred width and TextScroll scrolls it while it overflows.</summary>
    static Text ScrollingName(Transform parent)
    {
        ScrollRect box = SceneKit.UI("Name", parent).AddComponent<ScrollRect>();
        box.viewport = (RectTransform)box.transform;
        // Example: the viewport is fixed at 60×24, so a name with a preferred width of 150 runs 90
        // past it, while one of 50 fits.
        box.viewport.sizeDelta = new Vector2(60, 24);
        Text name = SceneKit.Stretch("Title", box.transform).AddComponent<Text>();
        name.fontSize = 20;
        // Only the horizontal axis is fitted, so the text's width follows its content while its
        // height stays as Stretch set it.
        name.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        box.content = name.rectTransform;
        TextScroll scroll = box.gameObject.AddComponent<TextScroll>();
        // TextScroll gets the ScrollRect, the text's rect and the viewport, which here is the
        // ScrollRect's own transform.
        scroll.rect = box;
        scroll.textRect = name.rectTransform;
        scroll.selfRect = box.viewport;
        return name;
    }

    /// <summary>The chip of a selected item in the chip bar.</summary>
    static GameObject Chip()
    {
        Button button = SceneKit.Button("选中物品", null);
        GameObject go = button.gameObject;
        ItemCancel chip = go.AddComponent<ItemCancel>();
        button.onClick.AddListener(chip.Click);
        chip.image = SceneKit.Image("Icon", go.transform);
        // Child, Child2 and Texts are empty UI objects; text1 and text2 sit under Texts, so they
        // move with rectTransformText.
        chip.rectTransformChild = (RectTransform)SceneKit.UI("Child", go.transform).transform;
        chip.rectTransformChild2 = (RectTransform)SceneKit.UI("Child2", go.transform).transform;
        chip.rectTransformText = (RectTransform)SceneKit.UI("Texts", go.transform).transform;
        chip.text1 = SceneKit.Text("Area", chip.rectTransformText, "", true).GetComponent<TranslationText>();
        chip.text2 = SceneKit.Text("Name", chip.rectTransformText, "", true).GetComponent<TranslationText>();
        return go;
    }

    /// <summary>The marker layer of one item.</summary>
    static GameObject PoiCanvas()
    {
        GameObject go = SceneKit.Obj("POICanvasSP");
        polymerization layer = go.AddComponent<polymerization>();
        // The layer's childrenTransform points at the clone's own root transform.
        layer.childrenTransform = go.transform;
        return go;
    }

    /// <summary>One map marker (the POI pool's object).</summary>
    static GameObject Point()
    {
        GameObject go = SceneKit.Obj("PointSP");
        // In Unity, setting a tag that is missing from the project's tag list throws, so "POI"
        // must be defined there.
        go.tag = "POI";
        POIObj poi = go.AddComponent<POIObj>();
        BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
        IconRefresh icons = go.AddComponent<IconRefresh>();
        // The components are cross-wired: FixSize and SpriteClick get the POIObj, and POIObj gets
        // IconRefresh, FixSize and the same Outside renderer that IconRefresh uses.
        icons.pOIObj = poi;
        icons.defaultSprite = SceneKit.Blank("poi_default");
        // Outside is the root's renderer and starts with the sprite SceneKit.Blank returns for
        // "poi_default"; Inside and TempSide are renderers on child objects.
        icons.Outside = go.AddComponent<SpriteRenderer>();
        icons.Outside.sprite = icons.defaultSprite;
        icons.Inside = SceneKit.Obj("Inside", go.transform).AddComponent<SpriteRenderer>();
        icons.TempSide = SceneKit.Obj("TempSide", go.transform).AddComponent<SpriteRenderer>();
        FixSize fix = go.AddComponent<FixSize>();
        fix.boxCollider2D = collider;
        fix.pOIObj = poi;
        fix.transformSelf = go.transform;
        go.AddComponent<SpriteClick>().pOIObj = poi;
        // The SortingGroup makes the root and its child renderers sort as one unit against other
        // renderers.
        go.AddComponent<UnityEngine.Rendering.SortingGroup>();
        poi.iconRefresh = icons;
        poi.fixSize = fix;
        poi.Outside = icons.Outside;
        return go;
    }

    static GameObject ClusterPoint()
    {
        GameObject go = SceneKit.Obj("PointSP 1");
        go.AddComponent<SpriteRenderer>().sprite = SceneKit.Blank("cluster");
        go.AddComponent<xy>();
        // FixSize is given only its collider and transform here; pOIObj stays unassigned on the
        // cluster marker, and xy is added with no fields set.
        FixSize fix = go.AddComponent<FixSize>();
        fix.boxCollider2D = go.AddComponent<BoxCollider2D>();
        fix.transformSelf = go.transform;
        return go;
    }

    static GameObject ClickedPoi()
    {
        GameObject go = SceneKit.Obj("ClickedPOI");
        go.AddComponent<Animator>();
        SpriteRenderer ring = SceneKit.Obj("Ring", go.transform).AddComponent<SpriteRenderer>();
        ring.sprite = SceneKit.Blank("clicked_ring");
        SceneKit.Obj("Center", go.transform).AddComponent<SpriteRenderer>().sprite = SceneKit.Blank("clicked_center");
        // FixClick is handed the ring renderer; no field keeps the center renderer.
        go.AddComponent<FixClick>().spriteRenderer = ring;
        return go;
    }

    static GameObject ClickedNullEffect()
    {
        GameObject go = SceneKit.Obj("ClickedNull");
        ClickedNull effect = go.AddComponent<ClickedNull>();
        // ClickedNull gets the renderer on its own root, with the sprite SceneKit.Blank returns
        // for "clicked_null".
        effect.spriteRenderer = go.AddComponent<SpriteRenderer>();
        effect.spriteRenderer.sprite = SceneKit.Blank("clicked_null");
        return go;
    }

    /// <summary>The POI popup: title, id, content, picture, cool-down bar and the found buttons.</summary>
    static GameObject Popup()
    {
        GameObject go = SceneKit.UI("弹窗", null);
        // The popup canvas is world-space, so it is placed and sized through its transform in the
        // scene rather than over the screen.
        go.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        go.AddComponent<YHGraphicRaycaster>();
        PopupShowHide popup = go.AddComponent<PopupShowHide>();
        popup.canvasGroup = SceneKit.Group(go, 0);
        popup.popupTransform = (RectTransform)SceneKit.UI("Popup", go.transform).transform;
        Transform p = popup.popupTransform;
        popup.titleText = SceneKit.Text("Title", p);
        popup.idText = SceneKit.Text("Id", p);
        popup.popupContent = (RectTransform)SceneKit.UI("Content", p).transform;
        popup.popupTextTransform = (RectTransform)SceneKit.UI("Text", popup.popupContent).transform;
        popup.contentText = popup.popupTextTransform.gameObject.AddComponent<Text>();
        GameObject image = SceneKit.UI("Image", popup.popupContent);
        image.AddComponent<CanvasRenderer>();
        popup.image = image.AddComponent<YHImage>();
        Button imageButton = popup.image.gameObject.AddComponent<Button>();
        // The picture is itself a button, so clicking it calls ImageShowHideSwitch.
        imageButton.onClick.AddListener(popup.ImageShowHideSwitch);
        popup.popupTextBar = (RectTransform)SceneKit.UI("TextBar", p).transform;
        popup.popupTextBarImage = popup.popupTextBar.gameObject.AddComponent<Image>();
        popup.popupTextBarButton = popup.popupTextBar.gameObject.AddComponent<Button>();
        // The text bar is both an Image and a Button, and its click calls popup.scroll.
        popup.popupTextBarButton.onClick.AddListener(popup.scroll);
        // Both mark buttons call the same ButtonSelectSwitch; their CanvasGroups are made
        // differently, with 0 passed for the 取消标记 one and no value for 标记.
        Button normal = SceneKit.Button("标记", p, popup.ButtonSelectSwitch, "标记");
        popup.buttonNormal = SceneKit.Group(normal.gameObject);
        popup.buttonNormalTransform = (RectTransform)normal.transform;
        Button selected = SceneKit.Button("取消标记", p, popup.ButtonSelectSwitch, "取消标记");
        popup.buttonSelected = SceneKit.Group(selected.gameObject, 0);
        popup.buttonSelectedTransform = (RectTransform)selected.transform;
        popup.scrollbar = SceneKit.UI("CoolDown", p).AddComponent<Scrollbar>();
        popup.scrollbarCanvasGroup = SceneKit.Group(popup.scrollbar.gameObject);
        popup.coolDownText = SceneKit.Text("Text", popup.scrollbar.transform);
        popup.mediaButton = SceneKit.Button("视频", p, popup.PlayMedia, "视频").gameObject;
        popup.onlyMediaImg = SceneKit.Blank("only_media");
        SceneKit.Button("关闭", p, popup.CloseThis, "关闭");
        // EventTrigger needs a UnityAction<BaseEventData>, so the action from ArgCall.Of is cast
        // back to its ArgCall through Target, and the BaseEventData overload of Call is
        // registered. Enter and exit each get their own ArgCall on go, carrying true and false for
        // SetCanDo.
        SceneKit.Trigger(go, EventTriggerType.PointerEnter, ((ArgCall)ArgCall.Of(go, popup, "SetCanDo", true).Target).Call);
        SceneKit.Trigger(go, EventTriggerType.PointerExit, ((ArgCall)ArgCall.Of(go, popup, "SetCanDo", false).Target).Call);
        return go;
    }

    /// <summary>One canvas of the drawing panel's list.</summary>
    static GameObject DrawCanvasEntry()
    {
        Button button = SceneKit.Button("画布", null);
        GameObject go = button.gameObject;
        DrawCanvas canvas = go.AddComponent<DrawCanvas>();
        // selectButton is the entry's own root button; deleteButton is a child button with a label
        // and a null handler.
        canvas.selectButton = button;
        canvas.curveName = SceneKit.Text("Name", go.transform);
        canvas.deleteButton = SceneKit.Button("删除", go.transform, null, "删除");
        return go;
    }

    static GameObject Curve()
    {
        // the handles are UI on a world canvas, so the curve's CanvasGroup lets them take the pointer or not
        GameObject go = SceneKit.UI("DrawCurve", null);
        go.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        DrawCurve curve = go.AddComponent<DrawCurve>();
        curve.canvas = go.transform;
        curve.canvasGroup = SceneKit.Group(go, 0);
        // DrawCurve receives five separate textures, each created here at 4×4 and told apart only
        // by name.
        curve.lineTex2 = new Texture2D(4, 4) { name = "arrow" };
        curve.frontTex = new Texture2D(4, 4) { name = "arrow_front" };
        curve.backTex = new Texture2D(4, 4) { name = "arrow_back" };
        curve.lineTexture = new Texture2D(4, 4) { name = "line" };
        curve.dottedLineTexture = new Texture2D(4, 4) { name = "dotted_line" };
        // The handles are built as separate root objects, not as children of the curve, so each
        // field holds an independent object.
        curve.anchorPoint = CurvePoint("AnchorPoint");
        curve.controlPoint = CurvePoint("ControlPoint");
        return go;
    }

    /// <summary>A curve handle (a prefab of its own that DrawCurve clones).</summary>
    static GameObject CurvePoint(string name)
    {
        // The handle's name also serves as its sprite name, and CurvePointControl is the only
        // script added to it.
        Image image = SceneKit.Image(name, null, name);
        image.gameObject.AddComponent<CurvePointControl>();
        return image.gameObject;
    }
}
