/*
 * Checks and downloads map data updates through a panel that slides in and out. ReStartUpdate
 * hashes local files, fetches the server's name-to-MD5 list, queues new or changed names for
 * download, and counts completions. When the last download ends, it deletes stale local files and
 * enables Click. Click runs the update and restart chain, then resets and reinitialises game
 * state. Close hides the panel and runs the caller's callback on every ending, including errors.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;

public class DataUpdate : MonoBehaviour
{
    static DataUpdate instance;

    /// <summary>
    /// First access with no instance creates a host object, initialises DOTween with room for 20000
    /// tweens and 50 sequences, and adds the component.
    /// </summary>
    public static DataUpdate Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("DataUpdate");
                DOTween.Init(true, true, LogBehaviour.Verbose).SetCapacity(20000, 50);
                instance = go.AddComponent<DataUpdate>();
                
            }
            return instance;
        }
    }
    private void Awake()
    {
        // AddComponent runs Awake at once, so instance is already set here; a scene-placed copy
        // also registers itself.
        instance = this;
    }


    /// <summary>
    /// Keyed by bare file name, not path, with the MD5 as the value; two files with the same name
    /// in different subfolders make Add throw.
    /// </summary>
    public Dictionary<string, string> localFileJson = new Dictionary<string, string>();
    Dictionary<string, string> webFileJson = new Dictionary<string, string>();

    public RectTransform trans;
    public TranslationText text;
    
    public void GetFiles() {
        localFileJson.Clear();
        string filePath = string.Format("{0}", DownloadJson.Instance.LocalFilePath);
        if (Directory.Exists(filePath))
        {
            DirectoryInfo folder = new DirectoryInfo(filePath);
            FileInfo[] files = folder.GetFiles("*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                if (!files[i].Name.EndsWith(".meta"))
                {
                    // Files ending in .meta are skipped.
                    localFileJson.Add(files[i].Name, DownloadJson.GetMD5HashFromFile(files[i].FullName));
                }
            }
        }
    }

    public bool canClick;
    int downloadingIndex = 0;
    int needdownloadingIndex;
    int downloadedIndex;
    Action callback;
    /// <summary>
    /// downloadedIndex counts finished files, downloadingIndex counts files still pending, and
    /// needdownloadingIndex is the total shown in the progress text.
    /// </summary>
    public void ReStartUpdate(Action Callback = null)
    {
        canClick = false;
        callback = Callback;
        downloadedIndex = 0;
        // The panel slides into view at y -47; Close moves it back to 110.
        trans.DOAnchorPosY(-47, 0.5f);
        text.key = "正在检测数据更新…";
        text.ReSetText();
        GetFiles();
        MyUnityWebRequest.Instance.DownloadFile(DownloadJson.Instance.hotFileUpdateTime, DownloadJson.Instance.LocalFileUpdateTime, (updateTimeRequest) =>
        {
            // The MD5 list is requested only after the update-time file download calls back.
            MyUnityWebRequest.Instance.Get(DownloadJson.Instance.Md5FileUrl, (unityWebRequest) =>
            {
                if (unityWebRequest.result == UnityWebRequest.Result.ConnectionError)
                {
                    text.key = "点位更新失败，网络连接失败";
                    text.ReSetText();
                    Close();
                }
                else if (unityWebRequest.result == UnityWebRequest.Result.DataProcessingError || unityWebRequest.result == UnityWebRequest.Result.ProtocolError)
                {
                    text.key = "点位更新失败，错误：\n{0}";
                    text.args = unityWebRequest.downloadHandler.text;
                    text.ReSetText();
                    Close();
                }
                else
                {
                    // Comparison example: server {a:h1, b:h2} and local {a:h1, c:h3} queue b for
                    // download. Names that are both matching and present on the server are removed
                    // from localFileJson, leaving {c}, the local files the server doesn't list.
                    webFileJson = JsonConvert.DeserializeObject<Dictionary<string, string>>(unityWebRequest.downloadHandler.text);
                    tempkeys = new List<string>();
                    foreach (KeyValuePair<string, string> keyValue in webFileJson)
                    {
                        if (!localFileJson.ContainsKey(keyValue.Key))
                        {
                            downloadingIndex++;
                            tempkeys.Add(keyValue.Key);
                        }
                        else
                        {
                            if (localFileJson[keyValue.Key] != keyValue.Value)
                            {
                                downloadingIndex++;
                                localFileJson.Remove(keyValue.Key);
                                tempkeys.Add(keyValue.Key);
                            }
                            else
                            {
                                localFileJson.Remove(keyValue.Key);
                            }
                        }
                    }
                    needdownloadingIndex = downloadingIndex;

                    if (needdownloadingIndex == 0)
                    {
                        text.key = "已是最新，无需更新";
                        text.ReSetText();
                        Close();
                    }

                    MyUnityWebRequest.Instance.DownloadFiles(DownloadJson.Instance.hotFileUrl, tempkeys, DownloadJson.Instance.LocalFilePath, (res) =>
                    {
                        Debug.Log(downloadingIndex);

                        downloadedIndex++;
                        downloadingIndex--;

                        if (needdownloadingIndex != 0)
                        {
                            text.key = "正在进行数据下载：{0}";
                            // Progress reads as done / total, for example "3 / 10".
                            text.args = downloadedIndex.ToString() + " / " + needdownloadingIndex.ToString();
                            text.ReSetText();
                        }
                        // Once every queued file has reported back, updating becomes clickable.
                        if (downloadingIndex == 0)
                        {
                            text.key = "数据下载完成，点击更新";
                            text.ReSetText();
                            canClick = true;
                            foreach (KeyValuePair<string, string> keyValue in localFileJson)
                            {
                                // A remaining local name is deleted, in whichever subfolder it lies,
                                // when the server list lacks that name plus ".7z".
                                if (!webFileJson.ContainsKey(keyValue.Key + ".7z"))
                                {
                                    foreach (string stale in Directory.GetFiles(DownloadJson.Instance.LocalFilePath, keyValue.Key, SearchOption.AllDirectories))
                                    {
                                        File.Delete(stale);
                                    }
                                }
                            }
                        }
                    }, true);
                }
            });
        }, true);
    }

    public void Close()
    {
        canClick = false;
        trans.DOAnchorPosY(110, 0.5f);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Ignored until downloads finish. Before each step of the update, restart and reinitialise
    /// chain, background running is switched back on if it was off.
    /// </summary>
    public void Click()
    {
        if (canClick)
        {
            Close();

            if (BackgroundSwitch.Instance.isOpen) 
            {
                BackgroundSwitch.Instance.Switch();
            }
               

            GitFunction.Instance.AutoUpdateGistContentWithCallBack(() => {
                if (BackgroundSwitch.Instance.isOpen) 
                {
                    BackgroundSwitch.Instance.Switch();
                }
                    
                JumpScene.Instance.ReStartUpdate(()=> {

                    if (BackgroundSwitch.Instance.isOpen) 
                    {
                        BackgroundSwitch.Instance.Switch();
                    }
                        

                    GameController.Instance.ResetAllState();

                    DownloadJson.Instance.GetFiles();

                    MonoController.Instance.ReStartInit();


                });
            });

        }

    }

    /// <summary>
    /// Server names queued for download, rebuilt on each check.
    /// </summary>
    List<string> tempkeys = new List<string>();


}
