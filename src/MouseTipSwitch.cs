/*
 * Keeps the mouse-tip toggle, MouseTips visibility, the button state and the saved preference in
 * agreement.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class MouseTipSwitch : MonoBehaviour
{
    public static MouseTipSwitch Instance;
    public bool isOpen = true;
    public ButtonTrigger buttonTrigger;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // The first run saves the default isOpen. Later runs call Switch only when false was
        // saved, which turns tips off because isOpen starts true.
        if (!PlayerPref.HasKey("mouthTipVisible"))
        {
            PlayerPref.SetBool("mouthTipVisible", isOpen);
            return;
        }
        if (!PlayerPref.GetBool("mouthTipVisible"))
        {
            Switch();
        }
    }

    public void Switch()
    {
        isOpen = !isOpen;
        MouseTips.Instance.isShow = isOpen;
        // Clears tips already shown, so turning tips off removes any that are still visible.
        MouseTips.Instance.ClearTips();
        buttonTrigger.Change();
        PlayerPref.SetBool("mouthTipVisible", isOpen);

    }
}
