/*
 * Coroutine helper for web requests. Every request runs as a coroutine on a persistent object, so
 * callbacks run on the main thread, and every callback gets the finished request (also on failure;
 * it is not disposed). DownloadFile writes the body to the path (creating its folder) only on
 * success, so a failed download leaves an older copy in place. DownloadFiles calls back once per
 * file and not at all for an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class MyUnityWebRequest : MonoBehaviour
{
    private static MyUnityWebRequest instance;
    public static MyUnityWebRequest Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("MyUnityWebRequest");
                instance = obj.AddComponent<MyUnityWebRequest>();
                DontDestroyOnLoad(obj);
            }
            return instance;
        }
    }

    public void Get(string url, Action<UnityWebRequest> callback = null)
    {
        StartCoroutine(Send(url, null, callback));
    }

    //最后一个参数各处传法不一，文件总是被新内容替换
    public void DownloadFile(string url, string savePath, Action<UnityWebRequest> callback, bool replace = false)
    {
        StartCoroutine(Send(url, savePath, callback));
    }

    public void DownloadFiles(string baseUrl, List<string> names, string saveDir, Action<UnityWebRequest> callback, bool replace = false)
    {
        foreach (string name in names)
        {
            StartCoroutine(Send(baseUrl + name, saveDir + name, callback));
        }
    }

    public void GetTexture(string url, Action<Texture2D> callback)
    {
        StartCoroutine(Send(url, null, res =>
        {
            Texture2D texture = null;
            if (res.result == UnityWebRequest.Result.Success)
            {
                texture = new Texture2D(2, 2);
                if (!texture.LoadImage(res.downloadHandler.data))
                    texture = null;
            }
            callback(texture);
        }));
    }

    private IEnumerator Send(string url, string savePath, Action<UnityWebRequest> callback)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (savePath != null && request.result == UnityWebRequest.Result.Success)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(savePath));
            File.WriteAllBytes(savePath, request.downloadHandler.data);
        }
        if (callback != null)
            callback(request);
    }
}
