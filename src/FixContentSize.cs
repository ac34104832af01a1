/*
 * Resizes the filter list when the BX panel opens or closes: each OpenClose23 switches the content
 * height between size2 (panel closed) and size3 (panel open).
 */
using DG.Tweening;
using UnityEngine;

public class FixContentSize : MonoBehaviour
{
    public RectTransform content;
    public float size2;
    public float size3;
    private bool isOpen;

    public void OpenClose23()
    {
        isOpen = !isOpen;
        content.DOSizeDelta(new Vector2(content.sizeDelta.x, isOpen ? size3 : size2), 0.33f);
    }
}
