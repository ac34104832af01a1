using UnityEngine;

/// <summary>
/// While open, the camera follows the tracked player position (AutoMapSwitch reads isOpen).
/// </summary>
public class AutoMapEx1 : MonoBehaviour
{
    public static AutoMapEx1 Instance;
    public ButtonTrigger buttonTrigger;
    public bool isOpen = true;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (!PlayerPref.HasKey("AutoMapEx1"))
        {
            PlayerPref.SetBool("AutoMapEx1", isOpen);
            return;
        }

        if (!PlayerPref.GetBool("AutoMapEx1"))
            Switch();
    }

    public void Switch()
    {
        isOpen = !isOpen;
        buttonTrigger.Change();
        PlayerPref.SetBool("AutoMapEx1", isOpen);
    }
}
