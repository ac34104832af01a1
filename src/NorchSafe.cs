/*
 * Once at Start, insets the RectTransform on both sides by the larger horizontal safe-area margin.
 * For example, width 2400 with xMin 80 and xMax 2360 gives 80.
 */
using UnityEngine;

public class NorchSafe : MonoBehaviour
{
    DeviceOrientation m_orientation;

    void Start()
    {
        m_orientation = Input.deviceOrientation;
        float overlap = Screen.width - Screen.safeArea.xMax;
        float padding = Mathf.Max(Screen.safeArea.xMin, overlap);
        GetComponent<RectTransform>().offsetMin = new Vector2(padding, 0);
        GetComponent<RectTransform>().offsetMax = new Vector2(-padding, 0);
    }
}
