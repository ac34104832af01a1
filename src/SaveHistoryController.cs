/*
 * Panel that lists saved snapshots found on disk and lets the user revert to one. Init clears the
 * list and scans the WebFile or LocalFile folder on a background task for *_saveTime.json files,
 * loading each one's content and time files. Back on the calling thread it creates SaveHistory
 * rows. In web mode with the toggle off, those rows are grouped per save ID under collapsible
 * SaveHistoryList headers. OpenClose fades the panel and registers it with PopTipsManager, which
 * LateUpdate checks to decide whether Escape and camera input belong to this panel.
 */
using JEngine.Core;
using System;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Camio.Utility;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using Task = System.Threading.Tasks.Task;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SaveHistoryController : MonoBehaviour
{
    public RectTransform saveContent;

    private cameraController mainCamera;

    public AudioClip audioOn;
    public AudioClip audioOff;

    public CanvasGroup canvasGroup;

    private bool isOpen = false;

    public Toggle toggle;
    /// <summary>
    /// Last accepted content text; a file whose content equals it is skipped, so consecutive
    /// identical snapshots show once. The field keeps its value across Init calls.
    /// </summary>
    private string data;

    void Start()
    {
        mainCamera = Camera.main.GetComponent<cameraController>();
        canvasGroup.alpha = 0;
        // The toggle only matters in web mode, where it limits the list to the current save.
        toggle.gameObject.SetActive(GameController.Instance.webSaveMode);
        Init();
        OpenClose(true);
    }

    public async void Init()
    {
        int childCount = saveContent.childCount;
        // The count is taken first and index 0 is removed each time, because DestroyImmediate
        // shortens the child list at once.
        for (int i = 0; i < childCount; i++)
        {
            GameObject.DestroyImmediate(saveContent.GetChild(0).gameObject);
        }

        string path = Path.Combine(Application.persistentDataPath, "Resources", GameController.Instance.webSaveMode ? "WebFile" : "LocalFile");
        var loading = GameObject.Instantiate(JResource.LoadRes<GameObject>("Loading.prefab", JEngine.Core.JResource.MatchMode.AutoMatch));
        var gitFileDatas = new List<GitFileData>();
        await Task.Run(() =>
        {
            if (Directory.Exists(path))
            {
                DirectoryInfo folder = new DirectoryInfo(path);
                // In web mode with the toggle on, only "<CurrentFileId>_saveTime.json" matches;
                // otherwise every *_saveTime.json in all subfolders matches. Sorting by name, then
                // by last write time, keeps each save's files together and in time order.
                FileInfo[] finfo = folder.GetFiles(GameController.Instance.webSaveMode ? (toggle.isOn ? PlayerPref.GetString("CurrentFileId") + "_saveTime.json" : "*_saveTime.json") : "*_saveTime.json", SearchOption.AllDirectories).OrderBy(i => i.Name).ThenBy(i => i.LastWriteTime).ToArray();
                for (int i = 0; i < finfo.Length; i++)
                {
                    GitFileData gitFileData = new GitFileData();
                    // Sibling files come from the name: in web mode "abc_saveTime.json" gives
                    // "abc.json" and "abc_time.json"; in local mode it gives "abc_selected.json"
                    // and "abc_time_selected.json".
                    string selected = File.ReadAllText(finfo[i].FullName.Replace("_saveTime", GameController.Instance.webSaveMode ? "" : "_selected"));
                    if (data != selected)
                    {
                        try
                        {
                            // Content that is not a JSON string list skips the file; valid content
                            // becomes the new reference for duplicate skipping.
                            JsonConvert.DeserializeObject<List<string>>(selected);
                            data = selected;
                        }
                        catch
                        {
                            continue;
                        }
                        string times;
                        try
                        {
                            times = File.ReadAllText(finfo[i].FullName.Replace("_saveTime", GameController.Instance.webSaveMode ? "_time" : "_time_selected"));
                            JsonConvert.DeserializeObject<Dictionary<string, string>>(times);
                        }
                        catch
                        {
                            // A missing or invalid time file is replaced by an empty JSON object,
                            // so the row still appears.
                            times = "{}";
                        }
                        try
                        {
                            gitFileData.Content = selected;
                            gitFileData.Time = times;
                            gitFileData.ID = finfo[i].Name.Replace("_saveTime.json", "");
                            // The date is the parsed content of the saveTime file itself; any
                            // failure here silently drops the entry.
                            gitFileData.Date = Utils.ParseJson<string>(finfo[i].FullName);
                            gitFileDatas.Add(gitFileData);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        });
        var ID = "";
        var content = saveContent;
        for (int i = 0; i < gitFileDatas.Count; i++)
        {
            // A flat list is built when viewing one save or in local mode. Otherwise a new header
            // starts whenever the ID changes, which groups correctly because the files are sorted
            // by name.
            if (toggle.isOn || !GameController.Instance.webSaveMode)
            {
                var item = GameObject.Instantiate(JResource.LoadRes<GameObject>("历史存档.prefab", JEngine.Core.JResource.MatchMode.AutoMatch), saveContent).GetComponent<SaveHistory>();
                item.Init(this, gitFileDatas[i]);
            }
            else
            {
                if (ID != gitFileDatas[i].ID)
                {
                    ID = gitFileDatas[i].ID;
                    var item = GameObject.Instantiate(JResource.LoadRes<GameObject>("某个存档.prefab", JEngine.Core.JResource.MatchMode.AutoMatch), saveContent).GetComponent<SaveHistoryList>();
                    item.saveName.text = gitFileDatas[i].ID;
                    content = item.content;
                }
                var item2 = GameObject.Instantiate(JResource.LoadRes<GameObject>("历史存档.prefab", JEngine.Core.JResource.MatchMode.AutoMatch), content).GetComponent<SaveHistory>();
                item2.Init(this, gitFileDatas[i]);
            }
        }
        // The loading overlay is removed only after all rows are built.
        Destroy(loading);
    }

    public void PlayAudioOnce(AudioClip audioClip)
    {
        AudioManager.Instance.PlayAudioOnce(audioClip);
    }

    public void OpenClose(bool b)
    {
        // isOpen is read again when the fade ends, so reopening during a close fade keeps the
        // panel alive.
        isOpen = b;
        if (b)
        {
            AudioManager.Instance.audioSource.PlayOneShot(audioOn);
            PopTipsManager.Instance.PopupList.Add(gameObject);
        }
        else
        {
            PopTipsManager.Instance.PopupList.Remove(gameObject);
            PopTipsManager.Instance.Cancle();
        }
        // Input is switched at once while alpha takes 0.2 seconds; the panel is destroyed only
        // after a fade-out.
        canvasGroup.interactable = canvasGroup.blocksRaycasts = b;
        DOTween.To(() => { return canvasGroup.alpha; }, x => { canvasGroup.alpha = x; }, b ? 1 : 0, 0.2f).onComplete = delegate
        {
            if (!isOpen)
            {
                GameObject.DestroyImmediate(gameObject);
            }
        };
    }

    public void Close()
    {
        OpenClose(false);
    }

    void LateUpdate()
    {
        // Only the topmost popup reacts, and only while PopTipsManager allows Escape.
        if (PopTipsManager.Instance.PopupList.Count != 0 && PopTipsManager.Instance.PopupList.LastIndexOf(gameObject) == PopTipsManager.Instance.PopupList.Count - 1 && PopTipsManager.Instance.canEsc)
        {
            try
            {
                if (!Input.GetMouseButton(0))
                {
                    // While the mouse button is up, camera control is kept opposite to the panel
                    // state; exceptions here are ignored.
                    if (mainCamera.canDo == isOpen)
                        mainCamera.SetCanDo1(!isOpen);
                }
            }
            catch
            {
            }
            if (Input.GetKeyDown(KeyCode.Escape) && isOpen)
            {
                OpenClose(false);
                AudioManager.Instance.audioSource.PlayOneShot(audioOff);
            }
        }
    }
}
