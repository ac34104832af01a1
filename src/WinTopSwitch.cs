/*
 * Stores and applies the window's top setting: Start calls Switch when the stored flag is true,
 * and Switch flips the state, the button, the stored flag and WinSetting's top mode.
 */
using UnityEngine;

public class WinTopSwitch : MonoBehaviour
{
    public static WinTopSwitch Instance;
    public ButtonTrigger buttonTrigger;
    public bool isOpen = false;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (!PlayerPref.HasKey("WinTopSwitch"))
        {
            PlayerPref.SetBool("WinTopSwitch", isOpen);
            return;
        }

        // isOpen starts false, so one Switch brings it to the stored true.
        if (PlayerPref.GetBool("WinTopSwitch"))
            Switch();
    }

    public void Switch()
    {
        isOpen = !isOpen;
        buttonTrigger.Change();
        PlayerPref.SetBool("WinTopSwitch", isOpen);
        WinSetting.Instance.SetTop(isOpen);
    }
}
