/*
 * One cloud save row: it shows a gist's description and date and lets the user load, sync, rename,
 * delete or copy it. SelectFile replaces the game's selected items and timers with the gist's
 * content. It turns item names into IDs, drops names that GetID maps to -1, and then notifies the
 * owner through action. SelectFileWithSync fetches the gist first; when the cached copy under
 * Resources/WebFile differs from the cloud list, it lets the user pick which side wins before
 * loading. Delete or copy is chosen by the button label's text and carried out through
 * GitFunction.
 */
using JEngine.Core;
using System;
using System.IO;
using System.Linq;
using DG.Tweening;
using Camio.Utility;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Collections.Generic;

public class SaveFile : MonoBehaviour
{
    /// <summary>
    /// Gist data this row shows; it is replaced by the result of a description update.
    /// </summary>
    public GitFileData gitFileData;

    public Text description;
    public Text date;
    public Text deleteOrCopy;

    public Image background;
    public Image background2;
    public Text[] alltext;
    public Image line;
    public Image line2;

    /// <summary>
    /// Invoked with this row once SelectFile has finished loading and saving it.
    /// </summary>
    public Action<SaveFile> action;

    /// <summary>
    /// Works like LoginOrLogout.ParseJson but reads the Resources/WebFile cache; for example
    /// "id_time" becomes ".../Resources/WebFile/id_time.json". Missing or unreadable files give
    /// default(T).
    /// </summary>
    private static T ParseJson<T>(string filename)
    {
        try
        {
            string filepath = Application.persistentDataPath + "/Resources/WebFile/" + filename + ".json";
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

    public void Init()
    {
        description.text = gitFileData.Description;
        date.text = gitFileData.Date;
    }

    public void PlayAudioOnce(AudioClip audioClip)
    {
        AudioManager.Instance.PlayAudioOnce(audioClip);
    }

    public void SelectFile()
    {
        // Saves the current state while the previous mode is still active, before the flag and
        // lists are switched to this gist.
        GameController.Instance.SaveJson();
        GameController.Instance.webSaveMode = true;
        // CurrentFileId identifies the active web save; the delete handler below uses it to find
        // that save's row.
        PlayerPref.SetString("CurrentFileId", gitFileData.ID);
        PlayerPref.SetString("CurrentDate", gitFileData.Date);
        GameController.Instance.itemSelected.Clear();
        // Content is a JSON list of item names. Duplicates are removed and each name is stored as
        // its ID string, so a name mapped to 12 is stored as "12", while a name mapped to -1 is
        // skipped.
        foreach (var item in JsonConvert.DeserializeObject<List<string>>(gitFileData.Content).Distinct().ToList())
        {
            int tempID = MonoController.Instance.GetID(item);
            if (tempID != -1)
            {
                GameController.Instance.itemSelected.Add(tempID.ToString());
            }
        }

        GameController.Instance.itemTime.Clear();
        // Time maps item names to values; the keys are converted to IDs the same way and the
        // values are kept as they are.
        foreach (var item in JsonConvert.DeserializeObject<Dictionary<string, string>>(gitFileData.Time))
        {
            int tempID = MonoController.Instance.GetID(item.Key);
            if (tempID != -1)
            {
                GameController.Instance.itemTime.Add(tempID.ToString(), item.Value);
            }
        }
        // Timers and counts are rebuilt from the new lists before the second save, so the written
        // file matches the loaded gist.
        GameController.Instance.coolDownFlush();
        GameController.Instance.initDefaultCount2();
        GameController.Instance.SaveJson();
        // The owner is notified only after the save is written.
        action(this);
    }

    public void SelectFileWithSync()
    {
        // The first callback receives the fetched gist; the second receives an error, which is
        // shown in a tip.
        GitFunction.Instance.GetGistSingle(gitFileData.ID, res2 =>
        {
            // The comparison uses the entry stored in gitFileDatas under the fetched ID.
            GitFileData repository = GitFunction.Instance.gitFileDatas[res2.ID];

            List<string> TempContent = new List<string>();
            Dictionary<string, string> TempTime = new Dictionary<string, string>();
            // The cache timestamp is read outside the try; a missing file gives null rather than
            // an empty string.
            string saveTime = ParseJson<string>(res2.ID + "_saveTime");
            try
            {
                // A missing cache file makes TempContent null, so the loop throws and the catch
                // falls back to a plain SelectFile.
                TempContent = ParseJson<List<string>>(res2.ID);
                TempTime = ParseJson<Dictionary<string, string>>(res2.ID + "_time");

                // Names become ID strings in place; unknown ones are removed and i steps back so
                // the shifted element is checked. Example: ["a","zz","b"] with a→4, zz unknown and
                // b→5 becomes ["4","-1","b"], then ["4","b"], then ["4","5"].
                for (int i = 0; i < TempContent.Count; i++)
                {
                    TempContent[i] = MonoController.Instance.GetID(TempContent[i]).ToString();
                    if (TempContent[i] == "-1")
                    {
                        TempContent.RemoveAt(i);
                        i--;
                    }
                }

                // Time keys are translated like the content, and unknown keys are dropped.
                if (TempTime.Count != 0)
                {
                    Dictionary<string, string> NewTime = new Dictionary<string, string>();
                    foreach (var item in TempTime)
                    {
                        int tempID = MonoController.Instance.GetID(item.Key);
                        if (tempID != -1)
                        {
                            NewTime.Add(tempID.ToString(), item.Value);
                        }
                    }
                    TempTime = NewTime;
                }
                Debug.Log("TempCount:" + TempContent.Count + "\nWebCount:" + repository.Content.Split(',').Length);
                // A conflict needs a cache timestamp, a non-empty cache list and a difference from
                // the cloud list; otherwise the cloud copy is loaded straight away.
                if (saveTime != "" && TempContent.Count != 0 && !GitFunction.CompareLists(TempContent, JsonConvert.DeserializeObject<List<string>>(repository.Content)))
                {
                    DateTime webTime = Convert.ToDateTime(repository.Date);
                    DateTime myLocalTime = Convert.ToDateTime(saveTime);
                    // The comparison result is only logged; the user makes the choice in the
                    // dialog.
                    int res = DateTime.Compare(webTime, myLocalTime);

                    Debug.Log("webTime:" + repository.Date + "\nlocalTime:" + saveTime + "\ncompare:" + res.ToString());
                    // Periodic web checks are paused while the dialog is open. They restart every
                    // 60 seconds after either choice completes.
                    DownloadJson.Instance.CancelInvoke("CheckWebFile");
                    DoubleTipsController doubleTipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
                    doubleTipsController.SetText(CommonTools.SetTranslation("检测到您上次登录的存档缓存与云存档版本不一致\n云端保存时间：{0}\n本地保存时间：{1}\n请确认使用的存档版本", webTime.ToString("yyyy/MM/dd HH:mm:ss"), myLocalTime.ToString("yyyy/MM/dd HH:mm:ss")));
                    doubleTipsController.SetComfirmText("使用本地存档");
                    doubleTipsController.SetCancelText("使用云端存档");
                    // Keeping the local copy needs a second confirmation, then uploads the cached
                    // lists to this gist before loading it.
                    doubleTipsController.callback = () =>
                    {
                        DoubleTipsController uploadTipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
                        uploadTipsController.SetText(CommonTools.SetTranslation("此操作会将本地存档上传到云，请确认！"));
                        uploadTipsController.callback = () =>
                        {
                            GitFunction.Instance.UpdateGistContentWithContent(res2.ID, TempContent, TempTime, res3 =>
                            {
                                SelectFile();
                                Debug.Log("TempCount:" + ParseJson<List<string>>(res2.ID).Count);
                                TipsController tipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                                tipsController.SetText(CommonTools.SetTranslation("上传并同步成功"));
                                tipsController.callback = () =>
                                {
                                    DownloadJson.Instance.InvokeRepeating("CheckWebFile", 60, 60);
                                };
                            });
                        };
                        // Declining a second confirmation restarts the whole sync, which refetches
                        // the gist.
                        uploadTipsController.CancelCallback = () =>
                        {
                            SelectFileWithSync();
                        };
                    };
                    // Choosing the cloud copy also asks for confirmation before SelectFile
                    // overwrites local state.
                    doubleTipsController.CancelCallback = () =>
                    {
                        DoubleTipsController overwriteTipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
                        overwriteTipsController.SetText(CommonTools.SetTranslation("此操作会将云存档覆盖到本地，请确认！"));
                        overwriteTipsController.callback = () =>
                        {
                            SelectFile();
                            Debug.Log("TempCount:" + ParseJson<List<string>>(res2.ID).Count);
                            DownloadJson.Instance.InvokeRepeating("CheckWebFile", 60, 60);
                        };
                        overwriteTipsController.CancelCallback = () =>
                        {
                            SelectFileWithSync();
                        };
                    };
                }
                else
                {
                    SelectFile();
                }
            }
            catch
            {
                // Any exception while reading or comparing the cache falls back to loading the
                // cloud copy.
                SelectFile();
            }
        }, res =>
        {
            TipsController tipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
            tipsController.SetText(CommonTools.SetTranslation("同步失败，错误：\n{0}", res));
        });
    }

    public void UpdateDescription()
    {
        var input = GameObject.Instantiate(JResource.LoadRes<GameObject>("Input.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<InputController>();
        input.placeholder.text = CommonTools.SetTranslation("请输入新存档备注");
        // The entered text becomes the new gist description; the returned data replaces
        // gitFileData and Init refreshes the labels.
        input.callback = description =>
        {
            GitFunction.Instance.UpdateGistDescription(gitFileData.ID, description, res =>
            {
                gitFileData = res;
                Init();
            });
        };
    }

    public void DeleteOrCopy()
    {
        // The button label picks the mode: the translated delete text means delete, and any other
        // text means copy.
        if (deleteOrCopy.text == CommonTools.SetTranslation("删除"))
        {
            DoubleTipsController doubleTipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
            doubleTipsController.SetText(CommonTools.SetTranslation("您确定要将存档\n\"{0}\"\n删除吗？\n(操作不可逆)", gitFileData.Description));
            doubleTipsController.callback = () =>
            {
                // After deletion in web mode, the delete/copy button of the active save, found by
                // CurrentFileId, is made usable again. Otherwise the sync button is re-enabled
                // while fewer than 20 gist entries are held.
                GitFunction.Instance.DeleteGistFile(gitFileData.ID, () =>
                {
                    if (GameController.Instance.webSaveMode)
                    {
                        CanvasGroup cg = SaveController.Instance.saveFiles[PlayerPref.GetString("CurrentFileId")].deleteOrCopy.GetComponent<CanvasGroup>();
                        cg.alpha = 1;
                        cg.interactable = true;
                        cg.blocksRaycasts = true;
                    }
                    else if (GitFunction.Instance.gitFileDatas.Count < 20)
                    {
                        CanvasGroup cg = SaveController.Instance.syncNow.GetComponent<CanvasGroup>();
                        cg.alpha = 1;
                        cg.interactable = true;
                        cg.blocksRaycasts = true;
                    }
                    // This row is destroyed immediately, inside the deletion callback.
                    GameObject.DestroyImmediate(gameObject);
                });
            };
        }
        else
        {
            // Copying adds a new gist file that carries this save's description.
            GitFunction.Instance.AddGistFile(gitFileData.Description, true);
        }
    }
}
