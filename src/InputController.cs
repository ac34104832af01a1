/*
 * Shows a text-entry popup that fades in as soon as it starts and destroys itself once it has
 * faded out. Enter closes it and passes the field's text to callback, while Escape closes it
 * without calling back. Both keys are handled only while the popup is the topmost entry in
 * PopTipsManager's PopupList.
 */
using DG.Tweening;
using JEngine.Core;
using System;
using UnityEngine;
using UnityEngine.UI;

public class InputController : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public InputField inputField;
    public Text placeholder;
    private bool isOpen;
    public Action<string> callback;
 
    public AudioClip audioOn;
    public AudioClip audioOff;
    private void Start()
    {
        AudioManager.Instance.audioSource.PlayOneShot(audioOn);
        canvasGroup.alpha = 0;
        OpenClose(true);
    }
    public void PlayAudioOnce(AudioClip audioClip)
    {
        AudioManager.Instance.PlayAudioOnce(audioClip);
    }
    /// <summary>
    /// Runs when the fade tween completes, and only a finished fade-out destroys the object, so it
    /// stays alive for 0.2 s after closing.
    /// </summary>
    public void Complete(bool b)
    {
        if (!b)
        {
            DestroyImmediate(this.gameObject);
        }
    }

    public void OpenClose(bool b,bool cb = false)
    {
        isOpen = b;
        if (b)
        {
            PopTipsManager.Instance.PopupList.Add(this.gameObject);
        }
        else
        {
            PopTipsManager.Instance.PopupList.Remove(this.gameObject);
            PopTipsManager.Instance.Cancle();
        } 
        DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, b ? 1 : 0, 0.2f).onComplete = () => Complete(b);
        // callback receives inputField.text as it is at the moment of closing.
        if (cb && !b && callback != null)
        {     
            callback(inputField.text); 
        }
    }
    public void Close(bool callback = false)
    {
        OpenClose(false, callback);
    }

    private void LateUpdate()
    {
        if (PopTipsManager.Instance.canEsc && PopTipsManager.Instance.PopupList.Count != 0 && PopTipsManager.Instance.PopupList.LastIndexOf(this.gameObject) == PopTipsManager.Instance.PopupList.Count - 1)
        {
            try
            {
                // Turns camera control off while the popup is open. Unlike DrawController, it does
                // not wait for the mouse button to be released.
                if (Camera.main.GetComponent<cameraController>().canDo == isOpen)
                {
                    Camera.main.GetComponent<cameraController>().SetCanDo1(!isOpen);
                }
            }
            catch
            {
            }
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                Close(true);
                AudioManager.Instance.audioSource.PlayOneShot(audioOff);
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                OpenClose(false);             
                AudioManager.Instance.audioSource.PlayOneShot(audioOff);
            }
        }
    }
}
