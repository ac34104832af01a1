/*
 * Drives the look and sound of one animated on/off switch. Each Change flips isOpen, then tweens
 * the background image colour and the slider value and swaps the icon. Click sounds stay muted
 * until the object is "opened": this happens three seconds after scene loading completes, or as
 * soon as the object is disabled. Initial syncing from saved settings therefore makes no sound.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ButtonTrigger : MonoBehaviour
{
    public bool isOpen = true;
    public Image image;
    public Slider slider;
    public AudioClip audioClipOn;
    public AudioClip audioClipOff;

    public Color enableColor = new Color(0f, 0.9647059f, 0.7529412f, .6f);
    public Color disbleColor = new Color(0, 0, 0, 0);

    public Image buttonIcon;
    public Sprite enableIcon;
    public Sprite disableIcon;

    public Color enableIconColor = new Color(0f, 0.9647059f, 0.7529412f, .6f);
    public Color disbleIconColor = new Color(0, 0, 0, 0);

    void Start()
    {
        // Opened is only scheduled if the object is active when loading completes.
        JumpScene.Instance.LoadingCompleteCallBack += ()=> {

            if (this.gameObject.activeSelf) {
                Invoke("Opened", 3f);
            }
            
        };
    }

    /// <summary>
    /// If the object was inactive at load, Opened was never scheduled, so disabling it is what
    /// unmutes later changes.
    /// </summary>
    private void OnDisable()
    {
        opened = true;
    }

    public void Change() {

        isOpen = !isOpen;

        if (isOpen)
        {
            if (opened) {
                AudioManager.Instance.PlayAudioOnce(audioClipOn);            
            }

            // Existing tweens are killed first, so a quick second toggle replaces the running fade
            // instead of competing with it.
            image?.DOKill();
            slider?.DOKill();

            image?.DOColor(enableColor, 0.1f);
            buttonIcon?.transform.DOKill();
            // The icon shrinks to 0.5 over 0.05 s, then its colour and sprite change instantly and
            // it grows back to 1 for on, or to 0.8 for off.
            buttonIcon?.transform.DOScale(0.5f,0.05f).OnComplete(() => {

                buttonIcon.DOColor(enableIconColor,0);
                buttonIcon.sprite = enableIcon;
                buttonIcon.transform.DOScale(1f, 0.05f);
            });

            slider?.DOValue(1f, 0.1f);
        }
        else {
            if (opened)
            {
                AudioManager.Instance.PlayAudioOnce(audioClipOff);
            }
                

            image?.DOKill();
            slider?.DOKill();

            image?.DOColor(disbleColor, 0.1f);
            buttonIcon?.transform.DOKill();
            buttonIcon?.transform.DOScale(0.5f, 0.05f).OnComplete(() => {

                buttonIcon.DOColor(disbleIconColor, 0);
                buttonIcon.sprite = disableIcon;
                buttonIcon.transform.DOScale(0.8f, 0.05f);
            });
                

            slider?.DOValue(0f, 0.1f);
        }
        
    }


    bool opened;
    void Opened() {
        opened = true;
    }
}
