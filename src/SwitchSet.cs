/*
 * Plays the click sound. The two overloads let it be bound both to event-trigger callbacks that
 * pass BaseEventData and to plain button clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SwitchSet : MonoBehaviour
{
    public AudioClip ClickedSound;
    public AudioClip ClickedSoundSwitch;

    public void OnClick(BaseEventData eventData)
    {
        AudioManager.Instance.PlayAudioOnce(ClickedSound);
    }

    public void OnClick()
    {
        AudioManager.Instance.PlayAudioOnce(ClickedSound);
    }

}
