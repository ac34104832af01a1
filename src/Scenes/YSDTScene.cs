/*
 * The "YSDT" scene: the map. Top-level objects (the paths that tree/click use):
 *   EventSystem, Main Camera, GameController,
 *   Map        world: one layer per Map (Map/<map>; 地图 in front at start, the main areas lie on
 *              提瓦特大陆), area points (Map/地区/<area>), 传送点 and 地下
 *              layers, 自动追踪 (the tracked position), 静态点位
 *   MapCanvas  the map switch transition
 *   Canvas     缩放 (zoom slider), 点击地图 (empty-map clicks), 筛选 (filter panel: 类型, 物品, 宝箱,
 *              隐藏), 选中 (chip bar), 地区 (area picker), 设置 (switches, 语言), 账号, 绘制,
 *              自动追踪, 存档, 数据更新, 左侧感应
 *   QDController (the island forms), 玩家指示 (the arrow to the tracked player), MouseTips, AutoLoading,
 *   JumpScene (the loading overlay)
 * The panels are built in YSDTScene.Panels.cs.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class YSDTScene
{
    /// <summary>
    /// Builds the YSDT scene, and the call order matters. The camera needs the zoom slider. Filters
    /// and Maps need the area picker. Maps and Account need the panels from AutoTracking and
    /// Settings. Overlays sets fields on the GitFunction that Account returns.
    /// </summary>
    public static void Build()
    {
        SceneKit.EventSystem();
        GameObject gc = SceneKit.Obj("GameController");
        gc.tag = "GameController";
        gc.AddComponent<GameController>();

        // The main UI canvas is a root canvas with sorting order 0.
        Canvas canvas = SceneKit.Canvas("Canvas");
        Slider zoom = SceneKit.Slider("缩放", canvas.transform);
        MainCamera(zoom);

        GameObject clickMap = SceneKit.Stretch("点击地图", canvas.transform);
        // The fully transparent image still receives raycasts, so clicks on empty map space reach
        // the triggers below.
        clickMap.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        ClickNull clickNull = clickMap.AddComponent<ClickNull>();
        SceneKit.Trigger(clickMap, EventTriggerType.PointerDown, e => clickNull.CheckLeft());
        SceneKit.Trigger(clickMap, EventTriggerType.PointerUp, e => clickNull.Click());
        SceneKit.Obj("RightSelectObjects").AddComponent<RightSelectObjects>();

        ItemAreaController areas = AreaPicker(canvas.transform);
        Transform map = SceneKit.Obj("Map").transform;
        AutoMapSwitch autoMap = AutoTracking(canvas.transform, map);
        Transform chips = Filters(canvas.transform, areas);
        Maps(map, areas, autoMap, chips);
        Islands();
        Settings(canvas.transform, map);
        // Settings has created the BackgroundSwitch before this point. Passing true also finds it
        // on an inactive object.
        autoMap.backgroundSwitch = canvas.GetComponentInChildren<BackgroundSwitch>(true);
        GitFunction git = Account(canvas.transform);
        Drawing(canvas.transform, map);
        Saves(canvas.transform);
        Overlays(canvas.transform, git);
        JumpOverlay();
    }

    static void MainCamera(Slider zoom)
    {
        GameObject go = SceneKit.Obj("Main Camera");
        go.tag = "MainCamera";
        // At z -400 with a far plane of 1000, the camera draws objects up to z 600. The
        // underground layer at z 1000 falls outside that range.
        go.transform.position = new Vector3(0, 0, -400);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        // An orthographic size of 2048 shows 4096 world units from the bottom to the top of the
        // screen.
        camera.orthographicSize = 2048;
        camera.farClipPlane = 1000;
        cameraController controller = go.AddComponent<cameraController>();
        controller.slider = zoom;
        controller.MapSize = new Vector4(-6000, 6000, -6000, 6000);
        controller.m_moveMode = cameraController.MoveMode.cam;
        // The listener ignores the float it receives and passes the zoom slider itself to
        // ChangeFOV.
        zoom.onValueChanged.AddListener(v => controller.ChangeFOV(zoom));
        SceneKit.Button("放大", zoom.transform, () => controller.ChangeFOVbyButton(false), "+");
        SceneKit.Button("缩小", zoom.transform, () => controller.ChangeFOVbyButton(true), "-");
    }

    /// <summary>
    /// Shared builder for the type buttons and the two chest buttons. Each button's controller
    /// points at the same hidden holder, chip bar and area picker, and at the content passed in.
    /// </summary>
    static ItemController Category(string name, Transform parent, ItemModule module, ItemAreaController areas, Transform content, Transform hide, GameObject chips, RectTransform areaOther)
    {
        Button button = SceneKit.Button(name, parent);
        ItemController controller = button.gameObject.AddComponent<ItemController>();
        controller.canvasGroup = SceneKit.Group(button.gameObject);
        controller.image = button.GetComponent<Image>();
        controller.textImage = SceneKit.Image("TextImage", button.transform);
        controller.text = SceneKit.Text("Text", button.transform, name, true);
        controller.itemModule = module;
        controller.Content = content;
        controller.hideTransform = hide;
        controller.itemAreaController = areas;
        // Category requires the chip bar to have a "Content" child and a CanvasGroup. Filters
        // creates both before its first call.
        controller.cancelContent = chips.transform.Find("Content").gameObject;
        controller.cancelContentCanvas = chips.GetComponent<CanvasGroup>();
        controller.areaOther = areaOther;
        return controller;
    }

    static Transform Filters(Transform canvas, ItemAreaController areas)
    {
        GameObject chips = SceneKit.UI("选中", canvas);
        // The chip bar starts hidden through its alpha 0 group.
        SceneKit.Group(chips, 0);
        RectTransform chipContent = (RectTransform)SceneKit.UI("Content", chips.transform).transform;
        ItemCancelAll cancelAll = SceneKit.Button("清空", chips.transform, null, "清空").gameObject.AddComponent<ItemCancelAll>();
        cancelAll.GetComponent<Button>().onClick.AddListener(cancelAll.Click);
        cancelAll.Content = chipContent;
        cancelAll.cancelContentCanvas = chips.GetComponent<CanvasGroup>();
        cancelAll.areaOther = (RectTransform)areas.transform;

        RectTransform panel = (RectTransform)SceneKit.UI("筛选", canvas).transform;
        // The hidden holder starts inactive.
        Transform hide = SceneKit.UI("隐藏", panel, false).transform;
        TypeChoose types = SceneKit.UI("类型", panel).AddComponent<TypeChoose>();
        RectTransform itemContent = (RectTransform)SceneKit.UI("物品", panel).transform;
        FixContentSize fixSize = panel.gameObject.AddComponent<FixContentSize>();
        fixSize.content = itemContent;
        fixSize.size2 = 600;
        fixSize.size3 = 300;
        // The item list starts at 300×600, which matches size3 and size2 of FixContentSize.
        itemContent.sizeDelta = new Vector2(300, 600);
        types.Content = itemContent;
        types.areaController = areas;
        types.hideTransform = hide;
        var images = new List<ItemController>();
        foreach (MonoType type in Enum.GetValues(typeof(MonoType)))
        {
            ItemController controller = Category(type.ToString(), types.transform, ItemModule.mono, areas, itemContent, hide, chips, (RectTransform)areas.transform);
            controller.monoType = type;
            controller.GetComponent<Button>().onClick.AddListener(controller.Click);
            images.Add(controller);
        }
        // MonoType must have at least one value, or indexing images[0] fails. Its first value
        // becomes the default type.
        images[0].isDefault = true;
        types.monoType = images[0].monoType;
        types.images = images.ToArray();

        Button bxButton = SceneKit.Button("宝箱", panel);
        BXSwitch bx = bxButton.gameObject.AddComponent<BXSwitch>();
        bxButton.gameObject.AddComponent<Animator>();
        bxButton.onClick.AddListener(bx.Switch);
        bx.text = SceneKit.Text("Text", bxButton.transform, "宝箱", true);
        bx.fixContentSize = fixSize;
        bx.areaController = areas;
        bx.hideTransform = hide;
        bx.Content = (RectTransform)SceneKit.UI("Content", bxButton.transform).transform;
        var bxTypes = (BxType[])Enum.GetValues(typeof(BxType));
        bx.ZL = Category("ZL", bxButton.transform, ItemModule.bx, areas, bx.Content, hide, chips, (RectTransform)areas.transform);
        bx.ZL.bxType = bxTypes[0];
        bx.ZL.isDefault = true;
        bx.FS = Category("FS", bxButton.transform, ItemModule.bx, areas, bx.Content, hide, chips, (RectTransform)areas.transform);
        // ZL takes the first BxType and FS the last. With a single-value enum, both would get the
        // same type.
        bx.FS.bxType = bxTypes[bxTypes.Length - 1];

        Button allButton = SceneKit.Button("全选", bxButton.transform);
        SelectAll all = allButton.gameObject.AddComponent<SelectAll>();
        allButton.onClick.AddListener(all.Click);
        all.image = allButton.GetComponent<Image>();
        all.not = SceneKit.Blank("select_not");
        all.half = SceneKit.Blank("select_half");
        all.selected = SceneKit.Blank("select_all");
        all.content = bx.Content;
        all.cancelcontent = chipContent;
        bx.selectAll = all;

        // A value of 1 is the top of the slider's default 0–1 range, so the list starts at the
        // slider's maximum.
        Slider scale = SceneKit.Slider("列表缩放", panel, 1);
        ItemTrans trans = scale.gameObject.AddComponent<ItemTrans>();
        trans.targetScale = scale;
        // One slider scales both the item list and the chest list.
        trans.ContentList = new List<RectTransform> { itemContent, bx.Content };
        scale.onValueChanged.AddListener(v => trans.ChangeScale());
        SceneKit.Button("放大", scale.transform, () => trans.ChangeScaleByClick(true));
        SceneKit.Button("缩小", scale.transform, () => trans.ChangeScaleByClick(false));

        Button showHide = SceneKit.Button("收起", panel);
        ItemShowHide itemShowHide = showHide.gameObject.AddComponent<ItemShowHide>();
        showHide.onClick.AddListener(itemShowHide.Click);
        itemShowHide.Content = panel;
        itemShowHide.image = showHide.GetComponent<Image>();
        itemShowHide.PaiMon_On = SceneKit.Blank("PaiMon_On");
        itemShowHide.PaiMon_Off = SceneKit.Blank("PaiMon_Off");
        itemShowHide.image.sprite = itemShowHide.PaiMon_On;
        itemShowHide.text = SceneKit.Text("Text", showHide.transform, "切换常显", true).GetComponent<TranslationText>();
        // LeftAutoShow is an inactive, transparent strip on the main canvas. Its image still
        // receives raycasts once it is active, so pointer enter and exit fire on it.
        itemShowHide.LeftAutoShow = SceneKit.UI("左侧感应", canvas, false);
        itemShowHide.LeftAutoShow.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        SceneKit.Trigger(itemShowHide.LeftAutoShow, EventTriggerType.PointerEnter, e => itemShowHide.WillOpen(true));
        SceneKit.Trigger(itemShowHide.LeftAutoShow, EventTriggerType.PointerExit, e => itemShowHide.WillOpen(false));
        // The panel's own enter and exit call WillClose with the inverse of the strip's flags:
        // false on enter and true on exit.
        SceneKit.Trigger(panel.gameObject, EventTriggerType.PointerEnter, e => itemShowHide.WillClose(false));
        SceneKit.Trigger(panel.gameObject, EventTriggerType.PointerExit, e => itemShowHide.WillClose(true));
        // Returns the chip bar's Content, not the bar itself. Maps stores it in
        // MapSelect.CancelContent.
        return chipContent;
    }

    static void Maps(Transform map, ItemAreaController areas, AutoMapSwitch autoMap, Transform chips)
    {
        MapSelect select = SceneKit.Obj("MapSelect", map).AddComponent<MapSelect>();
        select.itemAreaController = areas;
        select.CurrentSelectMap = Map.地图;
        select.autoMapSwitch = autoMap;
        select.CancelContent = chips;
        select.material = new Material(Shader.Find("Map/Sphere")) { name = "MapMaterial" };
        select.material.SetFloat("SphereSide", 0.4f);
        // MapCanvas is a root canvas drawn at sorting order -98, below the main canvas.
        select.matCanvas = SceneKit.Canvas("MapCanvas", -98);
        foreach (Map m in Enum.GetValues(typeof(Map)))
        {
            select.MapTransform[m] = (RectTransform)SceneKit.UI(m.ToString(), map).transform;
            // Each Map gets its own RectTransform under the map root and two 4×4 placeholder
            // textures. For example, 渊下宫 gets "渊下宫_OS" and "渊下宫_OutLine".
            select.MapTexture[m] = new Texture2D(4, 4) { name = m + "_OS" };
            select.MapTexture2[m] = new Texture2D(4, 4) { name = m + "_OutLine" };
        }
        // Only these four areas have positions. Every other area point is placed at the origin.
        var points = new Dictionary<Area, Vector3> { { Area.MD, new Vector3(-5, -16, 0) }, { Area.LY, new Vector3(318, -198, 0) }, { Area.DQ, new Vector3(-352, 192, 0) }, { Area.YXG, new Vector3(21, -33, 0) } };
        Transform areaRoot = SceneKit.Obj("地区", map).transform;
        ShowByZoom labels = areaRoot.gameObject.AddComponent<ShowByZoom>();
        labels.isAlpha = true;
        labels.alphaIndex = 512;
        ShowByZoom statics = autoMap.STmarkers.gameObject.AddComponent<ShowByZoom>();
        statics.min = 0;
        statics.max = 2048;
        select.AreaTransform = new AreaTransformDictionary();
        foreach (Area area in Enum.GetValues(typeof(Area)))
        {
            Transform point = SceneKit.Obj(area.ToString(), areaRoot).transform;
            // p is filled only when the area is in points. The ContainsKey check below lets
            // StaticPoint use p only in that case. For example, LY gets position (318, -198, 0),
            // its label, and a static point named "LY".
            point.position = points.TryGetValue(area, out Vector3 p) ? p : Vector3.zero;
            select.AreaTransform[area] = point;
            Label(AreaNames[(int)area], point);
            if (points.ContainsKey(area))
                StaticPoint(area.ToString(), autoMap.STmarkers, p);
        }
    }

    /// <summary>The island forms: each island with its form keys ("a-b", a and b from 1 to 3) and its current form.</summary>
    static void Islands()
    {
        QDController qd = SceneKit.Obj("QDController").AddComponent<QDController>();
        var forms = new Dictionary<string, List<GameObject>>();
        for (int a = 1; a <= 3; a++)
            for (int b = 1; b <= 3; b++)
                forms.Add(a + "-" + b, new List<GameObject>());
        qd.Name_ID_State_OBJ.Add("岛屿一", forms);
        // The island's starting form is "1-1".
        qd.Name_State.Add("岛屿一", "1-1");
    }

    /// <summary>A map label: faded within its parent's ShowByZoom range and sized by zoom.</summary>
    static void Label(string text, Transform parent)
    {
        GameObject go = SceneKit.Obj("名称", parent);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<TextMeshPro>();
        // The label's translation key is the area's display name from AreaNames.
        go.AddComponent<TranslationTextMeshPro>().key = text;
        go.AddComponent<ShowByZoomTMP>();
        go.AddComponent<ChangesizeText>();
    }

    /// <summary>A static marker: shown within its parent's ShowByZoom range and sized by zoom.</summary>
    static void StaticPoint(string name, Transform parent, Vector3 position)
    {
        GameObject go = SceneKit.Obj(name, parent);
        go.transform.position = position;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>();
        POIObj poi = go.AddComponent<POIObj>();
        poi.isStatic = true;
        IconRefresh icons = poi.iconRefresh = go.AddComponent<IconRefresh>();
        icons.pOIObj = poi;
        // The same SpriteRenderer is assigned as the Outside of both IconRefresh and POIObj, and
        // it shows the blank "static" sprite. The Inside renderer gets no sprite.
        icons.Outside = poi.Outside = SceneKit.Obj("Outside", go.transform).AddComponent<SpriteRenderer>();
        icons.Outside.sprite = SceneKit.Blank("static");
        icons.Inside = SceneKit.Obj("Inside", go.transform).AddComponent<SpriteRenderer>();
        go.AddComponent<ShowByZoomSprite>();
        go.AddComponent<Changesize>();
    }
}
