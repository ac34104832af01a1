/*
 * Handles left-clicks on empty space and the tips shown while the right mouse button is held.
 * CheckLeft is meant for the frame a button goes down: it records which button was pressed and
 * shows one tip set chosen by the Ctrl/Alt keys held. Update then follows Ctrl/Alt presses and
 * releases for as long as the right button stays down. When the right button is released, Update
 * clears the tips and KXMode. Click and ClickQD act on a left release that was not a drag: each
 * calls ClickPOI.Click(null, true), spawns the "ClickedNull" prefab and adds a curve point, and
 * Click also removes the current QDSwitcher.
 */
using System.Collections.Generic;
using JEngine.Core;
using Privatia;
using UnityEngine;

public class ClickNull : MonoBehaviour
{
    bool isLeft = false;

    /// <summary>
    /// Set from a CheckLeft call in the frame the right button went down, and cleared by Update on
    /// right release; all tip handling in Update depends on it.
    /// </summary>
    bool isRight = false;

    /// <summary>
    /// Set when Ctrl joins a right press, with or without Alt; only a right release clears it.
    /// </summary>
    bool KXMode = false;

    //右键多选
    public void CheckLeft ()
    {
        // GetMouseButtonDown is true only in the press frame, so a CheckLeft call in any later
        // frame resets isRight and stops Update's tip handling.
        isLeft = Input.GetMouseButtonDown(0);
        isRight = Input.GetMouseButtonDown(1);
        CheckTips();
    }

    //一句话
    public void Click()
    {
        // The isDraged check keeps the release at the end of a drag from counting as a click.
        if (Input.GetMouseButtonUp(0) && !ClickPOI.Instance.isDraged)
        {
            if(QDController.Instance.currentQDSwitcher)
                QDController.Instance.currentQDSwitcher.Remove();
            ClickPOI.Instance.Click(null, true);
            Instantiate(JResource.LoadRes<GameObject>("ClickedNull.prefab"));
            DrawCurveManager.Instance.AddPoint();
        }
    }

    //抢点
    public void ClickQD()
    {
        if (Input.GetMouseButtonUp(0) && !ClickPOI.Instance.isDraged)
        {
            ClickPOI.Instance.Click(null, true);
            Instantiate(JResource.LoadRes<GameObject>("ClickedNull.prefab"));
            DrawCurveManager.Instance.AddPoint();
        }
    }

    void CheckTips()
    {
        if (isRight)
        {
            // The four branches cover every Ctrl/Alt combination, so each right press shows
            // exactly one tip set.
            if (Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftAlt))
            {
                KXMode = true;
                MouseTips.Instance.ClearTips();
                MouseTips.Instance.StartTips(new List<string>() { "进入框选模式","再按住alt框选可取消标记" }, 5);
            }
            else if (!Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt))
            {
                MouseTips.Instance.ClearTips();
                MouseTips.Instance.StartTips(new List<string>() { "进入取消标记模式", "按住右键滑过快捷取消标记" }, 5);
            }
            else if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt))
            {
                KXMode = true;
                MouseTips.Instance.ClearTips();
                MouseTips.Instance.StartTips(new List<string>() { "进入框选取消标记模式", "右键框选快捷取消标记" }, 5);
            }
            else if(!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftAlt))
            {
                MouseTips.Instance.ClearTips();
                MouseTips.Instance.StartTips(new List<string>() { "右键点击快捷切换标记",
                    "按住右键滑过快捷标记", "按住ctrl进入框选模式", "按住alt进入取消标记模式" }, 5);
            }
        }
    }

    
    void Update()
    {
        // The release is checked first, so in that frame the tips are cleared and no key branch
        // runs.
        if (isRight && Input.GetMouseButtonUp(1))
        {
            isRight = false;
            MouseTips.Instance.ClearTips();
            if(KXMode)
                KXMode = false;
        }
        else if (isRight)
        {
            // GetKeyDown fires once per press. For example, hold right and press Ctrl: KXMode
            // turns on and the box-select tips show. Pressing Alt next skips the !KXMode branches
            // and reaches the KXMode && Alt branch.
            if (!KXMode && Input.GetKeyDown(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftAlt))
            {
                KXMode = true;
                MouseTips.Instance.ClearTips();
                MouseTips.Instance.StartTips(new List<string>() { "进入框选模式", "再按住alt框选可取消标记" }, 5);
            }
            else if (!KXMode && !Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.LeftAlt))
            {
                MouseTips.Instance.ClearTips();
                MouseTips.Instance.StartTips(new List<string>() { "进入取消标记模式", "按住右键滑过快捷取消标记" }, 5);
            }
            else if (Input.GetKeyDown(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt))
            {
                KXMode = true;
                MouseTips.Instance.ClearTips();
                MouseTips.Instance.StartTips(new List<string>() { "进入框选取消标记模式", "右键框选快捷取消标记" }, 5);
            }
            else if (KXMode && Input.GetKeyDown(KeyCode.LeftAlt))
            {
                MouseTips.Instance.ClearTips();
                MouseTips.Instance.StartTips(new List<string>() { "进入框选取消标记模式", "右键框选快捷取消标记" }, 5);

            }
            else if (Input.GetKeyUp(KeyCode.LeftAlt))
            {
                MouseTips.Instance.StartTips(new List<string>() { "退出取消标记模式" }, 5);
            }

            // This is a separate if, so it can run in the same frame as a branch above. KXMode
            // stays on after Ctrl is released until the right button is let go.
            if (KXMode && Input.GetKeyUp(KeyCode.LeftControl))
            {
                MouseTips.Instance.StartTips(new List<string>() { "松开右键以退出框选模式" }, 5);
            }
        }
    }
    
}
