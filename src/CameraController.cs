/*
 * Pans and zooms the main orthographic map camera from mouse, scroll-wheel and multi-touch input
 * in LateUpdate. Zoom runs through a UI slider whose 0..1 value maps to orthographic size
 * 2^(7..12), which is 128 to 4096. Slider tweens end in FixCollision, which syncs transforms and
 * reports the new slider value through FOVComplete. In cam mode, Move keeps the world point
 * grabbed at press time under the pointer. After release, an averaged velocity decays by
 * decelerationRate, and the camera position is clamped to MapSize. canDo, canDo1 and canDo2 gate
 * the input, and AutoMode and centerMode hold the anchor at screen centre during scripted zooms.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class cameraController : MonoBehaviour
{
    /// <summary>
    /// Set by Awake, so the last component to awaken becomes the singleton; Instance builds a new
    /// GameObject with this component only while none is set.
    /// </summary>
    private static cameraController instance;
    public Slider slider;
    /// <summary>
    /// Slider value the current zoom tween is heading to; when it equals slider.value no zoom is
    /// running, which tells LateUpdate and Move whether to re-anchor.
    /// </summary>
    private float targetSliderValue;
    /// <summary>
    /// World point under the anchor screen position when a drag or zoom began; Move places the
    /// camera so this point stays under whileMousePosition.
    /// </summary>
    private Vector3 InitialClickPosition = Vector3.zero;
    private const int MOUSE_BUTTON = 0;
    private Camera m_camera;
    public Camera captureCamera;

    /// <summary>
    /// whileMousePosition is the screen-space anchor for pan and zoom; deltaPosition is the camera
    /// position computed before clamping.
    /// </summary>
    private Vector3 whileMousePosition = Vector3.zero,
        deltaPosition = Vector3.zero; //偏移量

    private Vector2 prevMousePos = Vector3.zero;
    /// <summary>
    /// Speed is the pan velocity in world units per second, averaged while dragging and decayed
    /// afterwards; offSet is the pointer's world displacement over one frame.
    /// </summary>
    private Vector3 Speed = Vector3.zero, offSet = Vector3.zero;
    /// <summary>
    /// isEditor makes ChangeFOV set the size instantly instead of tweening it; centerMode and
    /// AutoMode make Move anchor on the screen centre instead of panning.
    /// </summary>
    private bool isEditor = true, centerMode = false, AutoMode = false;
    /// <summary>
    /// canDo selects the input branch of LateUpdate, and when false the camera only coasts; canDo1
    /// keeps the requested state so canDo can be restored on button release.
    /// </summary>
    public bool canDo = true, canDo1 = true;
    /// <summary>
    /// Share of speed left after one second of coasting, applied as decelerationRate^deltaTime per
    /// frame; at 0.2, speed falls to 20% each second.
    /// </summary>
    public float decelerationRate = .2f;
    /// <summary>
    /// Camera bounds packed as (minX, maxX, minY, maxY).
    /// </summary>
    public Vector4 MapSize = Vector4.zero;

    public enum MoveMode
    {
        cam,
        obj
    }

    /// <summary>
    /// obj adds the velocity to this object's local position; cam runs the anchored pan logic on
    /// the main camera.
    /// </summary>
    public MoveMode m_moveMode = MoveMode.obj;

    public static cameraController Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("cameraController");
                instance = go.AddComponent<cameraController>();
            }

            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        m_camera = Camera.main;
        // Starting zoom fits 4096 world units across the screen width. On a 16:9 screen,
        // 4096/1.778 = 2304 and log2 of that ≈ 11.17. Mapped from 7..12 to 0..1, that gives a
        // slider value of about 0.83.
        targetSliderValue = slider.value =
            MapRangeClamp(Mathf.Log(4096 / (Screen.width / (float) Screen.height), 2f), 7, 12, 0f, 1);

        // Zoom changes stay instant until SetEditorMode(false) is called.
        isEditor = true;
    }

    /// <summary>
    /// Clamps value into [InFrom, InEnd] and maps it linearly onto [OutFrom, OutEnd]; for example
    /// (9.5, 7, 12, 0, 1) gives 2.5/5 = 0.5.
    /// </summary>
    private float MapRangeClamp(float value, float InFrom, float InEnd, float OutFrom, float OutEnd)
    {
        value = Mathf.Clamp(value, InFrom, InEnd);
        float inRangeA = Mathf.Abs(InEnd - InFrom);
        float inRangeB = Mathf.Abs(value - InFrom);
        float inRatio = inRangeB / inRangeA;

        float outRangeDelta = OutEnd - OutFrom;

        return OutFrom + outRangeDelta * inRatio;
    }

    /// <summary>
    /// While the button is held, canDo is left as is so a running drag is not cut. canDo1 stores
    /// the request, and LateUpdate applies it through SetCanDo1 when the button is released.
    /// </summary>
    public void SetCanDo(bool b)
    {
        if (!Input.GetMouseButton(MOUSE_BUTTON))
        {
            canDo = b;
        }

        canDo1 = b;
    }

    /// <summary>
    /// Applies b only while canDo1 permits input; otherwise it forces canDo off.
    /// </summary>
    public void SetCanDo1(bool b)
    {
        if (canDo1)
        {
            canDo = b;
        }
        else
        {
            canDo = false;
        }
    }

    private bool canDo2 = true;

    /// <summary>
    /// Only scroll-wheel zoom checks canDo2; pinch and buttons ignore it.
    /// </summary>
    public void SetCanDo2(bool b)
    {
        canDo2 = b;
    }

    /// <summary>
    /// Receives the slider value (0..1) after a zoom tween, once per distinct value.
    /// </summary>
    public System.Action<float> FOVComplete;

    /// <summary>
    /// lastOrthographicSize holds the last reported slider value, not an orthographic size, so
    /// equal consecutive results are not reported twice.
    /// </summary>
    private void FixCollision()
    {
        GameController.Instance.SyncTransforms();

        if (FOVComplete != null)
        {
            if (lastOrthographicSize != slider.value)
            {
                lastOrthographicSize = slider.value;
                FOVComplete(slider.value);
            }
        }
    }

    public float lastOrthographicSize;

    public void SetCenterMode(bool boolen)
    {
        centerMode = boolen;
    }

    public void SetEditorMode(bool boolen)
    {
        isEditor = boolen;
    }

    /// <summary>
    /// Maps the slider to size 2^lerp(7,12): 0 gives 128, 0.5 about 724, and 1 gives 4096. Editor
    /// mode sets this object's Camera at once; otherwise the main camera tweens over 0.5 s and then
    /// calls FixCollision.
    /// </summary>
    public void ChangeFOV(UnityEngine.UI.Slider targetScale)
    {
        float finalSize = Mathf.Pow(2, Mathf.Lerp(7, 12, targetScale.value));

        if (isEditor)
        {
            GetComponent<Camera>().orthographicSize = finalSize;
        }
        else
        {
            m_camera.DOOrthoSize(finalSize, .5f).OnComplete(FixCollision);
        }
    }

    /// <summary>
    /// 计算多个触摸点的中心
    /// </summary>
    /// <param name="touches"></param>
    /// <returns></returns>
    private Vector2 GetCenter(Touch[] touches)
    {
        // Mean touch position; touches at (0,0) and (100,50) give (50,25).
        var center = Vector2.zero;

        foreach (Touch touch in touches)
        {
            center += touch.position;
        }

        return center / touches.Length;
    }

    /// <summary>
    /// 计算多个触摸点到中心点的平均距离
    /// </summary>
    /// <param name="touches"></param>
    /// <returns></returns>
    private float Distances(Touch[] touches)
    {
        // Average distance of the touches from their centroid; it grows as fingers spread and
        // serves as the pinch measure.
        var distance = 0f;
        var center = GetCenter(touches);

        foreach (Touch touch in touches)
        {
            distance += Vector2.Distance(touch.position, center);
        }

        return distance / touches.Length;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (canDo)
        {
            // Zoom input counts only while the pointer lies strictly inside the window.
            if (Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width && Input.mousePosition.y > 0 &&
                Input.mousePosition.y < Screen.height)
            {
                // Scroll down zooms out by 0.1 of the slider, a factor of about 1.41 in size,
                // while this object's Camera is below 4096.
                if (canDo2 && Input.GetAxis("Mouse ScrollWheel") < 0 && GetComponent<Camera>().orthographicSize < 4096f)
                {
                    // Re-anchors only when no zoom tween is running, so quick wheel ticks keep
                    // zooming about the first anchor.
                    if (targetSliderValue == slider.value)
                    {
                        whileMousePosition = Input.mousePosition;
                        InitialClickPosition = m_camera.ScreenToWorldPoint(whileMousePosition);
                    }

                    targetSliderValue = Mathf.Clamp01(slider.value + 0.1f);
                    ClickPOI.Instance.isDraged = true;
                    slider.DOValue(targetSliderValue, .2f)
                        .OnComplete(FixCollision);
                }
                else if (canDo2 && Input.GetAxis("Mouse ScrollWheel") > 0 &&
                         GetComponent<Camera>().orthographicSize > 128f)
                {
                    if (targetSliderValue == slider.value)
                    {
                        whileMousePosition = Input.mousePosition;
                        InitialClickPosition = m_camera.ScreenToWorldPoint(whileMousePosition);
                    }

                    targetSliderValue = Mathf.Clamp01(slider.value - 0.1f);
                    ClickPOI.Instance.isDraged = true;
                    slider.DOValue(targetSliderValue, .2f)
                        .OnComplete(FixCollision);
                }


                // A change in finger count resets the pinch baseline so it doesn't read as a jump
                // in spread; Touches is refreshed later this frame in HandleMouseInput.
                if (Touches.Count != Input.touches.Length)
                {
                    last = -1;
                }
                else if (Touches.Count >= 2)
                {
                    // The spread change since the last frame, times 0.003, is subtracted from the
                    // slider, so spreading zooms in; a 50 px widening lowers the slider by 0.15.
                    var newDistance = Distances(Input.touches);
                    if (-1 == last)
                    {
                        last = newDistance;
                    }

                    var distance = newDistance - last;
                    distance *= 0.003f;
                    targetSliderValue = Mathf.Clamp01(slider.value - distance);
                    // Kills the previous pinch tween so only the newest target drives the slider.
                    slider.DOKill(false);
                    slider.DOValue(targetSliderValue, .2f)
                        .OnComplete(FixCollision);

                    last = newDistance;
                    ClickPOI.Instance.isDraged = true;
                }
                else
                {
                    last = -1;
                }
            }

            HandleMouseInput();

            // Input mode continues unless the button was just released while canDo1 is false; then
            // SetCanDo1(false) turns canDo off.
            if (!Input.GetMouseButtonUp(MOUSE_BUTTON) || canDo1)
            {
                return;
            }

            SetCanDo1(false);
        }
        else
        {
            // Input is disabled, so the camera only glides on its decaying Speed, clamped to
            // MapSize with z kept.
            if (!ClickPOI.Instance.isDraged)
            {
                ClickPOI.Instance.isDraged = true;
            }

            // At rate 0.2 and 60 fps, each frame multiplies Speed by about 0.9735; below magnitude
            // 1 it snaps to zero.
            Speed *= Mathf.Pow(decelerationRate, Time.deltaTime);
            if (Mathf.Abs(Vector3.Magnitude(Speed)) < 1)
            {
                Speed = Vector3.zero;
            }

            // The camera moves against Speed, since Speed follows the pointer's world motion while
            // dragged content moves with the pointer.
            deltaPosition = m_camera.transform.position - Speed * Time.deltaTime;
            deltaPosition = new Vector3(Mathf.Clamp(deltaPosition.x, MapSize.x, MapSize.y),
                Mathf.Clamp(deltaPosition.y, MapSize.z, MapSize.w), deltaPosition.z);
            m_camera.transform.position = deltaPosition;

            // Release here calls SetCanDo1(true), which restores canDo only if canDo1 is set.
            if (Input.GetMouseButtonUp(MOUSE_BUTTON))
            {
                SetCanDo1(true);
            }
        }
    }

    /// <summary>
    /// Touches captured at the last press or finger-count change; comparing its count with the live
    /// count detects added or lifted fingers.
    /// </summary>
    private List<Touch> Touches = new List<Touch>();

    /// <summary>
    /// Previous pinch spread in pixels; -1 means there is no baseline yet.
    /// </summary>
    private float last = -1;


    void HandleMouseInput()
    {
        // Re-anchoring when the finger count changes stops the pan from jumping as the anchor
        // switches between one finger and the centroid of several.
        if (Input.GetMouseButtonDown(MOUSE_BUTTON) || Touches.Count != Input.touches.Length)
        {
            Touches = new List<Touch>(Input.touches);

            if (Input.touchCount <= 1)
            {
                whileMousePosition = Input.mousePosition;
            }
            else
            {
                whileMousePosition = GetCenter(Input.touches);
            }

            // Stops MoveToPosition or ChangePosition tweens on this transform so the user's drag
            // takes over.
            transform.DOKill(false);
            ClickPOI.Instance.isDraged = false;
            prevMousePos = whileMousePosition;
            InitialClickPosition = m_camera.ScreenToWorldPoint(whileMousePosition);
        }

        if (Input.GetMouseButton(MOUSE_BUTTON))
        {
            var curMousePosition = new Vector3();

            if (Input.touchCount <= 1)
            {
                curMousePosition = Input.mousePosition;
            }
            else
            {
                curMousePosition = GetCenter(Input.touches);
            }

            offSet = m_camera.ScreenToWorldPoint(curMousePosition) - m_camera.ScreenToWorldPoint(prevMousePos);
            prevMousePos = curMousePosition;

            // Running average: half the old speed plus half this frame's velocity. From rest, a
            // 2-unit move in 1/60 s gives (0 + 120) / 2 = 60 units/s.
            Speed = (Speed + offSet / Time.deltaTime) / 2f;
        }
        else
        {
            if (Input.GetMouseButtonUp(MOUSE_BUTTON))
            {
                // Clears the drag flag 0.5 s after release, called by method name.
                Invoke("ResetDraged", 0.5f);
            }

            Speed *= Mathf.Pow(decelerationRate, Time.deltaTime);
            if (Mathf.Abs(Vector3.Magnitude(Speed)) < 1)
            {
                Speed = Vector3.zero;
            }
        }

        Move(Speed);
    }

    public void ResetDraged()
    {
        ClickPOI.Instance.isDraged = false;
    }

    /// <summary>
    /// In obj mode this only shifts the local position by speed * deltaTime. In cam mode it anchors
    /// on the screen centre, drags about the anchor, zooms about the anchor, or coasts. The result
    /// is clamped to MapSize with z fixed at -400.
    /// </summary>
    public void Move(Vector3 speed)
    {
        if (m_moveMode == MoveMode.obj)
        {
            transform.localPosition += speed * Time.deltaTime;
            return;
        }

        if (centerMode)
        {
            ClickPOI.Instance.isDraged = true;
            Speed = Vector3.zero;
            targetSliderValue = slider.value;
            // Integer division puts the centre on whole pixels.
            whileMousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);


            InitialClickPosition = m_camera.ScreenToWorldPoint(whileMousePosition);
            return;
        }
        else
        {
            if (Input.GetMouseButton(MOUSE_BUTTON))
            {
                AutoMode = false;

                var curMousePosition = new Vector3();

                if (Input.touchCount <= 1)
                {
                    curMousePosition = Input.mousePosition;
                }
                else
                {
                    curMousePosition = GetCenter(Input.touches);
                }


                // Any pointer movement since the anchor was set marks the interaction as a drag.
                if (whileMousePosition != curMousePosition)
                {
                    ClickPOI.Instance.isDraged = true;
                    whileMousePosition = curMousePosition;
                }

                //计算本次事件发生点和初始化相机位置的偏移量
                Vector3 screenToWorldPoint = m_camera.ScreenToWorldPoint(whileMousePosition);
                // With anchor (100,50) and a pointer offset of (30,-10) from the camera, the
                // camera goes to (70,60).
                var localPosition = screenToWorldPoint - m_camera.transform.position;
                //相机最终position为InitialClickPosition - localPosition，保证本地事件点和初始点一致
                deltaPosition = InitialClickPosition - localPosition;
            }
            else
            {
                // During a scripted zoom, the anchor stays at the screen centre and the camera is
                // not moved, so the view scales about the centre.
                if (AutoMode)
                {
                    ClickPOI.Instance.isDraged = true;
                    Speed = Vector3.zero;
                    targetSliderValue = slider.value;
                    whileMousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);


                    InitialClickPosition = m_camera.ScreenToWorldPoint(whileMousePosition);
                    return;
                }
                else if (targetSliderValue != slider.value)
                {
                    Speed = Vector3.zero;
                    //计算本次事件发生点和初始化相机位置的偏移量
                    Vector3 screenToWorldPoint = m_camera.ScreenToWorldPoint(whileMousePosition);
                    var localPosition = screenToWorldPoint - m_camera.transform.position;
                    //相机最终position为InitialClickPosition - localPosition，保证本地事件点和初始点一致
                    deltaPosition = InitialClickPosition - localPosition;
                }
                else
                {
                    // Released and not zooming: coast against the speed.
                    deltaPosition = m_camera.transform.position - speed * Time.deltaTime;
                }
            }
        }

        // The z of -400 matches the target depth used by the tween methods below.
        deltaPosition = new Vector3(Mathf.Clamp(deltaPosition.x, MapSize.x, MapSize.y),
            Mathf.Clamp(deltaPosition.y, MapSize.z, MapSize.w), -400);
        m_camera.transform.position = deltaPosition;
    }

    /// <summary>
    /// A button step of 0.2 on the slider is one power of two, so the size doubles or halves.
    /// </summary>
    public void ChangeFOVbyButton(bool up)
    {
        if (up && GetComponent<Camera>().orthographicSize < 4096)
        {
            targetSliderValue = Mathf.Clamp01(slider.value + 0.2f);
            slider.DOValue(targetSliderValue, 0.2f)
                .OnComplete(FixCollision);
        }
        else if (!up && GetComponent<Camera>().orthographicSize > 128)
        {
            targetSliderValue = Mathf.Clamp01(slider.value - 0.2f);

            slider.DOValue(targetSliderValue, 0.2f)
                .OnComplete(FixCollision);
        }
    }

    /// <summary>
    /// Tweens this transform; a new press in HandleMouseInput kills the tween.
    /// </summary>
    public void MoveToPosition(Vector3 vector, float time = 0.6f)
    {
        transform.DOMove(new Vector3(vector.x, vector.y, -400), time).SetEase(Ease.InOutQuad);
    }

    /// <summary>
    /// Zooms to the size index: 1024 gives log2 = 10 and slider 0.6. targetSliderValue updates only
    /// on completion, and AutoMode holds the anchor at screen centre until then.
    /// </summary>
    public void ChangeFOVbyIndex(int index)
    {
        AutoMode = true;
        slider.DOKill(false);
        var tempSliderValue = MapRangeClamp(Mathf.Log(index, 2f), 7, 12, 0f, 1);
        slider.DOValue(tempSliderValue, 0.2f).onComplete =
            () =>
            {
                FixCollision();
                targetSliderValue = tempSliderValue;
                AutoMode = false;
            };
    }

    public void ChangeFOVAndPositionbyIndex(int index, Vector3 vector, float time = 0.2f, float time1 = 1)
    {
        AutoMode = true;
        slider.DOKill(false);
        transform.DOKill(false);

        // First zooms fully out to slider 1 (size 4096). On completion it starts the move over
        // time1 and the zoom-in over time. AutoMode ends when the zoom-in ends, and the move can
        // still be running then.
        slider.DOValue(1, time).SetEase(Ease.InOutQuad)
            .onComplete =
            () =>
            {
                transform.DOMove(new Vector3(vector.x, vector.y, -400), time1);


                var tempSliderValue = MapRangeClamp(Mathf.Log(index, 2f), 7, 12, 0f, 1);
                slider.DOValue(tempSliderValue, time)
                    .SetEase(Ease.InOutQuad).onComplete =
                    () =>
                    {
                        targetSliderValue = tempSliderValue;
                        AutoMode = false;
                    };
            };
    }

    /// <summary>
    /// Recentres only when no drag is held and the target lies more than a quarter screen from this
    /// transform on either axis; on a 1920-wide screen that is 480 px.
    /// </summary>
    public void ChangePosition(Vector2 newPosition, float time = 0.2f)
    {
        if (!Input.GetMouseButton(MOUSE_BUTTON))
        {
            var delta = m_camera.WorldToScreenPoint(newPosition) - m_camera.WorldToScreenPoint(transform.position);

            if (
                Mathf.Abs(delta.x) > Screen.width / 4 ||
                Mathf.Abs(delta.y) > Screen.height / 4
            )
            {
                transform.DOMove(new Vector3(newPosition.x, newPosition.y, -400), time);
            }
        }
    }

    public void CaptureCamera(Camera camera)
    {
        // 创建一个渲染纹理,尺寸为屏幕尺寸
        Rect captureRect = new Rect(0, 0, Screen.width, Screen.height);
        // A depth buffer of 0 bits; the capture is screen-sized.
        RenderTexture rt = new RenderTexture((int) captureRect.width, (int) captureRect.height, 0);
        // 将相机的渲染目标设置为创建的渲染纹理
        camera.targetTexture = rt;
        // 开始渲染，此时会将画面渲染到 rt 里
        camera.Render();


        // 激活这个渲染纹理
        RenderTexture.active = rt;
        // 创建一个纹理，尺寸是屏幕尺寸
        // mipChain这个参数，设置为 false，这个只是做多层纹理的时候才有用，这里也没多大用
        Texture2D screenShot = new Texture2D((int) captureRect.width, (int) captureRect.height,
            TextureFormat.RGB24, false);


        // 读取纹理中的像素
        screenShot.ReadPixels(captureRect, 0, 0);
        // ReadPixels copies from RenderTexture.active, which is why rt is activated beforehand.
        screenShot.Apply();

        // 相机的渲染目标和渲染纹理都设置为null，是为了销毁渲染纹理
        camera.targetTexture = null;
        RenderTexture.active = null;
        // The texture is destroyed only after being detached from both the camera and the active
        // slot.
        Destroy(rt);

        // 把图片保存到本地磁盘上
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        // The filename is fixed, so each capture overwrites the last.
        string filename = Application.dataPath + "/Screenshot.png";
        System.IO.File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("截屏了一张照片: {0}", filename));
    }
}
