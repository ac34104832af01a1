/*
 * Selects the screen-capture mode of the cvAutoTrack tracker from a UI choice: 0 picks BitBlt
 * capture and 1 picks DX11 capture. OnAutoMapTypeChanged applies the choice at once and stores it
 * in captureMode. The initComplete handler registered in Start reapplies the stored choice when the
 * tracker finishes initialising, so a choice made before then is kept. Every call is skipped
 * unless the tracker reports its library loaded.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AutoMapTypeSwitch : MonoBehaviour
{
    public AudioClip ClickedSound;
    public AudioClip ClickedSoundSwitch;
    /// <summary>
    /// The last chosen mode, 0 by default, so BitBlt is applied at init if nothing was chosen.
    /// Values other than 0 and 1 change nothing.
    /// </summary>
    int captureMode = 0;

    private void Start()
    {
        cvAutoTrackCSharpImpl.cvAutoTrack.Instance.initComplete += delegate
        {
            switch (captureMode)
            {
                case 0:
                    if (cvAutoTrackCSharpImpl.cvAutoTrack.Instance.IsLoadLibrary)
                    {
                        cvAutoTrackCSharpImpl.cvAutoTrack.Instance.SetUseBitbltCaptureMode();
                    }
                    break;
                case 1:
                    if (cvAutoTrackCSharpImpl.cvAutoTrack.Instance.IsLoadLibrary)
                    {
                        cvAutoTrackCSharpImpl.cvAutoTrack.Instance.SetUseDx11CaptureMode();
                    }
                    break;
            }
        };
    }
    public void OnClick(BaseEventData eventData)
    {
        AudioManager.Instance.PlayAudioOnce(ClickedSound);
    }
    /// <summary>
    /// 自动地图类型选择监听
    /// </summary>
    /// <param name="mode"></param>
    public void OnAutoMapTypeChanged(int mode)
    {
        captureMode = mode;
        AudioManager.Instance.PlayAudioOnce(ClickedSoundSwitch);
        switch (mode)
        {
            case 0:
                if (cvAutoTrackCSharpImpl.cvAutoTrack.Instance.IsLoadLibrary)
                {
                    cvAutoTrackCSharpImpl.cvAutoTrack.Instance.SetUseBitbltCaptureMode();
                }
                break;
            case 1:
                if (cvAutoTrackCSharpImpl.cvAutoTrack.Instance.IsLoadLibrary)
                {
                    cvAutoTrackCSharpImpl.cvAutoTrack.Instance.SetUseDx11CaptureMode();
                }
                break;
        }
    }
}
