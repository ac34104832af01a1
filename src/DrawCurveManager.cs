/*
 * Lets a map editor draw and edit curves on a canvas through one shared instance, which holds the
 * selected curve and two modes tied to held keys. LateUpdate turns the add-point mode on while
 * left Alt is held and the handle mode on while left Control is held, and each switch swaps its
 * icon and shows hint text. AddPoint takes an optional point of interest and only acts in edit
 * mode with add-point on: it either spawns a curve prefab under canvasParent and selects it, or
 * adds the point to the selected curve. Two left clicks on the selected line within half a second
 * insert a point there, and Enter completes the curve by deselecting it.
 */
using System.Collections.Generic;
using JEngine.Core;
using Vectrosity;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class DrawCurveManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds the last manager to wake and is null before any has.
    /// </summary>
    public static DrawCurveManager Instance;

    public DrawCurve currentCurve;
    public Transform canvasParent;
    /// <summary>
    /// True for half a second after a first left click on the selected line; a second click inside
    /// that window inserts a point.
    /// </summary>
    private bool doubleClick;
    /// <summary>
    /// Gates all key, mouse and AddPoint handling; while false nothing responds.
    /// </summary>
    public bool isEdit;

    public Image AltImage; 
    public TranslationText AltText; 
    public Image CtrlImage; 

    public GameObject CompleteLineGameobj; 
    
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Passing null deselects and turns add-point mode off if it is on, so the next point starts a
    /// fresh curve. Passing a curve whitens and saves the previous one before turning the new one
    /// red. The complete button shows only while a curve is selected.
    /// </summary>
    public void SelectCurve(DrawCurve draw = null)
    {
        if (draw == null && isAltDown)
        {
            SwitchAltDown();
        }
        
        AltText.key = draw == null ? "新建线段" : "添加线段";
        AltText.ReSetText();
        
        CompleteLineGameobj.SetActive(draw != null);
        
        // Deselect current curve, if any
        if (currentCurve != null)
        {
            currentCurve.isSelected = false;
            currentCurve.line.color = Color.white;
            currentCurve.line.Draw3D();
            currentCurve.ShowControl(false);
            // Save runs on every deselection, even when the same curve is selected again.
            currentCurve.Save();
        }
        if (draw == null)
        {
            currentCurve = null;
            return;
        }
        currentCurve = draw;
        currentCurve.isSelected = true;
        currentCurve.line.color = Color.red;
        currentCurve.controlLine.Draw3D();
        currentCurve.line.Draw3D();
        // Handles show straight away only if Control mode is already on; otherwise SwitchCtrlDown
        // shows them later.
        if (isControlDown)
        {
            currentCurve.ShowControl(true);
        }
    }

    public void DeleteCurve()
    {
        // Destroy the current curve
        if (currentCurve != null)
        {
            currentCurve.DelLine();
        }
    }

    void ResetDoubleClick()
    {
        doubleClick = false;
    }

    public bool isAltDown { get; set; }

    public void SwitchAltDown()
    {
        // Each call flips the mode, so calls must come in pairs; LateUpdate makes one on press and
        // one on release.
        isAltDown = !isAltDown;

        AltImage.sprite = JResource.LoadRes<SpriteAtlas>("Content_Atlas.spriteatlas", JResource.MatchMode.AutoMatch).GetSprite(isAltDown ? "icon_find" : "icon_not");
        if (isAltDown)
        {
            MouseTips.Instance.ClearTips();
            // The hint differs between starting a new curve and extending the selected one.
            MouseTips.Instance.StartTips(new List<string>()
            {
                currentCurve == null ? "左键地图新建线段起始点" : "左键地图添加线段"
            },5);
        }
        
    }
    
    public bool isControlDown { get; set; }

    public void SwitchCtrlDown()
    {
        isControlDown = !isControlDown;
        CtrlImage.sprite = JResource.LoadRes<SpriteAtlas>("Content_Atlas.spriteatlas", JResource.MatchMode.AutoMatch).GetSprite(isControlDown ? "icon_find" : "icon_not");
        if (currentCurve != null)
        {
            // Only the selected curve's handles change.
            currentCurve.ShowControl(isControlDown);
        }

        if (isControlDown)
        {
            MouseTips.Instance.ClearTips();
            MouseTips.Instance.StartTips(new List<string>()
            {
                "显示线条控制节点",
                "左键移动节点",
                "右键圆形节点重置节点",
                "右键方形节点删除节点",
            },5);
        }
    }

    public void Complete()
    {
        SelectCurve(null);
        MouseTips.Instance.ClearTips();
        MouseTips.Instance.StartTips(new List<string>()
        {
            "完成线条绘制",
        },2);
    }

    /// <summary>
    /// When poi is given its position is used instead of the mouse, and z is zeroed so points lie
    /// on the map plane.
    /// </summary>
    public void AddPoint(POIObj poi = null)
    {
        if (isEdit && canvasParent != null)
        {
            // Add a new point to the curve
            if (currentCurve != null)
            {
                if (isAltDown)
                {
                    var pos = poi != null ? poi.xyz : Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    pos.z = 0;
                    currentCurve.AddPoint(pos);
                }
            }
            else
            {
                // Make a new GameObject with a curve, and make it the current curve
                if (isAltDown)
                {
                    // SelectCurve runs before the point is added, so currentCurve already refers
                    // to the new curve.
                    DrawCurve curve = Instantiate(JResource.LoadRes<GameObject>("DrawCurve.prefab", JResource.MatchMode.AutoMatch), canvasParent).GetComponent<DrawCurve>();
                    SelectCurve(curve);
                    var pos = poi != null ? poi.xyz : Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    pos.z = 0;
                    currentCurve.AddPoint(pos);
                    curve.SetFixSize(true);
                }
            }
        }
        
    }

    void LateUpdate()
    {
        if (isEdit && canvasParent != null)
        {
            // Pressing a key turns its mode on and releasing turns it off; the flag checks stop a
            // second toggle in the same state.
            if (!isAltDown && Input.GetKeyDown(KeyCode.LeftAlt))
            {
                SwitchAltDown();
            }else if (isAltDown && Input.GetKeyUp(KeyCode.LeftAlt))
            {
                SwitchAltDown();
            }
            
            if (!isControlDown && Input.GetKeyDown(KeyCode.LeftControl))
            {
                SwitchCtrlDown();
            }else if (isControlDown && Input.GetKeyUp(KeyCode.LeftControl))
            {
                SwitchCtrlDown();
            }
            
            if (currentCurve != null)
            {
                // Select an existing line
                int index;
                if (Input.GetMouseButtonDown(0) && currentCurve.line.Selected(Input.mousePosition, out index))
                {
                    if (!doubleClick)
                    {
                        doubleClick = true;
                        // Reset double clicking
                        Invoke("ResetDoubleClick", 0.5f);
                    }
                    else
                    {
                        doubleClick = false;
                        Vector3 mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        mousePoint.z = 0;
                        // index / segments gives the curve section that was hit; with 20 segments,
                        // hit index 45 falls in section 2. The hit point and its two neighbours
                        // are passed along; the line's first point has no left neighbour.
                        index = Mathf.Max(index, 1);
                        currentCurve.InsertPoint(index / currentCurve.segments,
                            currentCurve.line.points3[index],
                            currentCurve.line.points3[index - 1],
                            currentCurve.line.points3[index + 1]);
                        Debug.Log("Selected line index: " + index);
                        MouseTips.Instance.ClearTips();
                        MouseTips.Instance.StartTips(new List<string>()
                        {
                            "成功插入新点",
                        },2);
                    }
                    // Returning skips the Enter check for this frame.
                    return;
                }

                if (Input.GetKeyDown(KeyCode.Return))
                {
                    Complete();
                }

            }
            
        }
    }

}
