using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hint lines that follow the cursor for a number of seconds; isShow false (MouseTipSwitch) keeps them hidden.
/// </summary>
public class MouseTips : MonoBehaviour
{
    public static MouseTips Instance;
    public bool isShow = true;
    public CanvasGroup canvasGroup;
    public Text text;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        transform.position = Input.mousePosition;
    }

    public void StartTips(List<string> tips, float time)
    {
        if (!isShow)
            return;
        text.text = string.Join("\n", tips.ConvertAll(tip => tip.SetTranslation()));
        canvasGroup.alpha = 1;
        CancelInvoke();
        Invoke("ClearTips", time);
    }

    public void ClearTips()
    {
        CancelInvoke();
        canvasGroup.alpha = 0;
    }
}
