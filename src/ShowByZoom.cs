/*
 * Holds a zoom range and alpha settings and, one second after Start, copies them into each
 * ShowByZoomTMP child and refreshes it.
 */
using UnityEngine;

public class ShowByZoom : MonoBehaviour
{
    public float min = 256, max = 4096;
    public bool isAlpha;
    public float alphaIndex;
    private Camera m_camera;
    private CanvasGroup canvasGroup;
    void Start()
    {
        m_camera = Camera.main;
        Invoke(nameof(SetChildZoom), 1);
    }

    public void SetChildZoom()
    {
        // An exception from any child silently skips the rest.
        try
        {
            ShowByZoomTMP[] sByZoomTMPs = GetComponentsInChildren<ShowByZoomTMP>();

            foreach (var item in sByZoomTMPs)
            {
                item.min = min;
                item.max = max;
                item.alphaIndex = alphaIndex;
                item.isAlpha = isAlpha;
                item.FixUpdate(Vector3.zero);
            }
        }
        catch
        {
        }
    }
}
