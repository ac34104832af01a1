/*
 * Shows a POI and enables its collider only while the main camera's orthographic size lies in
 * (min, max], hiding it and disabling the collider otherwise, and calls
 * GameController.SyncTransforms after each change. FixUpdate is attached to
 * GameController.delegate_func while the sprite is visible, so each broadcast re-checks the range;
 * it is detached when the sprite becomes invisible or is disabled.
 */
using UnityEngine;

public class ShowByZoomSprite : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    public SpriteRenderer childSpriteRenderer;
    public float min = 256, max = 4096;
    private BoxCollider2D boxCollider2D;
    //当前camera
    private Camera m_camera;
    private POIObj pOIObj;

    void Start()
    {
        m_camera = Camera.main;
        spriteRenderer = GetComponent<SpriteRenderer>();
        boxCollider2D = GetComponent<BoxCollider2D>();
        pOIObj = GetComponent<POIObj>();
        try
        {
            //第一个在相机范围内时
            min = transform.parent.GetComponent<ShowByZoom>().min;
            max = transform.parent.GetComponent<ShowByZoom>().max;
            OnBecameVisible();
        }
        catch
        {

        }
    }

    private void OnBecameVisible()
    {
        // min is exclusive and max inclusive: with 256 and 4096, a size of 256 hides, 4096 shows
        // and 4097 hides.
        if (min < m_camera.orthographicSize && m_camera.orthographicSize <= max)
        {
            pOIObj.alphaMulti = 1;
            pOIObj.staticTime = true;
            pOIObj.SetAlpha();

            boxCollider2D.enabled = true;
            //音视频回复可点
            GameController.Instance.SyncTransforms();

        }
        else if (min >= m_camera.orthographicSize || max < m_camera.orthographicSize)
        {
            pOIObj.alphaMulti = 0;
            pOIObj.staticTime = true;
            pOIObj.SetAlpha();
            boxCollider2D.enabled = false;
            //音视频不可点
            GameController.Instance.SyncTransforms();
        }

        // Start also calls this, so a handler added there is not added twice.
        GameController.Instance.delegate_func -= FixUpdate;
        GameController.Instance.delegate_func += FixUpdate;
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

    public void FixUpdate(Vector3 vector3)
    {
        // Acts only on a change, from 0 when in range or from 1 when out of range, so repeated
        // calls at the same zoom do nothing.
        if (pOIObj.alphaMulti == 0 && min < m_camera.orthographicSize && m_camera.orthographicSize <= max)
        {
            pOIObj.alphaMulti = 1;
            pOIObj.SetAlpha();


            boxCollider2D.enabled = true;
            //更新不带这个孩子的transform
            GameController.Instance.SyncTransforms();
        }
        else if (pOIObj.alphaMulti == 1)
        {
            if (min >= m_camera.orthographicSize || max < m_camera.orthographicSize)
            {
                pOIObj.alphaMulti = 0;
                pOIObj.SetAlpha();
                boxCollider2D.enabled = false;
                //更新不带这个孩子的transform
                GameController.Instance.SyncTransforms();
            }
        }

    }
}
