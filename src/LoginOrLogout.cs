/*
 * Drives the account button: with a token held it asks the user to confirm logging out, otherwise
 * it opens the login prefab. LogOut stores the current map's idle list and area settings. It
 * pushes the save to a gist while the token is still set, then reloads local preferences, deletes
 * the account keys, clears both tokens and resets the button. The label is refreshed on start and
 * on each language change, but only while logged out.
 */
using JEngine.Core;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Collections.Generic;

public class LoginOrLogout : MonoBehaviour
{
    public Text text;
    public Image avatar;
    public Sprite DefaltAvatar;
    public Text logout;
    void Start()
    {
        ReSetText();
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled button stops receiving
        // language-change events.
        LanguageManager.Ins.ReSetLanguage += ReSetText;
    }

    void OnDisable()
    {
        // The handler is removed only when the manager still exists, which guards teardown when it
        // is already gone.
        if (LanguageManager.Ins != null)
        {
            LanguageManager.Ins.ReSetLanguage -= ReSetText;
        }
    }

    public void LogInOut()
    {
        // A non-empty token is the logged-in test, the same one LogOut and ReSetText rely on.
        if (GitFunction.Instance.account_token.Length != 0)
        {
            Debug.Log(GitFunction.Instance.account_token);

            GitFunction.Instance.AutoUpdateGistContent();

            DoubleTipsController doubleTipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
            doubleTipsController.SetText(CommonTools.SetTranslation("您确定要登出吗？"));
            // LogOut runs only if the user confirms this dialog.
            doubleTipsController.callback = LogOut;
        }
        else
        {
            GameObject.Instantiate(JResource.LoadRes<GameObject>("Login.prefab", JEngine.Core.JResource.MatchMode.AutoMatch));
        }
    }

    /// <summary>
    /// Reads persistentDataPath/Resources/&lt;filename&gt;.json; for example "item_selected"
    /// becomes ".../Resources/item_selected.json". A missing file or any read or parse error yields
    /// default(T), which is null for the list and dictionary types used here.
    /// </summary>
    public static T ParseJson<T>(string filename)
    {
        try
        {
            string filepath = Application.persistentDataPath + "/Resources/" + filename + ".json";
            if (!File.Exists(filepath))
                return default(T);
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(filepath));
        }
        catch (Exception e)
        {
            Debug.Log("File Parse" + e.Message);
            return default(T);
        }
    }

    public void LogOut()
    {
        // The dialog does not block: the rest of LogOut runs at once, so by the time either choice
        // fires, webSaveMode is already false and the tokens are cleared.
        if (GameController.Instance.webSaveMode)
        {
            DoubleTipsController doubleTipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
            doubleTipsController.SetText(CommonTools.SetTranslation("您需要将存档保存到本地吗？"));
            doubleTipsController.callback = () =>
            {
                GameController.Instance.SaveWebJsonToLocal();
            };
            doubleTipsController.CancelCallback = () =>
            {
                // Cancelling restores local state: the area stored in preferences, parsed by enum
                // name, or else the controller's current area.
                if (PlayerPref.GetString("Area") != "")
                {
                    ItemAreaController.Instance.ReloadArea((Area)Enum.Parse(typeof(Area), PlayerPref.GetString("Area")));
                }
                else
                {
                    ItemAreaController.Instance.ReloadArea(ItemAreaController.Instance.area);
                }
                try
                {
                    // Duplicates are dropped; when the file is missing ParseJson returns null and
                    // Distinct throws, so the catch leaves an empty list.
                    GameController.Instance.itemSelected = ParseJson<List<string>>("item_selected").Distinct().ToList();
                }
                catch
                {
                    GameController.Instance.itemSelected = new List<string>();
                }
                try
                {
                    // Copying a null dictionary throws, which falls back to an empty one.
                    GameController.Instance.itemTime = new Dictionary<string, string>(ParseJson<Dictionary<string, string>>("item_time_selected"));
                }
                catch
                {
                    GameController.Instance.itemTime = new Dictionary<string, string>();
                }
                GameController.Instance.initDefaultCount();
            };
        }
        // Rebuilds the current map's idle entries from the cancel list, each as "area_showName";
        // for example area A with name "x" gives "A_x".
        MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Clear();
        foreach (var item in MapSelect.Instance.CancelContent.GetComponentsInChildren<ItemCancel>())
        {
            MapSelect.Instance.IdleSave[MapSelect.Instance.CurrentSelectMap].Add(item.area.ToString() + "_" + item.showName);
        }
        PlayerPref.SetAreaString("BXSwitch", BXSwitch.Instance.AreaOpen);
        PlayerPref.SetAreaString("TypeChoose", TypeChoose.Instance.AreaType);
        PlayerPref.SetMapListString("MapList", MapSelect.Instance.IdleSave);

        // The upload happens before the tokens are cleared below; an existing gitSaveId updates
        // that gist, otherwise a new one is added.
        if (GitFunction.Instance.account_token != "")
        {
            if (PlayerPref.HasKey("gitSaveId"))
            {
                GitFunction.Instance.UpdateGistSave(PlayerPref.GetString("gitSaveId"));
            }
            else
            {
                GitFunction.Instance.AddGistSave();
            }
        }
        PlayerPref.LoadLocal();
        PlayerPref.DeleteKey("ACCOUNT");
        PlayerPref.DeleteKey("gitSaveId");
        GameController.Instance.webSaveMode = false;
        avatar.sprite = DefaltAvatar;
        text.text = CommonTools.SetTranslation("注册/登录");
        logout.gameObject.SetActive(false);
        GitFunction.Instance.account_token = "";
        GitFunction.Instance.refresh_token = "";
        // Stopping the refresh timer keeps a token refresh from running after logout.
        Timerr.ClearTimer(GitFunction.Instance.RefreshTokenTimer);
    }

    void ReSetText()
    {
        if (GitFunction.Instance.account_token.Length == 0)
        {
            text.text = CommonTools.SetTranslation("注册/登录");
        }
    }
}
