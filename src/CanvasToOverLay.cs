/*
 * Forces the attached Canvas into screen-space overlay rendering at startup.
 */
using UnityEngine;

public class CanvasToOverLay : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
    }
}
