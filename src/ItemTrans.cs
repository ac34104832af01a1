/*
 * Scales a list of RectTransforms uniformly from a slider value, with buttons that step the slider
 * by 0.2 within 0 to 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemTrans : MonoBehaviour
{
    public List<RectTransform> ContentList;

    public Slider targetScale;

    public void ChangeScale()
    {
        float tempScale = targetScale.value;
        foreach (var rectTransform in ContentList)
        {
            // The same factor goes on all three axes, so a value of 0 shrinks the items to
            // nothing.
            rectTransform.localScale = new Vector3(tempScale, tempScale, tempScale);
        }
    }

    public void ChangeScaleByClick(bool plus)
    {
        if (plus)
        {
            targetScale.value += 0.2f;
            // Clamped by hand: for example, 0.9 + 0.2 = 1.1 becomes 1. ChangeScale then applies
            // the result explicitly.
            if (targetScale.value > 1)
            {
                targetScale.value = 1;
            }
        }
        else
        {
            targetScale.value -= 0.2f;
            if (targetScale.value < 0)
            {
                targetScale.value = 0;
            }
        }
        JEngine.Core.Log.Print(plus);
        JEngine.Core.Log.Print(targetScale.value);
        ChangeScale();
    }
}
