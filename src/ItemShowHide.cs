/*
 * Slides a side panel in and out with DOTween and cycles it through three modes held in two flags
 * saved through PlayerPref. Click advances the mode. The WillOpen/Open and WillClose/Close methods
 * are driven by hover callbacks, Update and delayed Invoke calls, and they show the panel
 * temporarily only while isOpen is false and isOpen2 is true. Collapsed means pivot X 1 at
 * anchored X 0, and expanded means pivot X 0 at anchored X 20, each tweened over 0.33 s. Timers
 * are scheduled and cancelled by method name, so renaming Open, Open2, Close, Close2 or WillClose
 * breaks them silently.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ItemShowHide : MonoBehaviour
{
    public RectTransform Content;

    public Image image;
    public GameObject LeftAutoShow;

    public AudioClip audioClipOn;
    public AudioClip audioClipOff;
    public Sprite PaiMon_On;
    public Sprite PaiMon_Off;

    public TranslationText text;
    /// <summary>
    /// The two flags together encode the mode: both true is expanded; false with true allows hover
    /// open and close; true with false stays collapsed, because Open needs isOpen2 and Close needs
    /// !isOpen.
    /// </summary>
    private bool isOpen = true;
    private bool isOpen2 = true;
    /// <summary>
    /// True from a hover open until Update sees the cursor back inside the screen.
    /// </summary>
    private bool Opening;
    /// <summary>
    /// Set while a close request is pending; the parameterless WillClose checks it, so a cancelled
    /// request does not collapse the panel.
    /// </summary>
    private bool willClose;

    private void Awake()
    {
        // The mode is applied only once saves have loaded. Click stores the flags before advancing
        // them, so replaying Click on the stored pair reproduces the mode last shown. With no
        // save, both flags default to false and Click lands on both true, the expanded mode.
        PlayerPref.loadSaveComplate += () =>
        {
            isOpen = PlayerPref.GetBool("MainOpen", false);
            isOpen2 = PlayerPref.GetBool("MainOpen2", false);
            Click();
        };
    }

    public void Click()
    {
        // Stores the pre-change state, which the load handler relies on.
        PlayerPref.SetBool("MainOpen", isOpen);
        PlayerPref.SetBool("MainOpen2", isOpen2);
        // Cycle: (true, true) to (false, true) to (true, false) and back to (true, true).
        if (isOpen && isOpen2)
        {
            isOpen = false;
            isOpen2 = true;
            text.ReSetText("切换关闭");
            LeftAutoShow.SetActive(false);
            AudioManager.Instance.audioSource.PlayOneShot(audioClipOff);
            
            image.sprite = PaiMon_Off;
            Content.DOPivotX(1, 0.33f);
            Content.DOAnchorPosX(0, 0.33f);
        }
        else if (isOpen2)
        {
            isOpen = true;
            isOpen2 = false;
            text.ReSetText("切换常显");
            LeftAutoShow.SetActive(true);
            AudioManager.Instance.audioSource.PlayOneShot(audioClipOff);
            
            image.sprite = PaiMon_Off;
            Content.DOPivotX(1, 0.33f);
            Content.DOAnchorPosX(0, 0.33f);
        }
        else
        {
            isOpen = true;
            isOpen2 = true;
            text.ReSetText("切换自动");
            LeftAutoShow.SetActive(false);
            AudioManager.Instance.audioSource.PlayOneShot(audioClipOn);
            
            image.sprite = PaiMon_On;
            Content.DOPivotX(0, 0.33f);
            Content.DOAnchorPosX(20, 0.33f);
        }
    }
    /// <summary>
    /// Re-applies only the position for the current mode; sprite, label and sound are left alone.
    /// </summary>
    public void ReSize()
    {
        if (isOpen && isOpen2)
        {
            Content.DOPivotX(0, 0.33f);
            Content.DOAnchorPosX(20, 0.33f);
        }
        else
        {
            Content.DOPivotX(1, 0.33f);
            Content.DOAnchorPosX(0, 0.33f);
        }
    }
    
    public void WillOpen(bool b)
    {
        if (b)
        {
            Invoke("Open", 0.1f);
        }
        else
        {
            // A scheduled Open is kept when the cursor is at or left of x 0, so pushing against
            // the left edge still opens the panel.
            if (Input.mousePosition.x > 0)
            {
                CancelInvoke("Open");
            }
        }
    }

    public void WillOpen2()
    {
        Invoke("Open2", 0.1f);
    }
    /// <summary>
    /// Opens only with the cursor at x &lt;= 0, against the left edge, and only while isOpen2 is
    /// true.
    /// </summary>
    public void Open2()
    {
        if (isOpen2 && Input.mousePosition.x <= 0)
        {
            Opening = true;
            image.sprite = PaiMon_On;
            Content.DOPivotX(0, 0.33f);
            Content.DOAnchorPosX(20, 0.33f);
            LeftAutoShow.SetActive(false);
            // One second later, Close2 collapses the panel again only if the cursor has left the
            // screen rectangle by then.
            Invoke("Close2", 1);
        }
    }
    public void Open()
    {
        if (isOpen2)
        {
            Opening = true;
            image.sprite = PaiMon_On;
            Content.DOPivotX(0, 0.33f);
            Content.DOAnchorPosX(20, 0.33f);
            LeftAutoShow.SetActive(false);
            Invoke("Close2", 1);
        }
    }

    public void WillClose(bool b)
    {
        if (b)
        {
            willClose = true;
            // A close is scheduled only with the cursor right of x 0; at the left edge the panel
            // stays open.
            if (Input.mousePosition.x > 0)
            {
                Invoke("Close", 0.5f);
            }
        }
        else
        {
            willClose = false;
            CancelInvoke("Close");
        }
    }
    public void WillClose()
    {
        // Closes only when a close is still requested and the cursor is strictly inside the
        // screen.
        if (willClose && Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width &&
            Input.mousePosition.y > 0 && Input.mousePosition.y < Screen.height)
        {
            Close();
        }
    }
    public void Close()
    {
        // Close and Close2 do nothing while isOpen is true, so only the (false, true) mode
        // collapses when hover ends.
        if (!isOpen)
        {
            Opening = false;
            image.sprite = PaiMon_Off;
            Content.DOPivotX(1, 0.33f);
            Content.DOAnchorPosX(0, 0.33f);
            LeftAutoShow.SetActive(true);
        }
    }
    public void Close2()
    {
        if (!(Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width && Input.mousePosition.y > 0 && Input.mousePosition.y < Screen.height))
        {
            if (!isOpen)
            {
                Opening = false;
                
                    image.sprite = PaiMon_Off;
                Content.DOPivotX(1, 0.33f);
                Content.DOAnchorPosX(0, 0.33f);
                LeftAutoShow.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Expanding here changes only the pivot, leaves anchored X as it was, and ignores the mode
    /// flags.
    /// </summary>
    public void OpenClose(bool b)
    {
        if (b)
        {
            Content.DOPivotX(0, 0.33f);
            LeftAutoShow.SetActive(false);
        }
        else
        {
            if (!isOpen)
            {
                
                Content.DOPivotX(1, 0.33f);
                Content.DOAnchorPosX(0, 0.33f);
                LeftAutoShow.SetActive(true);
            }
        }
    }
    public void CheckAnchor()
    {
        // The sprite doubles as state: the Off sprite means collapsed, so the position is
        // re-snapped only in that case.
        if (image.sprite == PaiMon_Off)
        {
            Content.DOPivotX(1, 0.33f);
            Content.DOAnchorPosX(0, 0.33f);
        }
    }
    private void Update()
    {
        if (Opening)
        {
            // Once the cursor is inside the screen after a hover open, the parameterless WillClose
            // check runs 0.5 s later.
            if (Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width &&
                Input.mousePosition.y > 0 && Input.mousePosition.y < Screen.height)
            {
                Opening = false;
                Invoke("WillClose",0.5f);
            }
        }
    }
}
