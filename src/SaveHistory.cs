/*
 * One row in the save history panel, showing a snapshot's time and item count. Revert asks for
 * confirmation, then restores the snapshot. In web mode it creates a new gist from the snapshot
 * and selects it through SaveController. In local mode it overwrites the game's selected items and
 * timers and saves them. Either way a tip is shown, and the owning panel closes when the tip's
 * callback runs.
 */
using JEngine.Core;
using System;
using DG.Tweening;
using Camio.Utility;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SaveHistory : MonoBehaviour
{
    public GitFileData gitFileData;
    public Text time;
    public Text count;

    private SaveHistoryController saveHistoryController;

    /// <summary>
    /// Init must run before Revert, since it stores the controller whose Close is called
    /// afterwards.
    /// </summary>
    public void Init(SaveHistoryController controller, GitFileData data)
    {
        saveHistoryController = controller;
        gitFileData = data;
        // Date is parsed with the current culture and shown in year-month-day, 24-hour form.
        time.text = Convert.ToDateTime(data.Date).ToString("yyyy-MM-dd HH:mm:ss");
        // The count is the number of entries in the Content JSON array.
        count.text = JArray.Parse(data.Content).Count.ToString();
    }

    public void PlayAudioOnce(AudioClip audioClip)
    {
        AudioManager.Instance.PlayAudioOnce(audioClip);
    }

    public void Revert()
    {
        if (GameController.Instance.webSaveMode)
        {
            DoubleTipsController doubleTipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
            doubleTipsController.SetText(CommonTools.SetTranslation("将新建存档以回溯存档，确认吗？"));
            doubleTipsController.SetComfirmText("回溯");
            doubleTipsController.callback = () =>
            {
                // The snapshot lists are copied before the asynchronous gist creation, so the
                // request works from fixed values.
                List<string> TempItemSelected = new List<string>(JsonConvert.DeserializeObject<List<string>>(gitFileData.Content));
                Dictionary<string, string> TempItemTime = new Dictionary<string, string>(JsonConvert.DeserializeObject<Dictionary<string, string>>(gitFileData.Time));
                GitFunction.Instance.AddHistoryGistFile(CommonTools.SetTranslation("回溯存档"), false, res =>
                {
                    // The new gist becomes a save row and is selected at once, which loads it into
                    // the game.
                    SaveController.Instance.AddFile(res).SelectFile();
                    TipsController tipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                    tipsController.SetText(CommonTools.SetTranslation("新建回溯成功"));
                    tipsController.callback = () =>
                    {
                        saveHistoryController.Close();
                    };
                }, null, TempItemSelected, TempItemTime);
            };
        }
        else
        {
            DoubleTipsController doubleTipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
            doubleTipsController.SetText(CommonTools.SetTranslation("将覆盖存档以回溯存档，确认吗？"));
            doubleTipsController.SetComfirmText("回溯");
            doubleTipsController.callback = () =>
            {
                try
                {
                    // Unlike SelectFile, no ID conversion is done here; content that fails to
                    // parse leaves an empty list.
                    GameController.Instance.itemSelected = JsonConvert.DeserializeObject<List<string>>(gitFileData.Content);
                }
                catch
                {
                    GameController.Instance.itemSelected = new List<string>();
                }
                try
                {
                    GameController.Instance.itemTime = JsonConvert.DeserializeObject<Dictionary<string, string>>(gitFileData.Time);
                }
                catch
                {
                    GameController.Instance.itemTime = new Dictionary<string, string>();
                }
                // Counts are rebuilt and the result is written to disk before the success tip
                // appears.
                GameController.Instance.initDefaultCount();
                GameController.Instance.SaveJson();
                TipsController tipsController = GameObject.Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JEngine.Core.JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                tipsController.SetText(CommonTools.SetTranslation("覆盖回溯成功"));
                tipsController.callback = () =>
                {
                    saveHistoryController.Close();
                };
            };
        }
    }
}
