/*
 * Scales a click marker with camera zoom. Start maps the orthographic size to a scale, and after
 * that the marker follows the Vector3 that GameController's delegate_func pushes, staying
 * subscribed only while enabled.
 */
using UnityEngine;

public class FixClick : MonoBehaviour
{
    Camera mainCamera;
    
    public SpriteRenderer spriteRenderer;

    float currentCameraSize;

    void Start()
    {
        mainCamera = Camera.main;
        currentCameraSize = mainCamera.orthographicSize;
        var scale = MapRangeClamp(currentCameraSize,0,4096,0,7);
        transform.localScale = new Vector3(scale, scale, 1); 
        GameController.Instance.delegate_func += FixUpdate;
    }
    // Start subscribes the first time; a later enable after a disable subscribes again.
    private void OnEnable()
    {
        if (mainCamera != null) GameController.Instance.delegate_func += FixUpdate;
    }
    private void OnDisable()
    {
        if(GameController.Instance != null) GameController.Instance.delegate_func -= FixUpdate;
    }
    
    /// <summary>
    /// Linear map after clamping to the input range; e.g. camera size 1024 in 0..4096 gives alpha
    /// 0.25, so 0 + 7 * 0.25 = 1.75.
    /// </summary>
    float MapRangeClamp(float value, float InFrom, float InEnd, float OutFrom, float OutEnd)
    {
        value = Mathf.Clamp(value, InFrom, InEnd);
        var rangeA = Mathf.Abs(InEnd - InFrom);
        var rangeAValue = Mathf.Abs(value - InFrom);
        var alpha = rangeAValue / rangeA;
        return OutFrom + (OutEnd-OutFrom) * alpha;
    }

    private void FixUpdate(Vector3 vector3)
    {
        transform.localScale = vector3;
    }
    
    /// <summary>
    /// Editor Reset callback: applies the same zoom scale when the component is added or reset.
    /// </summary>
    void Reset()
    {
        float camSize = Camera.main.orthographicSize;
	
        var scale = MapRangeClamp(camSize,0,4096,0,7);
        transform.GetComponent<Transform>().localScale = new Vector3(scale, scale, 1); 
    }
}
