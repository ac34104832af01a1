/*
 * Synchronizes the app's local data files with a server manifest at startup, and also checks the
 * client version on request. StartDownload normalizes the saved language, indexes local files by
 * MD5 through GetFiles and fetches the remote update-time file. On success, HotUpdate diffs the
 * remote MD5 manifest against localFileJson and queues new or changed files. Each finished
 * download calls HotUpdateComplate, which advances the shared counters and the slider; when all
 * entries are accounted for it prunes and re-indexes files, extracts archives and starts the
 * scene. Network failures show a tip and start the scene offline, while timers keep pinging the
 * server and rechecking the update time.
 */
using DG.Tweening;
using JEngine.Core;
using Malee.List;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.U2D;
using UnityEngine.UI;
/// <summary>
/// Expected to be reached through Instance, which creates it on a persistent GameObject; Awake
/// fills the path fields the other methods rely on.
/// </summary>
public class DownloadJson : MonoBehaviour
{

    #region 单例
    /// <summary>
    /// Assigned only by the Instance getter in this class, so a copy placed in a scene by hand is
    /// not picked up here.
    /// </summary>
    public static DownloadJson _instance;
    /// <summary>
    /// Lazily creates the object on first access and marks it DontDestroyOnLoad, so the timers and
    /// callbacks survive the scene load that the update flow starts.
    /// </summary>
    public static DownloadJson Instance
    {
        get
        {

            if (_instance == null)
            {
                GameObject _gameObject = new GameObject("DownloadJson");
                _instance = _gameObject.AddComponent<DownloadJson>();
                DontDestroyOnLoad(_gameObject);
                // Flushes PlayerPref once, when the singleton is first created.
                PlayerPref.Save();
            }

            return _instance;
        }
    }
    #endregion


    #region API接口
    //热更新url前缀
    public string hotFileUrl = "https://map.example/HotUpdate/public_new/";
    //热更新icon前缀
    public string hotIconUrl = "https://map.example/HotUpdate/POI_JSON_New/";
    //更新翻译
    public string TranslationUrl = "https://map.example/HotUpdate/Language/";
    public const string api_path = "https://map.example/HotUpdate/";
    public const string api_path2 = "https://map.example/HotUpdate/";
    //热更新updatetime
    public string hotFileUpdateTime = "https://map.example/HotUpdate/update_time_new.json";
    //拉取md5文件
    public string Md5FileUrl = "https://map.example/HotUpdate/file_md5_new.json";
    //拉取md5icon文件
    public string Md5IconUrl = "https://map.example/HotUpdate/file_icon_MD5_New.json";
    //拉取md5翻译文件
    public string Md5LangUrl = "https://map.example/HotUpdate/Language/manifest.json";
    //本地保存的路径(热文件）
    public string LocalFilePath;
    //本地保存的路径(icon）
    public string LocalIconPath;

    /// <summary>
    /// Scanned by GetFiles; the name-to-MD5 results go into localLangJson.
    /// </summary>
    public string LocalLangPath;
    /// <summary>
    /// Written by the DownloadFile call in StartDownload and read back by CheckWebFile, which
    /// compares its "time" field with the server's.
    /// </summary>
    public string LocalFileUpdateTime;
    //本地MD5保存的路径(热文件）
    public string Md5FilePath;
    //本地MD5保存的路径(icon）
    public string Md5IconPath;

    /// <summary>
    /// SaveJson writes localLangJson here as JSON.
    /// </summary>
    public string Md5LangPath;
    //本地文件列表字典
    public Dictionary<string, string> localFileJson = new Dictionary<string, string>();
    //服务器获取的文件列表
    Dictionary<string, string> webFileJson = new Dictionary<string, string>();

    /// <summary>
    /// Keyed by bare file name with MD5 hex values, rebuilt on every GetFiles call.
    /// </summary>
    public Dictionary<string, string> localLangJson = new Dictionary<string, string>();

    public List<Language> languages = new List<Language>();
    #endregion

    #region 界面控件
    /// <summary>
    /// 进度条
    /// </summary>
    public Slider slider;
    /// <summary>
    /// Used by ReCheckVersion as the local client version: it is written into version.json and then
    /// read back for the comparison.
    /// </summary>
    public string vs = "";
    /// <summary>
    /// 已经下好的资源数量
    /// </summary>
    int loadedIndex = 0;
    /// <summary>
    /// 还要下多少资源
    /// </summary>
    int downloadingIndex = 0;
    /// <summary>
    /// 需要下多少资源
    /// </summary>
    int needdownloadingIndex = 0;
    /// <summary>
    /// 已经下好的资源数量
    /// </summary>
    int downloadedIndex = 0;
    /// <summary>
    /// 资源下载完的文件提示
    /// </summary>
    public TranslationText text;
    #endregion

    /// <summary>
    /// Ensures the first full init and scene load happen only once; later completions in
    /// HotUpdateComplate call ReStartInit instead.
    /// </summary>
    bool update = false;

    /// <summary>
    /// These paths must be set before StartDownload runs, because GetFiles, SaveJson and the
    /// download callbacks read them. Awake runs when Instance adds the component.
    /// </summary>
    private void Awake()
    {

        LocalFilePath = Application.persistentDataPath + "/Resources/POI_JSON_API/";
        
        LocalLangPath = Application.persistentDataPath + "/Resources/LANGUAGE/";
        Md5FilePath = Application.persistentDataPath + "/Resources/file_md5.json";
        Md5LangPath = Application.persistentDataPath + "/Resources/lang_md5.json";

        LocalFileUpdateTime = Application.persistentDataPath + "/Resources/update_time.json";
    }
    /// <summary>
    /// Manifest keys to fetch in the current HotUpdate pass; replaced with a new list each time.
    /// </summary>
    List<string> tempkeys = new List<string>();
    int reCheckCount = 0;
    /// <summary>
    /// Entry point of the update flow; the language key must hold a file name before
    /// LanguageManager receives it.
    /// </summary>
    public void StartDownload()
    {
        // Pings the online endpoint at once and then every 60 seconds until cancelled.
        InvokeRepeating("CheckOnline", 0f, 60f);
        // The stored value always ends up as a file name ending in ".json". For example, "ja.json"
        // becomes "ja-JP.json", "fr" becomes "fr.json" and "en-US.json.json" becomes "en-US.json".
        if (!PlayerPref.HasKey("Language"))
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    PlayerPref.SetString("Language", "zh-CN.json");
                    break;
                case SystemLanguage.Japanese:
                    PlayerPref.SetString("Language", "ja-JP.json");
                    break;
                default:
                    PlayerPref.SetString("Language", "en-US.json");
                    break;
            }
        }
        else
        {
            if (PlayerPref.GetString("Language") == "ja.json")
            {
                PlayerPref.SetString("Language", "ja-JP.json");
            }
            else
            if (!PlayerPref.GetString("Language").Contains(".json"))
            {
                PlayerPref.SetString("Language", PlayerPref.GetString("Language") + ".json");
            }
            else if (PlayerPref.GetString("Language").Contains(".json.json"))
            {
                PlayerPref.SetString("Language", PlayerPref.GetString("Language").Replace(".json.json", ".json"));
            }
        }
        // Counters are zeroed here because HotUpdate and HotUpdateComplate only ever increment or
        // decrement them.
        loadedIndex = 0;
        downloadingIndex = 0;

        // Must run before the manifest arrives, since HotUpdate compares against the hashes it
        // puts into localFileJson.
        GetFiles();
        LanguageManager.Ins.SetShowLanguage(PlayerPref.GetString("Language"));
        // A successful download of the update-time file also becomes the baseline that
        // CheckWebFile compares against later.
        MyUnityWebRequest.Instance.DownloadFile(hotFileUpdateTime, LocalFileUpdateTime, (res)=> {
            if(res.result == UnityWebRequest.Result.Success)
            {
                // Cancelling first keeps a repeated StartDownload call from stacking a second
                // 30-minute (1800 s) check timer.
                CancelInvoke("CheckWebFile");
                InvokeRepeating("CheckWebFile",1800f, 1800f);
                // The remote name-to-MD5 manifest is handed to HotUpdate, which decides what to
                // download.
                MyUnityWebRequest.Instance.Get(Md5FileUrl, HotUpdate);
                text.ReSetText("正在进行数据更新…");

            }
            else
            {
                Debug.Log(hotFileUpdateTime);
                // Offline path: the app skips the data sync and starts the scene with whatever
                // files are already on disk.
                var tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                tips.SetText(CommonTools.SetTranslation("网络连接异常，进入脱机模式"));
                tips.SetSort(10000);
                
                MonoController.Instance.StartInit();
                AssetMgr.LoadSceneAsync("YSDT.unity");
            }
        });
    }


    /// <summary>
    /// Reads persistentDataPath/filename.json, with filename given without an extension, e.g.
    /// "version" gives ".../version.json". It returns default(T), which is null for reference
    /// types, when the file is missing or reading or parsing throws, printing only the message.
    /// </summary>
    public static T ParseJson<T>(string filename)
    {


        try
        {
            var path = UnityEngine.Application.persistentDataPath + "/" + filename + ".json";
            //如果没有这个文件
            if (!File.Exists(path))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
        catch (Exception e)
        {
            print("File Parse" + e.Message);
            return default(T);
        }
    }



    #region 版本进度控制

    /// <summary>
    /// Callback for a version request. Connection and protocol errors show a tip and start the app
    /// offline; only a successful response reaches the comparison.
    /// </summary>
    public void ReCheckVersion(UnityWebRequest unityWebRequest)
    {
        if (unityWebRequest.result == UnityWebRequest.Result.ConnectionError)
        {
            TipsController tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
            tips.SetText(CommonTools.SetTranslation("版本查询失败，网络连接失败"));
            tips.SetSort(10000);

            MonoController.Instance.StartInit();
            AssetMgr.LoadSceneAsync("YSDT.unity");
        }
        else if (unityWebRequest.result == UnityWebRequest.Result.ProtocolError)
        {
            TipsController tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
            tips.SetText(CommonTools.SetTranslation("版本查询失败，错误：\n{0}", unityWebRequest.downloadHandler.text));
            tips.SetSort(10000);

            MonoController.Instance.StartInit();
            AssetMgr.LoadSceneAsync("YSDT.unity");
        }
        else
        {
            // The local version comes from vs: it is saved as {"version": vs} and then parsed back
            // through ParseJson.
            string filename = UnityEngine.Application.persistentDataPath + "/" + "version.json";
            //如果版本文件不存在则创建
            if (!File.Exists(filename))
            {
                File.Create(filename).Dispose();
            }
            Dictionary<string, string> versionInfo = new Dictionary<string, string>();
            versionInfo.Add("version", vs);
            File.WriteAllText(filename, JsonConvert.SerializeObject(versionInfo));

            ///取出本地版本
            var version_self = ParseJson<Dictionary<string, string>>("version");
            ///取出服务器上的版本
            var version_server = JsonConvert.DeserializeObject<Dictionary<string, string>>(unityWebRequest.downloadHandler.text);
            // Three outcomes. If the versions are equal, a no-update tip is shown. If the local
            // version matches the server's "version_test", a test-build tip is shown. Otherwise a
            // confirm dialog offers to update. The server JSON needs a "version" key, since the
            // Dictionary indexer throws KeyNotFoundException without it; "version_test" is read
            // only when the versions differ.
            if (version_self["version"] != version_server["version"])
            {
                if (version_self["version"] == version_server["version_test"])
                {
                    var tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                    tips.SetText(CommonTools.SetTranslation("您的客户端是最新测试版\n测试版本不稳定如遇问题请及时反馈"));
                    tips.SetSort(10000);
                }
                else
                {
                    var tips = Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
                    tips.SetText(CommonTools.SetTranslation("您的客户端不是最新版本\n您当前客户端版本为:{0}最新版客户端版本为:{1}\n点击确认查看更新内容并更新", version_self["version"], version_server["version"]));
                    tips.SetComfirmText("更新");
                    // The confirm action opens a web page. If the updater executable exists in
                    // dataPath, it fetches that executable's expected MD5 first; if not, it
                    // downloads the executable without a hash check.
                    tips.callback = () =>
                    {
                        Application.OpenURL("https://support.qq.com/products/321980/blog/505884");
                        if (File.Exists(Path.Combine(Application.dataPath, "YuanshendtUpdater.exe")))
                        {

                            // The response is expected to be a JSON object with an "MD5" field,
                            // which is compared against the local file's hex hash.
                            MyUnityWebRequest.Instance.Get( "https://download.map.example/d_5/update_md5.json", (UWR) =>
                             {
                                 //获取更新器md5   
                                if (UWR.result == UnityWebRequest.Result.ConnectionError || UWR.result == UnityWebRequest.Result.ProtocolError)
                                 {
                                     var errorTips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                                     errorTips.SetText(CommonTools.SetTranslation("获取更新器版本失败！网络连接失败！"));
                                     errorTips.SetSort(10000);
                                 }
                                 else { 
                                 // Parsed only after both error results are ruled out; a malformed
                                 // body would throw inside this callback.
                                 JToken MD5 = Newtonsoft.Json.Linq.JObject.Parse(UWR.downloadHandler.text);

                                     ///拿到MD5
                                if (MD5["MD5"].ToString() != CommonTools.GetMD5HashFromFile(Path.Combine(Application.dataPath, "YuanshendtUpdater.exe")))
                                {
                                        ///下载新版本
                                        ///直接使用异步下载文件到创建的这个路径
                                        HttpDownLoad.DownloadFileAsync("https://download.map.example/d_5/YuanshendtUpdater.exe", System.IO.Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"), (AsyncCompletedEventArgs res) =>
                                        {
                                            ///下载失败或与MD5不符时不启动更新器
                                            if (res.Error != null || MD5["MD5"].ToString() != CommonTools.GetMD5HashFromFile(Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe")))
                                            {
                                                // The new download is hashed again, and the updater
                                                // is launched only if the download had no error and
                                                // the hash now matches.
                                                var downloadTips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                                                downloadTips.SetText(CommonTools.SetTranslation("下载更新器失败！"));
                                                downloadTips.SetSort(10000);
                                                return;
                                            }
                                            UnityEngine.Debug.Log("更新更新器成功:" + Directory.GetCurrentDirectory() + "/");
                                            // A nonzero return from StartExternalProcess.Start
                                            // counts as launched. A zero return or any exception
                                            // falls back to opening the executable through
                                            // Application.OpenURL. Every branch quits the app.
                                            try
                                            {
                                                ///第三步,启动更新器去更新
                                                ///统一使用Static方法
                                                if (StartExternalProcess.Start(Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"), Directory.GetCurrentDirectory() + "/") != 0)
                                                {
                                                    Debug.Log("带参启动");
                                                    UnityEngine.Application.Quit();
                                                }
                                                else
                                                {
                                                    UnityEngine.Application.OpenURL(System.IO.Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"));
                                                    UnityEngine.Application.Quit();
                                                }
                                            }
                                            catch
                                            {   
                                                Debug.Log("不带参数");
                                                UnityEngine.Application.OpenURL(System.IO.Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"));
                                                ///退出本程序
                                                UnityEngine.Application.Quit();
                                            }


                                        });

                                }
                                else
                                {
                                        ///如果MD5相同说明有大概率是更新不了资源,那么我们直接启动更新器去进行更新
                                        ///第三步,启动更新器去更新
                                        ///统一使用Static方法
                                        UnityEngine.Debug.Log("启动更新成功2:" + System.IO.Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe") + " " + Directory.GetCurrentDirectory() + "/");

                                        // A matching hash skips the download and launches the
                                        // existing updater, passing the current directory with a
                                        // trailing slash, with the same fallback.
                                        try
                                        {///统一使用Static方法
                                            if (StartExternalProcess.Start(Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"), Directory.GetCurrentDirectory() + "/")!=0)
                                            {
                                                Debug.Log("带参启动");
                                                UnityEngine.Application.Quit();
                                            }
                                            else
                                            {
                                                UnityEngine.Application.OpenURL(System.IO.Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"));
                                                UnityEngine.Application.Quit();
                                            }
                                        }
                                        catch
                                        {
                                            Debug.Log("不带参数");
                                            UnityEngine.Application.OpenURL(System.IO.Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"));
                                            ///退出本程序
                                            UnityEngine.Application.Quit();
                                        }

                                }
                                    
                                }

                            });
                            

                        }
                        else
                        {
                            ///如果不存在直接下载

                            ///直接使用异步下载文件到创建的这个路径
                            HttpDownLoad.DownloadFileAsync("https://download.map.example/d_5/YuanshendtUpdater.exe", System.IO.Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"), (AsyncCompletedEventArgs res) =>
                            {
                                ///下载失败时不启动更新器
                                if (res.Error != null)
                                {
                                    // A download error is the only check here; no expected hash
                                    // has been fetched on this path.
                                    var downloadTips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                                    downloadTips.SetText(CommonTools.SetTranslation("下载更新器失败！"));
                                    downloadTips.SetSort(10000);
                                    return;
                                }
                                UnityEngine.Debug.Log("直接启动更新成功:" + Directory.GetCurrentDirectory() + "/");
                                // Same launch and fallback order as the other two paths, so any
                                // change to one should be mirrored in all three.
                                try
                                {
                                    ///第三步,启动更新器去更新
                                    ///统一使用Static方法
                                    if (StartExternalProcess.Start(Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"), Directory.GetCurrentDirectory() + "/") != 0)
                                    {
                                        Debug.Log("带参启动");
                                        UnityEngine.Application.Quit();
                                    }
                                    else
                                    {
                                        UnityEngine.Application.OpenURL(System.IO.Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"));
                                        UnityEngine.Application.Quit();
                                    }
                                }
                                catch
                                {
                                    Debug.Log("不带参数");
                                    UnityEngine.Application.OpenURL(System.IO.Path.Combine(UnityEngine.Application.dataPath, "YuanshendtUpdater.exe"));
                                    ///退出本程序
                                    UnityEngine.Application.Quit();
                                }
                            });
                        }
                    };
                    // Sets the sort order after the callback is wired, matching the other tips,
                    // which also use 10000.
                    tips.SetSort(10000);
                }
            }
            else
            {
                var tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                tips.SetText(CommonTools.SetTranslation("您的客户端是最新版无需更新"));
                tips.SetSort(10000);
            }

        }
    }
    #endregion
    /// <summary>
    /// Callback for the MD5 manifest. Errors start the app once, guarded by the update flag;
    /// success diffs the manifest against localFileJson.
    /// </summary>
    public void HotUpdate(UnityWebRequest unityWebRequest)
    {
        if (unityWebRequest.result == UnityWebRequest.Result.ConnectionError)
        {
            var tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
            tips.SetText(CommonTools.SetTranslation("点位更新失败，网络连接失败"));
            tips.SetSort(10000);
            if (!update)
            {
                update = true;
                MonoController.Instance.StartInit();
                AssetMgr.LoadSceneAsync("YSDT.unity");
            }
        }
        else if (unityWebRequest.result == UnityWebRequest.Result.ProtocolError)
        {
            var tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
            tips.SetText(CommonTools.SetTranslation("点位更新失败，错误：\n{0}", unityWebRequest.downloadHandler.text));
            tips.SetSort(10000);
            if (!update)
            {
                update = true;
                MonoController.Instance.StartInit();
                AssetMgr.LoadSceneAsync("YSDT.unity");
            }
        }
        else
        {

            // Replaces the previous manifest; its Count is the denominator for all progress math
            // in this method and in HotUpdateComplate.
            webFileJson = JsonConvert.DeserializeObject<Dictionary<string, string>>(unityWebRequest.downloadHandler.text);
            //下载列表内的文件
            tempkeys = new List<string>();
            // Both changed and matching keys are removed from localFileJson. After the loop it
            // holds only local files the manifest does not list, which HotUpdateComplate treats as
            // leftovers.
            foreach (var item in webFileJson)
            {
                //是否包含
                if (!localFileJson.ContainsKey(item.Key))
                {
                    downloadingIndex++;
                    tempkeys.Add(item.Key);
                }
                else
                {
                    //是否一致
                    if (localFileJson[item.Key] != item.Value)
                    {
                        downloadingIndex++;
                        //替换不一致内容
                        localFileJson.Remove(item.Key);
                        tempkeys.Add(item.Key);
                    }
                    else
                    {
                        localFileJson.Remove(item.Key);
                        // Handles the case where nothing needs downloading. With 3 entries that
                        // all match, the first two raise loadedIndex to 2, and the third sees 0
                        // pending and 2+1==3, so it calls HotUpdateComplate, which raises
                        // loadedIndex to 3 and finishes.
                        if (downloadingIndex == 0 && loadedIndex + 1 == webFileJson.Count)
                        {
                            HotUpdateComplate();
                        }
                        else
                        {
                            loadedIndex += 1;
                            slider.DOKill();
                            // Progress is capped at 0.9435 and tweened over 2 s. For example, 4 of
                            // 10 loaded gives 4*0.9435/10 = 0.3774. DOKill stops the previous
                            // tween so they do not fight.
                            slider.DOValue(loadedIndex * 0.9435f / webFileJson.Count, 2);

                        }
                    }

                }
            }
            // Snapshot of the total used for the "done / total" label; downloadingIndex itself
            // counts down as downloads finish.
            needdownloadingIndex = downloadingIndex;
            // HotUpdateComplate is the callback; its counters expect one call with a non-null
            // request for each queued key.
            MyUnityWebRequest.Instance.DownloadFiles(hotFileUrl, tempkeys, LocalFilePath, HotUpdateComplate);
        }

    }

    /// <summary>
    /// Called per finished download with its request, or directly with null from HotUpdate; a null
    /// request does not decrement downloadingIndex.
    /// </summary>
    public void HotUpdateComplate(UnityWebRequest unityWebRequest = null)
    {
        Debug.Log(downloadingIndex);
        loadedIndex += 1;
        downloadedIndex += 1;
        // The progress label is shown only when at least one file was queued.
        if (needdownloadingIndex != 0)
        {
            text.key = "正在进行数据更新：{0}";
            text.args = downloadedIndex.ToString() + " / " + needdownloadingIndex.ToString();
            text.ReSetText();
        }


        if (unityWebRequest != null)
        {
            downloadingIndex -= 1;
        }
        slider.DOKill();
        slider.DOValue(loadedIndex * 0.9435f / webFileJson.Count, 2);
        // Completion check. With 10 manifest entries, 7 matching and 3 downloads, each callback
        // adds 1 to loadedIndex and removes 1 from downloadingIndex; after the third callback,
        // 10==10 with 0 pending, so it finishes.
        if (downloadingIndex == 0 && loadedIndex == webFileJson.Count)
        {
            text.key = "正在加载场景…";
            text.ReSetText();
            slider.DOKill();
            slider.DOValue(0.9435f, 0.2f);
            // Deletes each leftover local file whose name with ".7z" appended is not a manifest
            // key.
            foreach (var LocalKey in localFileJson)
            {
                if (!webFileJson.ContainsKey(LocalKey.Key + ".7z"))
                {
                    File.Delete(LocalFilePath + LocalKey.Key);
                }
            }
            // Re-indexes after the deletions so the saved MD5 records match what is now on disk.
            GetFiles();
            // For each name containing "7z", extracts it when the name with "7z" removed is not
            // also present. For example, "a.7z" is extracted unless a file named "a." exists.
            foreach (var LocalKey in localFileJson)
            {
                if (LocalKey.Key.Contains("7z"))
                {
                    if (!localFileJson.ContainsKey(LocalKey.Key.Replace("7z", "")))
                    {
                        Utils.DecompressFileToDirectory(LocalFilePath + LocalKey.Key, "");
                    }
                }
            }

            // The first completion starts init and loads the scene; later completions only
            // reinitialize.
            if (!update)
            {
                update = true;
                MonoController.Instance.StartInit();
                AssetMgr.LoadSceneAsync("YSDT.unity");
            }
            else
            {
                MonoController.Instance.ReStartInit();
            }
        }
    }

    /// <summary>
    /// Rebuilds both maps from disk, including subdirectories, keyed by bare file name and skipping
    /// .meta files. Two files with the same name in different subfolders make Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    public void GetFiles()
    {
        localFileJson.Clear();
        localLangJson.Clear();

        string fileStr = string.Format("{0}", LocalFilePath);

        if (Directory.Exists(fileStr))
        {
            DirectoryInfo TheFolder = new DirectoryInfo(fileStr);
            FileInfo[] fileInfo = TheFolder.GetFiles("*", SearchOption.AllDirectories);
            for (int i = 0; i < fileInfo.Length; i++)
            {
                if (!fileInfo[i].Name.EndsWith(".meta"))
                    localFileJson.Add(fileInfo[i].Name, GetMD5HashFromFile(fileInfo[i].FullName));
            }
        }

        string langstr = string.Format("{0}", LocalLangPath);

        if (Directory.Exists(langstr))
        {
            DirectoryInfo TheFolder = new DirectoryInfo(langstr);
            FileInfo[] fileInfo = TheFolder.GetFiles("*", SearchOption.AllDirectories);
            for (int i = 0; i < fileInfo.Length; i++)
            {
                if (!fileInfo[i].Name.EndsWith(".meta"))
                    localLangJson.Add(fileInfo[i].Name, GetMD5HashFromFile(fileInfo[i].FullName));
            }
        }
        // Persists the fresh maps, so every GetFiles call also rewrites both MD5 files.
        SaveJson();
    }
    /// <summary>
    /// Returns the file's MD5 as 32 lowercase hex characters, e.g. byte 0x0A becomes "0a". Any
    /// failure, including a missing file under FileMode.Open, is rethrown as a plain Exception
    /// carrying the original message.
    /// </summary>
    public static string GetMD5HashFromFile(string fileName)
    {
        try
        {
            FileStream file = new FileStream(fileName, System.IO.FileMode.Open);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }

    /// <summary>
    /// Ensures the folder chain Resources/WebFile/yyyyMMdd/HHmm exists, using the local clock, then
    /// overwrites the two MD5 JSON records.
    /// </summary>
    public void SaveJson()
    {
        if (!Directory.Exists(UnityEngine.Application.persistentDataPath + "/Resources"))
        {
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath + "/Resources");
        }
        if (!Directory.Exists(UnityEngine.Application.persistentDataPath + "/Resources/WebFile"))
        {
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath + "/Resources/WebFile");
        }
        if (!Directory.Exists(UnityEngine.Application.persistentDataPath + "/Resources/WebFile/" + DateTime.Now.ToString("yyyyMMdd")))
        {
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath + "/Resources/WebFile/" + DateTime.Now.ToString("yyyyMMdd"));
        }
        if (!Directory.Exists(UnityEngine.Application.persistentDataPath + "/Resources/WebFile/" + DateTime.Now.ToString("yyyyMMdd") + "/" + DateTime.Now.ToString("HHmm")))
        {
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath + "/Resources/WebFile/" + DateTime.Now.ToString("yyyyMMdd") + "/" + DateTime.Now.ToString("HHmm"));
        }
        //保存本地md5记录
        string filename = Md5FilePath;

        // Create is disposed at once so the handle is released before WriteAllText opens the file.
        if (!File.Exists(filename))
        {
            File.Create(filename).Dispose();
        }
        string json = JsonConvert.SerializeObject(localFileJson);
        File.WriteAllText(filename, json);


        filename = Md5LangPath;

        if (!File.Exists(filename))
        {
            File.Create(filename).Dispose();
        }
        json = JsonConvert.SerializeObject(localLangJson);
        File.WriteAllText(filename, json);
    }

    /// <summary>
    /// Fire-and-forget request; no callback is passed, so its result is not handled here.
    /// </summary>
    public void CheckOnline()
    {
        MyUnityWebRequest.Instance.Get("http://au.map.example/client/online");
    }


    /// <summary>
    /// Compares the stored "time" with the server's. When they differ, it stops the repeating
    /// check, and ReStartUpdate's callback schedules a single check 1800 s later. A missing file or
    /// field throws inside the try and is silently ignored.
    /// </summary>
    public void CheckWebFile()
    {
        MyUnityWebRequest.Instance.Get(hotFileUpdateTime, (res) =>
        {
            if(res.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("检测更新");
                try
                {
                    if (JObject.Parse(File.ReadAllText(LocalFileUpdateTime))["time"].ToString() != Newtonsoft.Json.Linq.JObject.Parse(res.downloadHandler.text)["time"].ToString())
                    {
                        CancelInvoke("CheckWebFile");
                        DataUpdate.Instance.ReStartUpdate(() =>
                        {
                            Invoke("CheckWebFile", 1800f);
                        });
                    }
                }
                catch { }
            }
        });
    }

    /// <summary>
    /// End unloads the library through cvAutoTrack.Instance.UnloadDLL; Home forces an update-time
    /// check without waiting for the timer.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.End))
        {
            cvAutoTrackCSharpImpl.cvAutoTrack.Instance.UnloadDLL();
        }
        
        if(Input.GetKeyDown(KeyCode.Home))
        {
            CheckWebFile();
        }
       
    }

    /// <summary>
    /// The handler is registered only while enabled, so late-bound atlases are resolved only while
    /// this component is active.
    /// </summary>
    private void OnEnable()
    {
        SpriteAtlasManager.atlasRequested += RequestAtlas;
    }
    private void OnDisable()
    {
        SpriteAtlasManager.atlasRequested -= RequestAtlas;
    }

    /// <summary>
    /// Answers Unity's late-binding request by loading "&lt;tag&gt;.spriteatlas" through JResource
    /// and passing it straight to the callback.
    /// </summary>
    private void RequestAtlas(string tag, Action<SpriteAtlas> callback)
    {
        callback(JResource.LoadRes<SpriteAtlas>(tag + ".spriteatlas", JResource.MatchMode.AutoMatch));
    }
}
