/*
 * Caches the attached Canvas and the main camera on Start, and holds a clamped linear
 * range-mapping helper.
 */
using UnityEngine;

public class ChangeCanvasPix : MonoBehaviour
{
    Canvas canvas;

    Camera mainCamera;
    // Start is called before the first frame update
    void Start()
    {
        canvas = GetComponent<Canvas>();
        mainCamera = Camera.main;
    }

    /// <summary>
    /// Clamps value into InFrom..InEnd, then maps it linearly onto OutFrom..OutEnd; for example,
    /// 1024 in 0..4096 mapped to 0..7 gives 0.25 × 7 = 1.75.
    /// </summary>
    float MapRangeClamp(float value, float InFrom, float InEnd, float OutFrom, float OutEnd)
    {
        value = Mathf.Clamp(value, InFrom, InEnd);
        float OutRun = OutEnd - OutFrom;
        float InRadio = Mathf.Abs(value - InFrom) / Mathf.Abs(InEnd - InFrom);

        return OutFrom + OutRun * InRadio;
    }
    
}
