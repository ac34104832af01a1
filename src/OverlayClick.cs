/*
 * Gives the Image its own material and uses DOTween to fade its "width" and "alpha" properties on
 * each hover change. The hover tip is shown only while Click has not toggled clicked on.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class OverlayClick : MonoBehaviour
{
    public Material material;
    public Color color;
    private bool hovered = false;
    private bool clicked = false;
    // Start is called before the first frame update
    void Start()
    {
        // The new material is built only from the shader, so the tweens leave the shared asset
        // alone. Because its property values start unset, color and width are set here.
        material = new Material(material.shader);
        material.SetColor("Color1", color);
        material.SetFloat("width", 0);
        GetComponent<UnityEngine.UI.Image>().material = material;
    }

    public void Hover(bool isHovered)
    {
        // The early return keeps repeated calls with the same state from restarting the tweens and
        // tips.
        if (hovered == isHovered) return;
        hovered = isHovered;
        material.DOFloat(hovered? 0.002f : 0, "width", 0.5f);
        material.DOFloat(hovered ? 1f : 0f, "alpha", 0.5f);
        if (!clicked)
        {
            MouseTips.Instance.ClearTips();
            if (hovered)
                MouseTips.Instance.StartTips(new List<string>() { "左键点击查看地下地形" }, 10);
        }
    }

    public void Click()
    {
        Debug.Log("Clicked");
        clicked = !clicked;
    }
}
