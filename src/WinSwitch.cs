using UnityEngine;

/// <summary>
/// Overlay mode over the game window. It starts off (WinMode is written false at start) and flips only
/// when WinSetting.SetWinMode reports the new state.
/// </summary>
public class WinSwitch : MonoBehaviour
{
    public static WinSwitch Instance;
    public ButtonTrigger buttonTrigger;
    public bool isOpen = false;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        PlayerPref.SetBool("WinMode", isOpen);
    }

    public void Switch()
    {
        if (WinSetting.Instance.SetWinMode(!isOpen) == isOpen)
            return;
        isOpen = !isOpen;
        buttonTrigger.Change();
        PlayerPref.SetBool("WinMode", isOpen);
    }
}
