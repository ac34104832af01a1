/*
 * Shows or hides the teleport map layers by moving their RectTransforms to local Z 0 when shown
 * and Z 1000 when hidden, and saves the choice under telVisible. Start saves the default on first
 * run; otherwise it calls Switch once to restore a saved hidden state, which also flips the button
 * trigger to match.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TeleportSwitch : MonoBehaviour
{
    public static TeleportSwitch Instance;
    public RectTransform[] canvas;
    public ButtonTrigger buttonTrigger;
    public bool isOpen = true;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (!PlayerPref.HasKey("telVisible"))
        {
            PlayerPref.SetBool("telVisible", isOpen);
            return;
        }

        if (!PlayerPref.GetBool("telVisible"))
            Switch();
    }

    public void Switch()
    {
        isOpen = !isOpen;
        buttonTrigger.Change();
        PlayerPref.SetBool("telVisible", isOpen);
        if (isOpen)
        {
            foreach (var item in canvas)
            {
                // Duration 0 makes the move immediate.
                item.DOLocalMoveZ(0, 0);
            }
        }
        else
        {
            foreach (var item in canvas)
            {
                item.DOLocalMoveZ(1000, 0);
            }
        }
    }
}
