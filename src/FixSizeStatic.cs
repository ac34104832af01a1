/*
 * Scales a static POI with camera zoom and tracks visibility in its tag: POIStaticV while visible,
 * POIStatic otherwise. While visible, FixUpdate follows GameController's broadcast scale times
 * sizeDelta and sizeDeltaMulti. ClickPOI multiplies or divides sizeDelta by 1.2 on select and
 * deselect and then calls ReUpdate. Unlike FixSize, it touches no collider or icon refresh and
 * ignores click state.
 */
using UnityEngine;

public class FixSizeStatic : MonoBehaviour
{
    Camera mainCamera;
    public float sizeDelta = 1;
    public float sizeDeltaMulti = 1;
    float currentCameraSize;
    public BoxCollider2D boxCollider2D;
    public POIObj pOIObj;
    public Transform transformSelf;

    Vector3 currentSize;
    // Start is called before the first frame update
    void Start()
    {
        mainCamera = Camera.main;
        currentCameraSize = mainCamera.orthographicSize;

        var scale = MapRangeClamp(currentCameraSize,0,4096,0,7);
        transformSelf.localScale = currentSize = new Vector3(scale, scale, 1); 

    }
    
    private void OnBecameVisible()
    {
        // The tag guard prevents double subscription when visibility events repeat.
        if (transformSelf.tag != "POIStaticV")
        {
            transformSelf.tag = "POIStaticV";
            ReUpdate();
            GameController.Instance.delegate_func += FixUpdate;
        }
    }

    private void OnBecameInvisible()
    {
        // GameController may already be gone, so removal is skipped when Instance is null.
        if (transformSelf.tag != "POIStatic")
        {
            transformSelf.tag = "POIStatic";
            if(GameController.Instance != null ) GameController.Instance.delegate_func -= FixUpdate;
        }
    }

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
        currentSize = vector3;
        transformSelf.localScale = vector3 * sizeDelta * sizeDeltaMulti;
    }
    
    /// <summary>
    /// Example: camera size 0 maps to scale 0, so the POI has zero size whatever sizeDelta is.
    /// </summary>
    public void ReUpdate()
    {
        currentCameraSize = mainCamera.orthographicSize;
        var scale = MapRangeClamp(currentCameraSize,0,4096,0,7) * sizeDelta * sizeDeltaMulti;
        transformSelf.localScale = currentSize = new Vector3(scale, scale, 1); 
    }
    
    void Reset()
    {
        float camSize = Camera.main.orthographicSize;
	
        var scale = MapRangeClamp(camSize,0,4096,0,7);
        transform.GetComponent<Transform>().localScale = new Vector3(scale, scale, 1); 
    }
}
