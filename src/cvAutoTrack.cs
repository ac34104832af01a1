/*
 * Manager of the auto-tracking library (CVAUTOTRACK.dll). Each version lives in
 * persistentDataPath/DLL/<version>/ (CVAUTOTRACK.dll and version.json, the version's entry of the
 * server list); the chosen one is kept in PlayerPrefs. ChangeVersion downloads a missing version
 * (with a DownloadTipController popup that shows the progress and can cancel it) and loads it;
 * init_dll/UnloadDLL load and free the library and raise initComplete/unloadComplete. The tracking
 * calls come from AutoMapSwitch's thread, so they and the unloading take turns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using JEngine.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace cvAutoTrackCSharpImpl
{
    public class cvAutoTrack
    {
        /// <summary>
        /// Holds the single download in progress, shared by ChangeVersion, Download and the popup's
        /// cancel button. id works as a generation number that every new download and every cancel
        /// raises, so a running Download can tell it has been replaced.
        /// </summary>
        public class DownLoad
        {
            public bool isDownloading;
            public string version;
            public string message;
            public float progress;
            public DownloadTipController tips;
            public int id;

            // opens the download popup if it is closed; message null keeps the last one
            public void CreateTips(string message)
            {
                this.message = message ?? this.message;
                if (tips == null)
                {
                    // The popup is built once and reused while it exists. Sort order 10000 puts it
                    // above canvases with lower orders, and the cancel handler is wired only here.
                    tips = UnityEngine.Object.Instantiate(JResource.LoadRes<GameObject>("DownloadTips.prefab", JResource.MatchMode.AutoMatch)).GetComponent<DownloadTipController>();
                    tips.SetSort(10000);
                    tips.cancelDownloadCallback = () =>
                    {
                        // Raising id makes the running Download leave its polling loop on its next
                        // frame and abort the request.
                        id++;
                        isDownloading = false;
                        tips.Close();
                    };
                }
                tips.text.text = version;
                tips.tips.ReSetText(this.message);
                SetProgress(progress);
            }

            public void SetProgress(float progress)
            {
                this.progress = progress;
                if (tips != null)
                {
                    // For example, progress 0.456 shows as "46%". The value is stored even without
                    // a popup, so CreateTips can redraw it later.
                    tips.text2.text = (progress * 100).ToString("0") + "%";
                }
            }
        }

        private const string Server = "http://download.api.tracker.example/cvAutoTrack/";
        private static cvAutoTrack instance;
        /// <summary>
        /// Created on first use. Its field initializers read PlayerPrefs, so that first use must
        /// happen on Unity's main thread.
        /// </summary>
        public static cvAutoTrack Instance => instance ?? (instance = new cvAutoTrack());

        public event Action initComplete;
        public event Action unloadComplete;
        public DownLoad downLoad = new DownLoad();
        public List<string> loadedVersion = new List<string>();
        public string localVersion = PlayerPrefs.GetString("cvAutoTrackVersion", "");
        public bool IsLoadLibrary => library != IntPtr.Zero;

        private IntPtr library;
        /// <summary>
        /// Guards library and the delegates. The tracking calls from another thread and the load
        /// and unload swaps all take it, so no call runs against a freed library.
        /// </summary>
        private readonly object gate = new object();
        /// <summary>
        /// The native functions return bool, which is marshalled by default as a 4-byte Win32 BOOL,
        /// and they hand their results back through ref arguments.
        /// </summary>
        private delegate bool Call();
        private delegate bool PositionCall(ref double x, ref double y, ref int mapId);
        private delegate bool DoubleCall(ref double value);
        private delegate bool IntCall(ref int value);
        private Call _init, _uninit, _debugCapture, _bitblt, _dx11;
        private PositionCall _position;
        private DoubleCall _direction, _rotation;
        private IntCall _uid;

        private static string DllPath(string version)
        {
            return Path.Combine(Application.persistentDataPath, "DLL", version, "CVAUTOTRACK.dll");
        }

        private T Export<T>(string name)
        {
            // NativeLibrary.GetExport throws when the name is not exported, so every name read in
            // init_dll must exist in the loaded dll.
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
        }

        // load: also load the library when it is there
        public bool CheckHasDll(bool load)
        {
            // With load false only the file is checked. With load true, init_dll must also
            // succeed, and it never starts a download from here.
            return File.Exists(DllPath(localVersion)) && (!load || init_dll(false));
        }

        // download: fetch the latest version when the chosen one is missing (it loads when done)
        public bool init_dll(bool download)
        {
            if (IsLoadLibrary)
            {
                // ChangeVersion unloads before it changes localVersion, so a library that is
                // already loaded is the chosen version.
                return true;
            }
            if (!File.Exists(DllPath(localVersion)))
            {
                if (download)
                {
                    // The update check runs asynchronously, so this call still returns false; a
                    // later ChangeVersion loads the library.
                    CheckUpdate(null);
                }
                return false;
            }
            if (!NativeLibrary.TryLoad(DllPath(localVersion), out IntPtr handle))
            {
                return false;
            }
            // The handle and all delegates are swapped under the lock, so a tracking call never
            // pairs the new handle with old delegates.
            lock (gate)
            {
                library = handle;
                _init = Export<Call>("init");
                _uninit = Export<Call>("uninit");
                _debugCapture = Export<Call>("DebugCapture");
                _bitblt = Export<Call>("SetUseBitbltCaptureMode");
                _dx11 = Export<Call>("SetUseDx11CaptureMode");
                _position = Export<PositionCall>("GetPositionOfMap");
                _direction = Export<DoubleCall>("GetDirection");
                _rotation = Export<DoubleCall>("GetRotation");
                _uid = Export<IntCall>("GetUID");
            }
            // init_dll adds only when nothing is loaded and UnloadDLL clears the list, so through
            // these methods it holds at most one version.
            loadedVersion.Add(localVersion);
            initComplete?.Invoke();
            return true;
        }

        public void UnloadDLL()
        {
            if (!IsLoadLibrary)
            {
                return;
            }
            lock (gate)
            {
                // uninit runs while the library's code is still mapped, and Free follows. The
                // handle is zeroed under the same lock, so waiting tracking calls then see
                // IsLoadLibrary as false.
                _uninit();
                NativeLibrary.Free(library);
                library = IntPtr.Zero;
            }
            loadedVersion.Clear();
            unloadComplete?.Invoke();
        }

        /// <summary>
        /// Each wrapper returns false without touching its ref arguments when nothing is loaded;
        /// the &amp;&amp; keeps an unloaded delegate from being called.
        /// </summary>
        public bool init() { lock (gate) return IsLoadLibrary && _init(); }
        public bool GetPositionOfMap(ref double x, ref double y, ref int mapId) { lock (gate) return IsLoadLibrary && _position(ref x, ref y, ref mapId); }
        public bool GetDirection(ref double a) { lock (gate) return IsLoadLibrary && _direction(ref a); }
        public bool GetRotation(ref double a) { lock (gate) return IsLoadLibrary && _rotation(ref a); }
        public bool GetUID(ref int uid) { lock (gate) return IsLoadLibrary && _uid(ref uid); }
        public bool DebugCapture() { lock (gate) return IsLoadLibrary && _debugCapture(); }
        public bool SetUseBitbltCaptureMode() { lock (gate) return IsLoadLibrary && _bitblt(); }
        public bool SetUseDx11CaptureMode() { lock (gate) return IsLoadLibrary && _dx11(); }

        // the last entry of the server list is the latest version
        public void CheckUpdate(Action onLatest)
        {
            MyUnityWebRequest.Instance.Get(Server + "list", res =>
            {
                // A failed request or an empty list ends the check silently: onLatest is not
                // called and nothing changes.
                if (res.result != UnityWebRequest.Result.Success)
                {
                    return;
                }
                JArray list = JArray.Parse(res.downloadHandler.text);
                if (list.Count == 0)
                {
                    return;
                }
                // Take the last entry, version v. If v is chosen and on disk, onLatest runs. If v
                // is on disk but not chosen, ChangeVersion switches to it without a download.
                // Otherwise it downloads v.
                string version = (string)list.Last["version"];
                if (version == localVersion && File.Exists(DllPath(version)))
                {
                    onLatest?.Invoke();
                }
                else
                {
                    ChangeVersion(version, (JObject)list.Last);
                }
            });
        }

        // json: the version's entry of the server list, needed to download it
        public void ChangeVersion(string version, JObject json = null)
        {
            string path = DllPath(version);
            if (File.Exists(path))
            {
                // Unload first, because init_dll returns early while any library is loaded and the
                // old version would stay in use.
                UnloadDLL();
                localVersion = version;
                PlayerPrefs.SetString("cvAutoTrackVersion", version);
                PlayerPrefs.Save();
                init_dll(false);
                return;
            }
            if (json == null)
            {
                // A missing version with no server entry is ignored: no popup appears and no state
                // changes.
                return;
            }
            // A later ChangeVersion that downloads also raises id, so an older Download that is
            // still running aborts just as it does on cancel.
            int id = ++downLoad.id;
            downLoad.isDownloading = true;
            downLoad.version = version;
            downLoad.progress = 0;
            downLoad.CreateTips("正在下载自动追踪模块");
            MyUnityWebRequest.Instance.StartCoroutine(Download(version, json, id));
        }

        // a cancel (another id) aborts the request
        private IEnumerator Download(string version, JObject json, int id)
        {
            string path = DllPath(version);
            UnityWebRequest request = UnityWebRequest.Get(Server + version + "/CVAUTOTRACK.dll");
            request.SendWebRequest();
            // Polls once per frame and updates the popup's percentage; the loop ends early when id
            // no longer matches.
            while (!request.isDone && id == downLoad.id)
            {
                downLoad.SetProgress(request.downloadProgress);
                yield return null;
            }
            if (id != downLoad.id)
            {
                request.Abort();
                yield break;
            }
            // The download is over here, whether it succeeded or failed. A failure writes no file,
            // keeps the current version and shows the failure in the popup.
            downLoad.isDownloading = false;
            if (request.result != UnityWebRequest.Result.Success)
            {
                downLoad.CreateTips("自动追踪模块下载失败");
                yield break;
            }
            // The version folder is new on a first download, so it is created before the dll and
            // its version.json are written.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, request.downloadHandler.data);
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(path), "version.json"), json.ToString());
            if (downLoad.tips != null)
            {
                downLoad.tips.Close();
            }
            // The file now exists, so ChangeVersion takes its switching branch: it unloads the old
            // library, saves the choice and loads this one.
            ChangeVersion(version);
        }
    }
}
