/*
 * Sound on/off toggle: at start a stored false flag triggers one Switch that mutes, and each
 * Switch flips the button, stores the flag and mutes or unmutes AudioManager's source.
 */
using UnityEngine;

public class SoundSwitch : MonoBehaviour
{
    public static SoundSwitch Instance;
    public ButtonTrigger buttonTrigger;
    public bool isOpen = true;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (!PlayerPref.HasKey("soundVisible"))
        {
            PlayerPref.SetBool("soundVisible", isOpen);
            return;
        }

        if (!PlayerPref.GetBool("soundVisible"))
            Switch();
    }

    public void Switch()
    {
        isOpen = !isOpen;
        buttonTrigger.Change();
        PlayerPref.SetBool("soundVisible", isOpen);
        AudioManager.Instance.audioSource.mute = !isOpen;
    }
}
