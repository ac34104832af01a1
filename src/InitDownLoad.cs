/*
 * Hands this scene's slider and text to DownloadJson, sets its version label from the app version,
 * then starts downloading.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class InitDownLoad : MonoBehaviour
{
    public Slider slider;
    public TranslationText text;

    private void Start()
    {
        DownloadJson.Instance.slider = slider;
        DownloadJson.Instance.vs = "Beta" + Application.version;
        DownloadJson.Instance.text = text;
        DownloadJson.Instance.StartDownload();
    }
}
