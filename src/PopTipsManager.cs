/*
 * Holds the shared stack of open popups. Controllers add themselves on open, remove themselves on
 * close, and treat the last entry as topmost for Enter and Escape. The instance is created on
 * demand and kept across scene loads.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 遮罩管理
/// </summary>
public class PopTipsManager : MonoBehaviour
{
    static PopTipsManager instance;
    public static PopTipsManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject g = new GameObject("PopTipsManager");
                instance = g.AddComponent<PopTipsManager>();
                DontDestroyOnLoad(g);
            }
            return instance;
        }
    }
    ///弹出框的List
    public List<GameObject> PopupList = new List<GameObject>();
    public bool canEsc = true;
    /// <summary>
    /// Switches camera control back on once no popup remains. Escape is then blocked for 0.2 s, so
    /// the key press that closed one popup is not seen in the same frame by the popup now on top.
    /// CancelInvoke restarts the timer on repeated calls.
    /// </summary>
    public void Cancle()
    {
        try
        {
            if (PopupList.Count == 0 && !Camera.main.GetComponent<cameraController>().canDo)
            {
                Camera.main.GetComponent<cameraController>().SetCanDo1(true);
            }
        }
        catch
        {

            ;
        }
        canEsc = false;
        CancelInvoke();
        Invoke("SetCanEsc", 0.2f);

    }
    void SetCanEsc()
    {
        canEsc = true;
    }
}
