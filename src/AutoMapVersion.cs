/*
 * Lists tracking-module versions in a dropdown and lets the user switch versions, clean downloaded
 * files or clean the cache. Start fetches the server list and adds each server version in order,
 * then appends each local DLL folder not on the server; downloaded versions get a check suffix.
 * Start runs from Unity and again on initComplete, language reset, CheckUpdate and DeleteRes.
 * SwitchVersion relies on that order: indices below json.Count are server entries and the rest are
 * local-only.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Networking;
using cvAutoTrackCSharpImpl;
using UnityEngine.EventSystems;
using JEngine.Core;

public class AutoMapVersion : MonoBehaviour, IPointerClickHandler
{
    public JArray json;
    public List<string> versionList = new List<string>();

    public Dropdown dropdown;

    public AudioClip ClickedSound;
    public AudioClip ClickedSoundSwitch;

    /// <summary>
    /// While a download is in progress the dropdown does not open: a tip is shown and the open is
    /// cancelled.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        AudioManager.Instance.PlayAudioOnce(ClickedSound);

        if (cvAutoTrack.Instance.downLoad.isDownloading)
        {
            cvAutoTrack.Instance.downLoad.CreateTips(null);
            dropdown.OnCancel(eventData);
        }
    }

    private void Awake()
    {
        // Start is subscribed as a handler, so the list is rebuilt whenever the module initialises
        // or the language changes; each rebuild clears the old options first.
        cvAutoTrack.Instance.initComplete += Start;
        LanguageManager.Ins.ReSetLanguage += Start;
    }

    public void CheckUpdate()
    {
        // The action is handed to cvAutoTrack, which decides when to run it; Start rebuilds the
        // list at once without waiting for the check.
        cvAutoTrack.Instance.CheckUpdate(new Action(() =>
        {
            var tips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
            tips.SetText(CommonTools.SetTranslation("当前已是最新版本，无需更新"));
            tips.SetSort(10000);
        }));
        Start();
    }

    public void DeleteRes()
    {
        var tipCtrl = Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
        tipCtrl.SetText(CommonTools.SetTranslation("清理后未加载的自动追踪模块需要重新下载，请确认！"));
        tipCtrl.SetComfirmText("清理");
        tipCtrl.SetSort(10000);
        // Runs only after confirmation. Nothing happens, not even a tip, when the DLL folder does
        // not exist.
        tipCtrl.callback = new Action(() =>
        {
            string dirPath = Path.Combine(Application.persistentDataPath, "DLL");
            if (Directory.Exists(dirPath))
            {
                try
                {
                    // With no version loaded the whole folder is removed and recreated empty;
                    // otherwise files are deleted one by one so the loaded versions survive.
                    if (cvAutoTrack.Instance.loadedVersion.Count == 0)
                    {
                        Directory.Delete(dirPath, true);
                        Directory.CreateDirectory(dirPath);
                        Start();
                        var doneTips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                        doneTips.SetText(CommonTools.SetTranslation("清理完毕！"));
                        doneTips.SetSort(10000);
                    }
                    else
                    {
                        DirectoryInfo root = new DirectoryInfo(dirPath);
                        FileInfo[] files = root.GetFiles("*", SearchOption.AllDirectories);
                        for (int i = 0; i < files.Length; i++)
                        {
                            // A file survives if its parent folder name, the last path segment, is
                            // a loaded version, or if it is named version.json. With loaded
                            // version A, DLL/A/CVAUTOTRACK.dll stays, DLL/B/CVAUTOTRACK.dll is
                            // deleted and DLL/B/version.json stays. The folders themselves are
                            // kept.
                            if (!cvAutoTrack.Instance.loadedVersion.Contains(files[i].DirectoryName.Split('\\', '/').Last()) && files[i].Name != "version.json")
                            {
                                File.Delete(files[i].FullName);
                            }
                        }
                        Start();
                        var doneTips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                        doneTips.SetText(CommonTools.SetTranslation("清理完毕！"));
                        doneTips.SetSort(10000);
                    }
                }
                catch
                {
                    // Any exception from the deletions lands here with one failure tip; files
                    // deleted before it stay deleted.
                    var failTips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                    failTips.SetText(CommonTools.SetTranslation("清理失败，请尝试重启客户端后再次清理！"));
                    failTips.SetSort(10000);
                }
            }
        });
    }


    public void DeleteCache()
    {
        var tipCtrl = Instantiate(JResource.LoadRes<GameObject>("DoubleTips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<DoubleTipsController>();
        tipCtrl.SetText(CommonTools.SetTranslation("清理后自动追踪模块需要重新进行缓存，请确认！"));
        tipCtrl.SetComfirmText("清理");
        tipCtrl.SetSort(10000);
        tipCtrl.callback = new Action(() =>
        {
            // The cache file is deleted only while no version is loaded; otherwise the failure tip
            // appears without trying. A missing cache file produces no tip at all.
            if (cvAutoTrack.Instance.loadedVersion.Count == 0)
            {
                string filePath = Path.Combine(Environment.CurrentDirectory, "cvAutoTrack_Cache.xml");
                if (File.Exists(filePath))
                {
                    try
                    {
                        File.Delete(filePath);
                        var doneTips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                        doneTips.SetText(CommonTools.SetTranslation("清理完毕！"));
                        doneTips.SetSort(10000);
                    }
                    catch
                    {
                        var failTips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                        failTips.SetText(CommonTools.SetTranslation("清理失败，请尝试重启客户端后再次清理！"));
                        failTips.SetSort(10000);
                    }
                }
            }
            else
            {
                var failTips = Instantiate(JResource.LoadRes<GameObject>("Tips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<TipsController>();
                failTips.SetText(CommonTools.SetTranslation("清理失败，请尝试重启客户端后再次清理！"));
                failTips.SetSort(10000);
            }
        });
    }

    private void Start()
    {
        MyUnityWebRequest.Instance.Get("http://download.api.tracker.example/cvAutoTrack/list", new Action<UnityWebRequest>((res) =>
       {
           // On failure the dropdown and versionList keep whatever the last successful call left.
           if (res.result == UnityWebRequest.Result.Success)
           {
               json = JArray.Parse(res.downloadHandler.text);
               dropdown.ClearOptions();

               versionList.Clear();

               List<string> serverVersions = new List<string>();

               // serverVersions, dropdown.options and versionList grow together, so index i names
               // the same version in all three and matches json[i].
               foreach (JObject o in json)
               {
                   serverVersions.Add(Utils.GetValueByKey<string>(o, "version"));
                   dropdown.options.Add(new Dropdown.OptionData(Utils.GetValueByKey<string>(o, "version")));
                   versionList.Add(Utils.GetValueByKey<string>(o, "version"));

                   if (dropdown.options.Last().text == cvAutoTrack.Instance.localVersion)
                   {
                       // Selects the currently loaded version without firing onValueChanged.
                       dropdown.SetValueWithoutNotify(dropdown.options.Count - 1);
                       dropdown.captionText.text = Utils.GetValueByKey<string>(o, "version");
                   }
               }

               string dirPath = Path.Combine(Application.persistentDataPath, "DLL");
               if (Directory.Exists(dirPath))
               {
                   DirectoryInfo root = new DirectoryInfo(dirPath);
                   // Each folder holding CVAUTOTRACK.dll counts as a downloaded version named by
                   // its folder.
                   FileInfo[] files = root.GetFiles("CVAUTOTRACK.dll", SearchOption.AllDirectories);
                   for (int i = 0; i < files.Length; i++)
                   {
                       // Local-only versions are appended after the server entries. A version also
                       // on the server only gets the check suffix on its existing option, found at
                       // its index in serverVersions.
                       if (!serverVersions.Contains(files[i].DirectoryName.Split('\\', '/').Last()))
                       {
                           dropdown.options.Add(new Dropdown.OptionData(files[i].DirectoryName.Split('\\', '/').Last() + " " + CommonTools.SetTranslation("（✓）")));
                           versionList.Add(files[i].DirectoryName.Split('\\', '/').Last());

                           if (versionList.Last() == cvAutoTrack.Instance.localVersion)
                           {
                               dropdown.SetValueWithoutNotify(dropdown.options.Count - 1);
                               dropdown.captionText.text = files[i].DirectoryName.Split('\\', '/').Last();
                           }
                       }
                       else
                       {
                           dropdown.options[serverVersions.IndexOf(files[i].DirectoryName.Split('\\', '/').Last())].text = files[i].DirectoryName.Split('\\', '/').Last() + " " + CommonTools.SetTranslation("（✓）");
                       }
                   }
               }
           }
       }));
    }

    public void SwitchVersion(int i)
    {
        // With three server entries, an i of 3 gives 2 < 3, so a local-only version is passed by
        // name alone; an i of 0 to 2 also passes the server JObject.
        if (json.Count - 1 < i)
        {
            cvAutoTrack.Instance.ChangeVersion(versionList[i]);
        }
        else
        {
            cvAutoTrack.Instance.ChangeVersion(versionList[i], (JObject)json[i]);
        }
        dropdown.captionText.text = versionList[i];
        AudioManager.Instance.PlayAudioOnce(ClickedSoundSwitch);
    }
}
