/*
 * Scales this object with camera zoom: the size is set once from the orthographic size, then
 * updated from vectors pushed by GameController.
 */
using UnityEngine;

public class Changesize : MonoBehaviour
{
    Camera mainCamera;
    float currentCameraSize;

    public float sizeDelta = 1f;

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = Camera.main;
        currentCameraSize = mainCamera.orthographicSize;

        // The orthographic size 0..4096 maps to 0..7; for example, size 2048 gives 3.5, and with
        // sizeDelta 1 the scale is (3.5, 3.5, 1).
        float value = MapRangeClamp(currentCameraSize,0,4096,0,7);

        transform.localScale = new Vector3(value * sizeDelta, value * sizeDelta, 1);

        // Each frame vector from the controller becomes the new scale directly; OnDestroy removes
        // the handler, and only if the controller still exists.
        GameController.Instance.delegate_func  += FixUpdate;
    }

    private void OnDestroy()
    {
        if (GameController.Instance != null)
        {
            GameController.Instance.delegate_func -= FixUpdate;
        }
    }


    float MapRangeClamp(float value, float InFrom, float InEnd, float OutFrom, float OutEnd)
    {
        value = Mathf.Clamp(value, InFrom, InEnd);
        float OutRun = OutEnd - OutFrom;
        float InRadio = Mathf.Abs(value - InFrom) / Mathf.Abs(InEnd - InFrom);

        return OutFrom + OutRun * InRadio;
    }

    void FixUpdate(Vector3 vector3)
    {
        transform.localScale = vector3 * sizeDelta;

    }

    /// <summary>
    /// Reset is the Unity editor message run when the component is reset, and it reapplies the
    /// zoom-based scale.
    /// </summary>
    void Reset() {
        float CameraSize = Camera.main.orthographicSize;

        float value = MapRangeClamp(CameraSize, 0, 4096, 0, 7);

        GetComponent<RectTransform>().transform.localScale = new Vector3(value * sizeDelta, value * sizeDelta, 1);
    }

}
