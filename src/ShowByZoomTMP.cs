/*
 * Fades a TextMeshPro label according to the main camera's orthographic size, showing it only
 * while the size lies in (min, max]. Start caches the camera and text. OnBecameVisible sets alpha
 * at once and hooks FixUpdate onto GameController.Instance.delegate_func; OnBecameInvisible or
 * OnDisable unhooks it. While hooked, FixUpdate tweens between 0 and 1, or, with isAlpha set,
 * ramps alpha linearly from min up to alphaIndex and tweens above it.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
public class ShowByZoomTMP : MonoBehaviour
{
    public float min = 256,
              max = 4096;//该参数control正常显示的最大最小值

    public bool isAlpha;
    /// <summary>
    /// Upper end of the fade-in ramp: from min to this size alpha rises from 0 to 1, and above it,
    /// up to max, the text is fully opaque.
    /// </summary>
    public float alphaIndex;
    TMP_Text tmp_Text;
    private Camera m_camera;
    void Start()
    {
        m_camera = Camera.main;
        tmp_Text = GetComponent<TMP_Text>();
    }
    private void OnBecameVisible()
    {
        // FixUpdate runs only while hooked here, and the starting alpha below is set directly
        // rather than tweened.
        GameController.Instance.delegate_func += FixUpdate;
        if (min < m_camera.orthographicSize && m_camera.orthographicSize <= max)
        {
            if (min < m_camera.orthographicSize && m_camera.orthographicSize <= alphaIndex)
            {
                tmp_Text.alpha = MapRangeClamp(m_camera.orthographicSize, min, alphaIndex, .0f, 1.0f);
            }
            else
            {
                tmp_Text.alpha = 1;
            }


        }
        else if (min >= m_camera.orthographicSize || max < m_camera.orthographicSize)
        {
            tmp_Text.alpha = 0;
        }
    }
    private void OnBecameInvisible()
    {
        if (GameController.Instance != null)
            GameController.Instance.delegate_func -= FixUpdate;

    }
    private void OnDisable()
    {
        if (GameController.Instance != null)
            GameController.Instance.delegate_func -= FixUpdate;
    }

    /// <summary>
    /// Clamps value into [InFrom, InEnd] and maps it linearly onto [OutFrom, OutEnd]; with min 256,
    /// alphaIndex 1024 and size 640, (640 - 256) / 768 = 0.5 gives alpha 0.5.
    /// </summary>
    private float MapRangeClamp(float value, float InFrom, float InEnd, float OutFrom, float OutEnd)
    {
        value = Mathf.Clamp(value, InFrom, InEnd);
        float divisor = Mathf.Abs(InEnd - InFrom);
        float returnValue = Mathf.Abs(value - InFrom) / divisor;
        return OutFrom + (OutEnd - OutFrom) * returnValue;
    }
    public void FixUpdate(Vector3 vector3)
    {
        if (!isAlpha)
        {
            // The alpha checks skip starting a new 0.2 second fade once the text already sits at
            // the target value.
            if (tmp_Text.alpha != 1 && min < m_camera.orthographicSize && m_camera.orthographicSize <= max)
            {
                tmp_Text.DOFade(1, 0.2f);
            }
            else if (tmp_Text.alpha != 0 && (min >= m_camera.orthographicSize || max < m_camera.orthographicSize))
            {
                tmp_Text.DOFade(0, 0.2f);
            }
        }
        else
        {
            if (min < m_camera.orthographicSize && m_camera.orthographicSize <= max)
            {
                if (min < m_camera.orthographicSize && m_camera.orthographicSize <= alphaIndex)
                {
                    tmp_Text.alpha = MapRangeClamp(m_camera.orthographicSize, min, alphaIndex, .0f, 1.0f);
                }
                else
                {
                    if (tmp_Text.alpha != 1)
                        tmp_Text.DOFade(1, 0.2f);
                }
            }
            else
            {
                if (tmp_Text.alpha != 0)
                    if (min >= m_camera.orthographicSize || max < m_camera.orthographicSize)
                    {
                        tmp_Text.DOFade(0, 0.2f);
                    }

            }
        }

    }
}
