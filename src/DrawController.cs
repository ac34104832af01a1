/*
 * Runs a panel that lists drawing canvases, pairing each DrawCanvas view with the CurveCanvas data
 * it edits. Start hides the panel and calls Init, which rebuilds the list from DrawCurve.json
 * under persistentDataPath. Adding, importing or deleting a canvas then rewrites that whole file
 * from drawCanvas_list through SaveCurveJson. The add-new button is destroyed and re-created after
 * each insert so it stays the last child of content. OpenClose registers the panel in
 * PopTipsManager's PopupList, and LateUpdate checks that list so Escape closes the panel only
 * while it is the topmost popup. Selection and edit mode are mirrored into DrawCurveManager.
 */
using DG.Tweening;
using JEngine.Core;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class DrawController : MonoBehaviour
{
    #region Singleton
    private static DrawController instance;
    /// <summary>
    /// Creates a bare DrawController on first access when none exists yet; Start replaces the
    /// reference with the scene instance once it runs.
    /// </summary>
    public static DrawController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject g = new GameObject("DrawController");
                instance = g.AddComponent<DrawController>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Sets alpha to 0 at once, before OpenClose(false) starts its fade, so the panel never shows.
    /// That call also takes the panel out of PopupList and runs Cancle, and Init then builds the
    /// canvas list from disk.
    /// </summary>
    private void Start()
    {
        instance = this;
        canvasGroup.alpha = 0;
        OpenClose(false);
        Init();
    }
    #endregion
    public CanvasGroup canvasGroup;

    public Callback callback;
    private bool isOpen;

    public AudioClip audioOn;
    public AudioClip audioOff;
    public AudioClip audioSwitchOn;
    public AudioClip audioSwitchOff;
    public AudioClip audioClick;

    public void PlayAudioOnce(AudioClip audioClip)
    {
        AudioManager.Instance.PlayAudioOnce(audioClip);
    }

    /// <summary>
    /// Input and raycast blocking switch at once, while alpha fades over 0.2 s. The callback runs
    /// only on a close with cb set, so Escape, which passes no cb, closes without running it.
    /// </summary>
    public void OpenClose(bool b,bool cb=false)
    {
        isOpen = b;
        if (b)
        {
            AudioManager.Instance.audioSource.PlayOneShot(audioOn);
            PopTipsManager.Instance.PopupList.Add(this.gameObject);
        }
        else
        {
            PopTipsManager.Instance.PopupList.Remove(this.gameObject);
            PopTipsManager.Instance.Cancle();
        }
        canvasGroup.interactable = canvasGroup.blocksRaycasts = b;
        DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, b ? 1 : 0, 0.2f);     
        if (cb && !b && callback != null)
        {
            callback(); 
        }
    }
    public void Open()
    {
        OpenClose(true);
    }
    public void Close(bool callback = false)
    {
        OpenClose(false,callback);     
    }

    public delegate void Callback();

    public Transform canvasGrandParent;
    public Transform content;
    public Sprite EditOff;
    public Sprite EditOn;
    public Image Edit;
    public DrawCanvas lastDrawCanvas;
    public GameObject AddNew;
    /// <summary>
    /// Binds the Windows common file dialog, so importing works only where Comdlg32.dll exists.
    /// </summary>
    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);
    public void LoadFileName()
    {
        PlayAudioOnce(audioClick);     
        OpenFileName openFileName = new OpenFileName();
        // The dialog uses structSize to check the layout, so it must be the marshalled size of
        // OpenFileName.
        openFileName.structSize = Marshal.SizeOf(openFileName);
        openFileName.filter = "json文件(*.json)\0*.json";
        openFileName.defExt = "json";
        // The dialog writes the chosen path into this 256-character buffer and learns its size
        // from maxFile. fileTitle and maxFileTitle work the same way with 64 characters.
        openFileName.file = new string(new char[256]);
        openFileName.maxFile = openFileName.file.Length;
        openFileName.fileTitle = new string(new char[64]);
        openFileName.maxFileTitle = openFileName.fileTitle.Length;
        string path = Application.streamingAssetsPath;
        // Windows dialogs expect backslashes, while Unity returns forward slashes.
        path = path.Replace('/', '\\');
        openFileName.initialDir = path;
        openFileName.title = "导入画布";
        openFileName.flags = 530952;
        // Returns false when the user cancels, and then nothing is imported.
        if (GetOpenFileName(openFileName))
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(openFileName.file);
            // Reads the chosen file as one CurveCanvas. ParseJson returns null on any read or
            // parse error, so a bad file adds nothing.
            CurveCanvas curveCanvas = ParseJson<CurveCanvas>(fileInfo.FullName);
            if (curveCanvas != null)
                CopyCurve(curveCanvas);
        }

    }
    /// <summary>
    /// The steps run in order: the old add-new button is removed, the new canvas is created under
    /// content, and a fresh button is appended after it so the button stays last. The try/catch
    /// swallows any error from destroying the old button. The new canvas starts with an empty curve
    /// list and is saved at once.
    /// </summary>
    public void AddNewCurve()
    {
        AudioManager.Instance.PlayAudioOnce(audioClick);
        try
        {
            Destroy(AddNew);
        }
        catch
        {
        }
        DrawCanvas drawCanvas = Instantiate(JResource.LoadRes<GameObject>("画布.prefab"), content).GetComponent<DrawCanvas>();
        drawCanvas.curveCanvas.curveName = "新的画布";
        drawCanvas.curveCanvas.curve_list = new List<SimgleCurve>();
        drawCanvas.canvasGrandParent = canvasGrandParent;
        drawCanvas.Init();
        drawCanvas_list.Add(drawCanvas);
        AddNew = Instantiate(JResource.LoadRes<GameObject>("AddNewDraw.prefab"), content);
        AddNew.GetComponent<Button>().onClick.AddListener(AddNewCurve);
        SaveCurveJson();
    }
    /// <summary>
    /// Toggling needs a selected canvas; without one, a translated tip with sort order 10000 is
    /// shown instead. Turning edit mode on swaps the icon, shows the shortcut tips and slides
    /// EditCanvas up to y 75 over 0.5 s. Turning it off deselects the curve, clears the tips and
    /// slides EditCanvas back to 0.
    /// </summary>
    public void EditMode()
    {
        if (lastDrawCanvas != null)
        {
            DrawCurveManager.Instance.isEdit = !DrawCurveManager.Instance.isEdit;
            if (DrawCurveManager.Instance.isEdit)
            {
                Edit.sprite = EditOn;
                PlayAudioOnce(audioSwitchOn);
                MouseTips.Instance.StartTips(new List<string>()
                {
                    "alt+鼠标左键：新建/添加线段",
                    "左键双击线条：在此处插入新点",
                    "ctrl：按住显示控制节点",
                    "右键圆形控制节点：初始化该节点弧度为线性",
                    "右键方形控制节点：删除此节点",
                    "回车：完成该线条编辑",
                    "点击线条选中线条进行编辑"
                }, 10);
                EditCanvas.DOAnchorPos3DY(75, 0.5f);
            }
            else
            {
                Edit.sprite = EditOff;
                DrawCurveManager.Instance.SelectCurve(null);
                PlayAudioOnce(audioSwitchOff);
                MouseTips.Instance.ClearTips();
                EditCanvas.DOAnchorPos3DY(0, 0.5f);
            }
          
        }
        else
        {

            TipsController tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab")).GetComponent<TipsController>();
            tips.SetText(CommonTools.SetTranslation("请先选择画布！"));
            tips.SetSort(10000);
        }
    }
    public RectTransform EditCanvas;

    /// <summary>
    /// curveCanvas_list is only a snapshot rebuilt by SaveCurveJson; drawCanvas_list decides what
    /// is saved and in which order.
    /// </summary>
    public List<CurveCanvas> curveCanvas_list = new List<CurveCanvas>();
    public List<DrawCanvas> drawCanvas_list = new List<DrawCanvas>();
    /// <summary>
    /// Follows the same steps as AddNewCurve, but the given CurveCanvas object itself is assigned
    /// to the new view, so later edits through that view change this instance.
    /// </summary>
    public void CopyCurve(CurveCanvas curveCanvas)
    {
        AudioManager.Instance.PlayAudioOnce(audioClick);
        try
        {
            Destroy(AddNew);
        }
        catch
        {
        }
        DrawCanvas drawCanvas = Instantiate(JResource.LoadRes<GameObject>("画布.prefab"), content).GetComponent<DrawCanvas>();
        drawCanvas.curveCanvas = curveCanvas;
        drawCanvas.canvasGrandParent = canvasGrandParent;
        drawCanvas.Init();
        drawCanvas_list.Add(drawCanvas);
        AddNew = Instantiate(JResource.LoadRes<GameObject>("AddNewDraw.prefab"), content);
        AddNew.GetComponent<Button>().onClick.AddListener(AddNewCurve);
        SaveCurveJson();
    }

    /// <summary>
    /// Destroys both the canvas's drawing parent and its list entry. It is removed from
    /// drawCanvas_list before saving so it is left out of the file.
    /// </summary>
    public void DelCurve(DrawCanvas drawCanvas)
    {
        Destroy(drawCanvas.canvasParent.gameObject);
        Destroy(drawCanvas.gameObject);
        drawCanvas_list.Remove(drawCanvas);
        SaveCurveJson();
    }
    /// <summary>
    /// Works as a toggle. A previously selected canvas is hidden and its curve selection cleared. A
    /// different canvas is then shown and becomes DrawCurveManager's canvasParent, while clicking
    /// the selected canvas again deselects it.
    /// </summary>
    public void SelectDrawCanvas(DrawCanvas drawCanvas)
    {
        if (lastDrawCanvas != null)
        {
            lastDrawCanvas.ShowHideCanvas(false);
            DrawCurveManager.Instance.SelectCurve(null);
        }
        if (lastDrawCanvas != drawCanvas)
        {
            lastDrawCanvas = drawCanvas;
            lastDrawCanvas.ShowHideCanvas(true);
            DrawCurveManager.Instance.canvasParent = lastDrawCanvas.canvasParent;
        }
        else
        {
            // EditMode runs before lastDrawCanvas is cleared. It still sees a selected canvas, so
            // it switches edit mode off rather than showing the select-a-canvas tip.
            if (DrawCurveManager.Instance.isEdit)
            {
                EditMode();
            }
            
            lastDrawCanvas = null;
            DrawCurveManager.Instance.canvasParent = null;       
        }
    }
    /// <summary>
    /// These loops need DestroyImmediate: Destroy only removes objects at the end of the frame, so
    /// childCount would never drop and the loop would not end.
    /// </summary>
    public void Init()
    {
        while (canvasGrandParent.childCount > 0)
        {
            DestroyImmediate(canvasGrandParent.GetChild(0).gameObject);
        }
        while (content.childCount > 0)
        {
            DestroyImmediate(content.GetChild(0).gameObject);
        }
        drawCanvas_list.Clear();
        string filepath = Application.persistentDataPath + "/Resources/DrawCurve.json";     
        // A null result, such as from an unreadable file, falls back to an empty list, so the loop
        // below and later saves still work.
        curveCanvas_list = ParseJson<List<CurveCanvas>>(filepath) ?? new List<CurveCanvas>();
        if (curveCanvas_list.Count != 0)
        {
            foreach (CurveCanvas curveCanvas in curveCanvas_list)
            {
                DrawCanvas drawCanvas = Instantiate(JResource.LoadRes<GameObject>("画布.prefab"), content).GetComponent<DrawCanvas>();
                drawCanvas.curveCanvas = curveCanvas;
                drawCanvas.canvasGrandParent = canvasGrandParent;
                drawCanvas.Init();
                drawCanvas_list.Add(drawCanvas);
            }
        }
        // The add-new button is created after all loaded canvases so it ends up last in content.
        AddNew = Instantiate(JResource.LoadRes<GameObject>("AddNewDraw.prefab"), content);
        AddNew.GetComponent<Button>().onClick.AddListener(AddNewCurve);
     
    }
    /// <summary>
    /// 根据路径读取JSON信息
    /// </summary>
    /// <param name="filepath">路径</param>
    private static T ParseJson<T>(string filepath)
    {
        // A missing file is created holding an empty JSON array, and that text is deserialized.
        // For List<CurveCanvas> this gives an empty list, but a single CurveCanvas cannot be read
        // from an array and ends in the catch. Any exception is logged and default(T), null here,
        // is returned. This includes File.Create failing when the Resources folder does not exist.
        try
        {
            if (!System.IO.File.Exists(filepath))
            {
                System.IO.File.Create(filepath).Dispose();
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(new List<CurveCanvas>());
                System.IO.File.WriteAllText(filepath, json);
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
            }
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(System.IO.File.ReadAllText(filepath));
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("File Parse" + ex.Message);
            return default(T);
        }
    }
    /// <summary>
    /// Rewrites the whole file from drawCanvas_list each time, in display order; no partial update
    /// is made.
    /// </summary>
    public void SaveCurveJson()
    {
        //Object转换成Json字符串
        curveCanvas_list.Clear();
        foreach(DrawCanvas drawCanvas in drawCanvas_list)
        {
            curveCanvas_list.Add(drawCanvas.curveCanvas);
        }
        string filePath = Application.persistentDataPath + "/Resources/DrawCurve.json";
        if (!System.IO.File.Exists(filePath))
        {
            System.IO.File.Create(filePath).Dispose();
        }
        System.IO.File.WriteAllText(filePath, Newtonsoft.Json.JsonConvert.SerializeObject(curveCanvas_list));
        Debug.Log("保存成功");

    }
    /// <summary>
    /// Runs only while Escape handling is allowed and this panel is the last entry in PopupList. A
    /// closed panel is not in the list, so LastIndexOf gives -1 and nothing happens.
    /// </summary>
    private void LateUpdate()
    {
        if (PopTipsManager.Instance.canEsc && PopTipsManager.Instance.PopupList.Count != 0 && PopTipsManager.Instance.PopupList.LastIndexOf(this.gameObject) == PopTipsManager.Instance.PopupList.Count - 1)
        {
            try
            {
                // Keeps the camera's canDo opposite to isOpen: with the panel open and canDo true,
                // it sets canDo to false. This waits while the left mouse button is held, and
                // errors such as a missing main camera or cameraController are swallowed.
                if (!Input.GetMouseButton(0) && Camera.main.GetComponent<cameraController>().canDo == isOpen)
                {
                    Camera.main.GetComponent<cameraController>().SetCanDo1(!isOpen);
                }
            }
            catch
            {
            }
            // Escape closes without running the callback and plays the close sound here, since
            // OpenClose plays a sound only when opening.
            if (Input.GetKeyDown(KeyCode.Escape) && isOpen)
            {
                OpenClose(false);
                AudioManager.Instance.audioSource.PlayOneShot(audioOff);
            }
        }
    }
}
