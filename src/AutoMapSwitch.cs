/*
 * Drives live player tracking on the map. A background thread started in Start polls cvAutoTrack
 * once every updateTime milliseconds while isend is false. It converts the reported map
 * coordinates into V3 and raises update flags, which Update consumes on the main thread to move,
 * rotate and show the markers and the UID text. Switch turns tracking on or off: it checks for the
 * game window, makes sure the tracking library is loaded and saves the state under the AutoMapMode
 * preference. poiIds collects the point ids of every marker item and is rebuilt whenever
 * MonoController reports an update.
 */
using System;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using DG.Tweening;

using JEngine.Core;

using UnityEngine;
using UnityEngine.UI;

using cvAutoTrackCSharpImpl;

public class AutoMapSwitch : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other code reaches the last instance that awakened.
    /// </summary>
    public static AutoMapSwitch Instance;
    public ButtonTrigger buttonTrigger;
    public bool isOpen = false;
    public byte[] startJson = new byte[1024];

    public GameObject selfPosition;
    public GameObject selfRotation;
    public GameObject selfDirection;
    public Text UID;
    public BackgroundSwitch backgroundSwitch;
    /// <summary>
    /// Written by the polling thread. x and y are the raw map coordinates, b picks the conversion
    /// in RecvThread and the branch in Update, a feeds the direction marker and r feeds the
    /// rotation marker.
    /// </summary>
    public double x = 0, y = 0, a = 0;
    public int b = 0;
    public double r = 0;
    public int uid = 0;

    /// <summary>
    /// Union of the point ids of every item on the markers components; Union drops duplicates, so
    /// an id shared by two items appears once.
    /// </summary>
    List<int> poiIds = new List<int>();

    public Transform STmarkers;
    markers[] markers;

    private void Awake()
    {
        Instance = this;

        // Whichever branch Switch takes while isOpen is true, it ends with isOpen false, so an
        // unload always turns tracking off and saves that state.
        cvAutoTrack.Instance.unloadComplete += () =>
        {
            if (isOpen)
            {
                Switch();
            }
        };
    }

    public void ReStart()
    {
        // Rebuilt from empty so ids of items that lost their entry do not linger; items without an
        // entry are skipped through TryGetValue.
        poiIds = new List<int>();
        foreach (var item in markers)
        {
            if (MonoController.Instance.itemId_poiIds.TryGetValue(item.itemId, out var ids))
                poiIds = poiIds.Union(ids).ToList();
        }
    }

    public void OnDisable()
    {
        // Stops the polling thread created in Start.
        recvThread.Abort();
    }

    private void Start()
    {
        markers = STmarkers.GetComponents<markers>();
        foreach (var item in markers)
        {
            try
            {
                // The indexer throws for an item with no entry in itemId_poiIds, and the empty
                // catch skips that item, matching what ReStart does with TryGetValue.
                poiIds = poiIds.Union(MonoController.Instance.itemId_poiIds[item.itemId]).ToList();
            }
            catch { }
        }

        // Keeps poiIds in step with later updates of the item-to-point map.
        MonoController.Instance.ReUpdateComplete += ReStart;

        // The thread loops for the life of the component and only idles while isend is true, so it
        // can start before tracking is switched on.
        recvThread = new Thread(RecvThread);
        //设置为后台线程
        recvThread.IsBackground = true;
        recvThread.Start();

        // On first run the current isOpen is stored as the saved mode, so the next check reads
        // that value back.
        if (!PlayerPref.HasKey("AutoMapMode"))
        {
            PlayerPref.SetBool("AutoMapMode", isOpen);
        }

        // Switch flips isOpen, so with isOpen still false this turns tracking on, provided the
        // game window is found.
        if (PlayerPref.GetBool("AutoMapMode"))
        {
            Switch();
        }
    }

    [DllImport("User32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
    private extern static IntPtr FindWindow(string lpClassName, string lpWindowName);

    private Thread thrRecv;

    public List<int> currentShowPOIs = new List<int>();
    public List<int> currentUnSelectedPOIs = new List<int>();
    public List<int> LastHidedPOIs = new List<int>();

    private Thread recvThread;

    /// <summary>
    /// True while tracking is off; the polling thread skips its work and Update keeps the position
    /// marker hidden.
    /// </summary>
    bool isend = true;
    public int updateTime = 1000;
    /// <summary>
    /// 线程方法
    /// </summary>
    void RecvThread()
    {
        // Each pass polls only while isend is false. Exceptions from the tracking calls are
        // swallowed so the loop keeps running, and the sleep runs on every pass whether or not a
        // poll happened.
        while (true)
        {
            if (!isend)
            {
                try
                {
                    // The assignment is deliberate: it stores the init result in isInit, which
                    // Capture reads on the main thread.
                    if (isInit = cvAutoTrack.Instance.init())
                    {
                        if (cvAutoTrack.Instance.GetPositionOfMap(ref x, ref y, ref b))
                        {
                            // Maps the tracker's coordinates into the marker's local space per
                            // map, flipping y. With b at 1, x 1000 and y 500 give V3.x = 1000 *
                            // 5.114 - 4080 = 1034 and V3.y = -500 * 5.114 + 4080 = 1523. Any other
                            // b leaves V3 unchanged but still raises the position flag.
                            switch (b)
                            {
                                case 0:
                                    V3.x = (float)(x);
                                    V3.y = (float)(-y);
                                    V3.z = -400;
                                    break;
                                case 1:
                                    V3.x = (float)x * 5.114f - 4080;
                                    V3.y = (float)(-y) * 5.114f + 4080;
                                    V3.z = -400;
                                    break;
                                case 2:
                                    V3.x = (float)x * 5.114f - 2082;
                                    V3.y = (float)(-y) * 5.114f + 922;
                                    V3.z = -400;
                                    break;
                                case 1001:
                                    V3.x = (float)x * 5.19357f - 4096;
                                    V3.y = (float)(-y) * 5.19357f + 4096;
                                    V3.z = -400;
                                    break;
                            }
                            // The flags hand results to Update, which applies them on the main
                            // thread and clears them.
                            updatePosition = true;
                        }
                        if (cvAutoTrack.Instance.GetDirection(ref a))
                        {
                            updateDirection = true;
                        }
                        // These two flags take the call results directly, so a failed call also
                        // clears a flag Update has not consumed yet.
                        updateUID = cvAutoTrack.Instance.GetUID(ref uid);
                        updateRotation = cvAutoTrack.Instance.GetRotation(ref r);
                    }
                }
                catch (Exception)
                {
                }
            }
            Thread.Sleep(updateTime);
        }
    }
    public bool isDefaultMode = true;

    /// <summary>
    /// isInit holds the result of the polling thread's latest init call, so a capture before any
    /// successful poll reports that tracking is not initialised.
    /// </summary>
    public void Capture()
    {
        if (isInit)
        {
            if (cvAutoTrack.Instance.DebugCapture())
            {
                Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>().SetText(CommonTools.SetTranslation("自动追踪截图保存成功"));
            }
            else
            {
                Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>().SetText(CommonTools.SetTranslation("自动追踪截图保存失败，可能未找到游戏窗口"));
            }
        }
        else
        {
            Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>().SetText(CommonTools.SetTranslation("自动追踪截图保存失败，自动追踪未初始化"));
        }
    }

    public void SetUpdateTime(float value)
    {
        // The cast applies before the multiplication, so the fraction is dropped: a value of 2.7
        // gives 2 * 100 = 200 ms.
        updateTime = (int)value * 100;
    }

    public Vector3 V3 = Vector3.zero;
    public Transform autoMap;
    private bool updatePosition = false;
    private bool updateDirection = false;
    private bool updateUID = false;
    private bool updateRotation = false;
    private bool updateStar = false;

    private bool isInit = false;
    /// <summary>
    /// When set, the next position update moves and rotates without tweening and snaps the camera;
    /// Update clears it after one use.
    /// </summary>
    public bool toV3;

    private void Update()
    {
        // Each map number b has a branch. If the map picked in MapSelect does not match, the
        // position marker is hidden; otherwise autoMap is placed and scaled for that map and the
        // marker is shown.
        if (updatePosition)
        {
            switch (b)
            {
                case 0:
                    if (MapSelect.Instance.CurrentSelectMap != Map.提瓦特大陆)
                    {
                        selfPosition.gameObject.SetActive(false);
                    }
                    else
                    {
                        autoMap.position = new Vector3(-528, -2192, 0);
                        autoMap.localScale = new Vector3(2 / 3f, 2 / 3f, 1);
                        selfPosition.gameObject.SetActive(true);
                        selfPosition.transform.localScale = new Vector3(1.5f, 1.5f, 1);
                    }
                    break;
                case 1:
                    if (MapSelect.Instance.CurrentSelectMap != Map.三界路飨祭 && MapSelect.Instance.CurrentSelectMap != Map.渊下宫)
                    {
                        selfPosition.gameObject.SetActive(false);
                    }
                    else
                    {
                        autoMap.position = new Vector3(0, 0, 0);
                        autoMap.localScale = new Vector3(1, 1, 1);
                        selfPosition.gameObject.SetActive(true);
                        selfPosition.transform.localScale = new Vector3(1, 1, 1);
                    }
                    break;
                case 2:
                    if (MapSelect.Instance.CurrentSelectMap != Map.地下矿区)
                    {
                        selfPosition.gameObject.SetActive(false);
                    }
                    else
                    {
                        autoMap.position = new Vector3(-2005, 3174, 0);
                        autoMap.localScale = new Vector3(1, 1, 1);
                        selfPosition.gameObject.SetActive(true);
                        selfPosition.transform.localScale = new Vector3(1, 1, 1);
                    }
                    break;
                case 1001:
                    if (MapSelect.Instance.CurrentSelectMap != Map.琉形蜃境)
                    {
                        selfPosition.gameObject.SetActive(false);
                    }
                    else
                    {
                        autoMap.position = new Vector3(0, 0, 0);
                        autoMap.localScale = new Vector3(1, 1, 1);
                        selfPosition.gameObject.SetActive(true);
                        selfPosition.transform.localScale = new Vector3(1, 1, 1);
                    }
                    break;
            }

            updatePosition = false;
            if (selfPosition.gameObject.activeSelf)
            {
                // The tween to V3 takes 0.2 s, or no time when toV3 is set. When it finishes, the
                // camera follows the marker if AutoMapEx1 is open.
                selfPosition.transform.DOLocalMove(V3, toV3 ? 0f : 0.2f, false).onComplete = () => { if (AutoMapEx1.Instance.isOpen) cameraController.Instance.ChangePosition(new Vector2(selfPosition.transform.position.x, selfPosition.transform.position.y), 0.2f); };
                if (toV3)
                {
                    toV3 = false;
                    if (AutoMapEx1.Instance.isOpen)
                    {
                        // Snaps the camera to the marker at once instead of waiting for the tween
                        // callback.
                        Camera.main.transform.position = new Vector3(selfPosition.transform.position.x, selfPosition.transform.position.y, -400);
                    }
                }
            }
        }
        else if (updateUID)
        {
            // The UID is handled only on frames with no pending position, so positions arriving on
            // every poll can keep it waiting.
            updateUID = false;
            // A uid of 0 is ignored, and the text is rewritten only when it changes.
            if (uid != 0 && UID.text != uid.ToString())
            {
                UID.gameObject.SetActive(true);
                UID.text = uid.ToString();
            }
        }
        if (updateDirection)
        {
            updateDirection = false;
            // Direction is applied only while the position marker is visible; the flag is cleared
            // either way.
            if (selfPosition.gameObject.activeSelf)
            {
                selfDirection.transform.DORotateQuaternion(Quaternion.Euler(0, 0, (float)a), toV3 ? 0f : 0.2f);
            }
        }
        if (updateRotation)
        {
            updateRotation = false;
            // Switch hides the rotation marker when tracking opens, so the first rotation reading
            // shows it again.
            if (!selfRotation.gameObject.activeSelf)
            {
                selfRotation.gameObject.SetActive(true);
            }
            selfRotation.transform.DORotateQuaternion(Quaternion.Euler(0, 0, (float)r), toV3 ? 0f : 0.2f);
        }
        // While tracking is off, any frame that finds the marker visible hides it, which also
        // covers a position update that arrived after isend was set.
        if (isend && selfPosition.activeSelf)
        {
            selfPosition.SetActive(false);
        }
    }

    public void OpenLogDictionary()
    {
        Utils.OpenDirectory(Environment.CurrentDirectory + "/autoTrack.log", true);
    }

    public void OpenCaptureDictionary()
    {
        Utils.OpenDirectory(Environment.CurrentDirectory + "/Capture.png", true);
    }

    public void Switch()
    {
        // Opening needs the game window. With it found, isOpen toggles and the button and saved
        // preference follow.
        if (WinSetting.Instance.GetGenshinWnd() != IntPtr.Zero)
        {
            isOpen = !isOpen;
            buttonTrigger.Change();
            PlayerPref.SetBool("AutoMapMode", isOpen);
            if (!isOpen)
            {
                isend = true;
                selfPosition.SetActive(false);
                Debug.Log("关闭自动追踪");
            }
            else
            {
                Debug.Log("开启自动追踪");

                if (cvAutoTrack.Instance.IsLoadLibrary)
                {
                    // Clearing isend lets the polling thread start; the markers stay hidden until
                    // Update receives the first position and rotation.
                    isend = false;
                    selfPosition.SetActive(false);
                    selfRotation.gameObject.SetActive(false);

                    if (!PlayerPref.GetBool("runInBackground") && !PlayerPref.GetBool("WinMode"))
                    {
                        backgroundSwitch.Switch();
                    }
                }
                else
                {
                    // init_dll is tried only when CheckHasDll returns false.
                    if (cvAutoTrack.Instance.CheckHasDll(true) || cvAutoTrack.Instance.init_dll(true))
                    {
                        isend = false;
                        selfPosition.SetActive(false);
                        selfRotation.gameObject.SetActive(false);
                        if (!PlayerPref.GetBool("runInBackground") && !PlayerPref.GetBool("WinMode"))
                        {
                            backgroundSwitch.Switch();
                        }
                    }
                    else
                    {
                        // Calling Switch again flips isOpen back to false and saves that, so a
                        // failed library load leaves tracking off.
                        Switch();
                    }
                }
            }
        }
        else
        {
            // Without a game window tracking ends up off either way; the tip is shown only when it
            // was already off, that is, when opening was attempted.
            if (isOpen)
            {
                isOpen = false;
                buttonTrigger.Change();
                PlayerPref.SetBool("AutoMapMode", false);
                Debug.Log("自动关闭自动追踪");
                isend = true;
                selfPosition.SetActive(false);
            }
            else
            {
                isend = true;
                selfPosition.SetActive(false);
                PlayerPref.SetBool("AutoMapMode", false);
                Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>().SetText(CommonTools.SetTranslation("未检测到游戏，自动追踪开启失败"));
            }
        }
    }
}
