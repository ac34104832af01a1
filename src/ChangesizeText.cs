/*
 * Scales labels with camera zoom along a steeper curve than markers: the mapped value v becomes a
 * scale of (sizeDelta + 0.14·v)^sizePow. It is set once at Start, then updated from controller
 * vectors.
 */
using UnityEngine;

public class ChangesizeText : MonoBehaviour
{
    RectTransform rectTransform;
    Camera mainCamera;
    UnityEngine.UI.Image currentImage;
    float currentCameraSize;
    bool isRenderer;
    SpriteRenderer spriteRenderer;

    public float sizeDelta = 1f;
    public float sizePow = 4f;
    BoxCollider2D boxCollider2D;
    // Start is called before the first frame update
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();

        mainCamera = Camera.main;

        currentImage = GetComponent<UnityEngine.UI.Image>();

        spriteRenderer = GetComponent<SpriteRenderer>();
        
        boxCollider2D = GetComponent<BoxCollider2D>();
        

        currentCameraSize = mainCamera.orthographicSize;

        float value = MapRangeClamp(currentCameraSize, 0, 4096, 0, 7);

        // Subtracting value × -0.14 adds 0.14·value. At size 4096, v = 7, so (1 + 0.98)^4 ≈ 15.37;
        // at size 0 the scale stays 1.
        transform.localScale = new Vector3(Mathf.Pow(sizeDelta - value * -0.14f, sizePow), Mathf.Pow(sizeDelta - value * -0.14f, sizePow),1);



        GameController.Instance.delegate_func += FixUpdate;
    }

    private void OnDestroy()
    {
        if (GameController.Instance != null)
        {
            GameController.Instance.delegate_func -= FixUpdate;
        }
    }



    float MapRangeClamp(float value, float InFrom,float InEnd, float OutFrom,float OutEnd)
    {
        value = Mathf.Clamp(value, InFrom, InEnd);
        float OutRun = OutEnd - OutFrom;
        float InRadio = Mathf.Abs(value - InFrom) / Mathf.Abs(InEnd - InFrom);

        return OutFrom + OutRun * InRadio;
    }

    void FixUpdate(Vector3 vector3)
    {
        // Each pushed vector component is treated as the mapped value and run through the same
        // power curve, not used as a final scale.
        transform.localScale = new Vector3(Mathf.Pow(sizeDelta - vector3.x * -0.14f, sizePow), Mathf.Pow(sizeDelta - vector3.y * -0.14f,  sizePow), 1);

    }


    void Reset() {
        float CameraSize = Camera.main.orthographicSize;

        float value = MapRangeClamp(CameraSize, 0, 4096, 0, 7);

        GetComponent<RectTransform>().transform.localScale = new Vector3(Mathf.Pow(sizeDelta - value * -0.14f, sizePow), Mathf.Pow(sizeDelta - value * -0.14f, sizePow), 1);


    }
}
