/*
 * Runs a login popup that fades in on start and sends the entered account and password to
 * GitFunction.Instance.Login. On success it closes and destroys itself; on error it shows a
 * translated failure tip. Register and LoginQuest open external web pages only after the user
 * confirms a dialog. Enter and Escape are handled only while the popup is topmost in
 * PopTipsManager's PopupList.
 */
using DG.Tweening;
using JEngine.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LoginController : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public CanvasScaler canvasScaler;
    public InputField account;
    public InputField password;
    private bool isOpen;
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
    public void Complete(bool b)
    {
        if (!b)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Fades with DOFade over 0.2 s. Complete destroys the object only after a fade-out, so the
    /// panel is gone 0.2 s after loginSuccess runs.
    /// </summary>
    public void OpenClose(bool b)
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
        canvasGroup.DOFade(b ? 1 : 0, 0.2f).onComplete = () => Complete(b);
    }
    public void Register()
    {
        // The first action runs only if the user confirms; null is passed for the cancel case.
        Utils.DoubleTips("将打开浏览器访问，确认吗？", () =>
          {
              Application.OpenURL("https://gitee.com/signup");
          }, null);
       
    }
    public void LoginQuest()
    {
        Utils.DoubleTips("将打开浏览器访问，确认吗？", () =>
        {
            Application.OpenURL("https://support.example/products/faq");
        }, null);

    }
    public void Login()
    {
        GitFunction.Instance.Login(account.text, password.text, loginSuccess, loginError);
    }
    public void loginSuccess()
    {
        OpenClose(false);
    }
    /// <summary>
    /// Logs the raw response, and always shows the same translated message whatever the response
    /// holds.
    /// </summary>
    public void loginError(string res)
    {
        Debug.Log(res);    
        var resJSON = JObject.Parse(res);

        TipsController tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab")).GetComponent<TipsController>();
        tips.SetText(CommonTools.SetTranslation("向Gitee请求授权失败，登录失败！\n提示：请不要使用游戏账号登录！请使用Gitee账号进行登录（不能使用手机号登录）！"));
    }
    private void LateUpdate()
    {
        if (PopTipsManager.Instance.canEsc && PopTipsManager.Instance.PopupList.Count != 0 && PopTipsManager.Instance.PopupList.LastIndexOf(this.gameObject) == PopTipsManager.Instance.PopupList.Count - 1)
        {
            try
            {
                if (Camera.main.GetComponent<cameraController>().canDo == isOpen)
                {
                    Camera.main.GetComponent<cameraController>().SetCanDo1(!isOpen);
                }
            }
            catch
            {
            }
            // Enter submits the login; Escape closes the popup without logging in and plays the
            // close sound.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                Login();
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                OpenClose(false);
                AudioManager.Instance.audioSource.PlayOneShot(audioOff);
            }
        }
    }
}
