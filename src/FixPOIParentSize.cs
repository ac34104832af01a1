/*
 * Recomputes the referenced FixSize's scale each time this object becomes visible.
 */
using UnityEngine;

public class FixPOIParentSize : MonoBehaviour
{
    public SpriteRenderer fixSize;
    private void OnBecameVisible()
    {
        fixSize.GetComponent<FixSize>().ReUpdate();
    }
}
