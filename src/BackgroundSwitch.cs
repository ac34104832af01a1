/*
 * Singleton toggle where isOpen true turns background running off; Switch flips it, animates the
 * linked switch, and saves the inverse as "runInBackground".
 */
using UnityEngine;

public class BackgroundSwitch : MonoBehaviour
{
    public static BackgroundSwitch Instance;
    public ButtonTrigger buttonTrigger;
    public bool isOpen = false;
    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        PlayerPref.SetBool("runInBackground", true);
    }

    public void Switch() {
        isOpen = !isOpen;

        Application.runInBackground = !isOpen;

        buttonTrigger.Change();
        
        PlayerPref.SetBool("runInBackground", !isOpen);
    }
}
