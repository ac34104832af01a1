/*
 * Gathers what a map marker needs at Start: the camera, a sibling transform, its sprite, its
 * collider, and the point count and zoom level from an ancestor.
 */
using UnityEngine;

public class ChangeCanvasSize : MonoBehaviour
{
    Transform rectTransform;
    Transform childrenTransform;
    Camera mainCamera;
    UnityEngine.UI.Image currentImage;
    bool isRenderer;
    SpriteRenderer spriteRenderer;
    int poiCount;

    polymerization parentPolymerization;
    BoxCollider2D boxCollider2D;

    public bool isPol = true;
    public bool isCanLook = true;

    float MathLevel;
    // Start is called before the first frame update
    void Start()
    {
        rectTransform = transform;
        mainCamera = Camera.main;
        // The parent must have a child named "Children"; otherwise Find returns null and reading
        // its transform throws.
        childrenTransform = transform.parent.Find("Children").transform;
        spriteRenderer = GetComponent<SpriteRenderer>();
        // polymerization must be on this object or an ancestor, because GetComponentInParent
        // searches upward from this object.
        poiCount = GetComponentInParent<polymerization>().pois.list.Length;
        parentPolymerization = GetComponentInParent<polymerization>();
        boxCollider2D = GetComponent<BoxCollider2D>();
        // The zoom threshold halves per layer from 4096; for example, zoomLayer 3 gives 4096 / 2²
        // = 1024.
        MathLevel = 4096 / Mathf.Pow(2, parentPolymerization.zoomLayer - 1);
    }
    
    float MapRangeClamp(float value, float InFrom, float InEnd, float OutFrom, float OutEnd)
    {
        value = Mathf.Clamp(value, InFrom, InEnd);
        float OutRun = OutEnd - OutFrom;
        float InRadio = Mathf.Abs(value - InFrom) / Mathf.Abs(InEnd - InFrom);

        return OutFrom + OutRun * InRadio;
    }
}
