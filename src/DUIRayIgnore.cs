/*
 * Raycast filter that rejects every point, so pointer hits pass through this UI element.
 */
using UnityEngine;

/// <summary>
/// 忽略射线
/// </summary>
public class DUIRayIgnore : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return false;
    }
}
